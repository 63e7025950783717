/*
 * Effect type that relies only on the shared base settings.
 */
namespace Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L
{
    public class StaticEffect : AbstractEffect
    {
    }
}
