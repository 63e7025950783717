using System.ComponentModel;

namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// the effect type - the value is same with communication
    /// 因電台同仁反應此處Enum值順序需和Communication Enum相同,故手動指定其值
    /// 但在已設定Value為5之值目前出現在下個Enum時會需重複手動一值直到一唯一性為止
    /// 而此值建立時和Communication之Enum一前一後,故在值5出現跳過重複性判斷
    /// </summary>
    public enum EffectType
    {
        /// <summary>
        /// Static
        /// </summary>
        [Description("Static")]
        Static = 0,
        /// <summary>
        /// Twinkle
        /// </summary>
        [Description("Twinkle")]
        Twinkle = 1,
        /// <summary>
        /// Marquee
        /// </summary>
        [Description("Marquee")]
        Marquee = 2,
        /// <summary>
        /// Flowing
        /// </summary>
        [Description("Flowing")]
        Flowing = 3,
        /// <summary>
        /// Delay
        /// </summary>
        [Description("Delay")]
        Delay = 4,

        /// <summary>
        /// All Segments off
        /// </summary>
        [Description("ALL 0")]
        All0 = 5,
        /// <summary>
        /// All Segments on
        /// </summary>
        [Description("ALL 1")]
        //该值必须是6,否则对于电台来说没有VF512_A这种类型(主控板使用)
        All1 = 6,
        /// <summary>
        /// No effect chosen yet
        /// </summary>
        UnDefined = -1,
    }
}
