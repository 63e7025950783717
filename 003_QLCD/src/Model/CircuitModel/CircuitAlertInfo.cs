using Q_LCD.Core.Enum;
namespace Q_LCD.Model.CircuitModel
{
    /// <summary>
    /// 报警信息
    /// </summary>
    public class CircuitAlertInfo
    {

        /// <summary>
        /// 报警信息
        /// </summary>
        public string AlertMessage { get; set; }


        /// <summary>
        /// 报警概要
        /// </summary>
        public string Pin { get; set; }
    }
}
