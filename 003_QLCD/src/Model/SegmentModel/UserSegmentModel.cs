/*
 * User-defined segment model that groups child segment models with panel parameters. Both start as
 * fresh instances, so they are non-null until replaced. Swapping either whole object raises a
 * change notification, while additions to Segments are reported by the ObservableCollection
 * itself. Segments can hold any AbstractSegmentModel, including further user models.
 */
using System.Collections.ObjectModel;

namespace Q_LCD.Model.SegmentModel
{
    /// <summary>
    /// 用户自定义段模型
    /// </summary>
    public class UserSegmentModel : AbstractSegmentModel
    {
        //面板参数
        private PanelSourceModel _panelSource = new PanelSourceModel();
        //用户定义的Icon段集合
        private ObservableCollection<AbstractSegmentModel> _segments = new ObservableCollection<AbstractSegmentModel>();



        /// <summary>
        /// User ICON段集合
        /// </summary>
        public ObservableCollection<AbstractSegmentModel> Segments
        {
            get
            {
                return this._segments;
            }
            set
            {
                this._segments = value;
                this.RaisePropertyChanged("Segments");
            }
        }


        /// <summary>
        /// 面板参数
        /// </summary>
        public PanelSourceModel PanelSource
        {
            get
            {
                return this._panelSource;
            }
            set
            {
                this._panelSource = value;
                this.RaisePropertyChanged("PanelSource");
            }
        }




    }
}
