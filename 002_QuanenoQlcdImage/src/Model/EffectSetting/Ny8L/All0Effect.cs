/*
 * Effect type that adds nothing to the shared base settings.
 */
namespace Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L
{
    public class All0Effect : AbstractEffect
    {
    }
}
