/*
 * Effect that adds a flowing direction to the shared settings.
 */
namespace Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L
{
    using Quaneno.Qlcd.Image.Enum;

    public class FlowingEffect : AbstractEffect
    {
        public DirectionType FlowingDirection { get; set; }
    }
}
