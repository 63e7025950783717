/*
 * Effect that adds a frequency value to the shared settings.
 */
namespace Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L
{
    public class TwinkleEffect : AbstractEffect
    {
        public double Frequency { get; set; }
    }
}
