/*
 * Effect type with no fields beyond the shared base settings.
 */
namespace Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L
{
    public class DelayEffect : AbstractEffect
    {
    }
}
