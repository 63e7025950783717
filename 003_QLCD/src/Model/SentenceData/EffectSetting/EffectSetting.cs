using Q_LCD.Core.Enum;

namespace Q_LCD.Model.SentenceData.EffectSetting
{
    /// <summary>
    /// 只適用於純黑效果
    /// </summary>
    internal class AllZeroEffectSetting : AbstractEffectSetting { }

    /// <summary>
    /// 只適用於全亮效果
    /// </summary>
    internal class AllOneEffectSetting : AbstractEffectSetting { }

    /// <summary>
    /// 特效抽象類別
    /// </summary>
    public abstract class AbstractEffectSetting
    {
        /// <summary>
        /// 每個“效果”停留時間(單位為秒，有物件需自行轉成秒)
        /// </summary>
        public double Duration { get; set; }
    }

    /// <summary>
    /// 用來做延遲的空白特效
    /// </summary>
    internal class DelayEffectSetting : AbstractEffectSetting { }


    /// <summary>
    /// 適用於跑馬效果的特效設定
    /// </summary>
    internal class MarqueeEffectSetting : AbstractEffectSetting
    {
        /// <summary>
        /// 顯示文字的效果方式。
        /// </summary>
        public MarqueeType MarqueeMode { get; set; }
    }

    /// <summary>
    /// 适用于静像效果的特效设定
    /// </summary>
    internal class StaticEffectSetting : AbstractEffectSetting { }

    /// <summary>
    /// 适用于闪烁效果的特效设定
    /// </summary>
    internal class TwinkleEffectSetting : AbstractEffectSetting
    {
        /// <summary>
        /// 闪烁频率
        /// </summary>
        public double Frequency { get; set; }
    }

    /// <summary>
    /// 流動效果
    /// </summary>
    internal class FlowingEffectSetting : AbstractEffectSetting
    {
        /// <summary>
        /// 流動效果的模式
        /// </summary>
        public FlowingType FlowingMode { get; set; }
    }
}
