/*
 * Effect that adds a marquee direction to the shared settings.
 */
namespace Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L
{
    using Quaneno.Qlcd.Image.Enum;

    public class MarqueeEffect : AbstractEffect
    {
        public DirectionType MarqueeDirection { get; set; }
    }
}
