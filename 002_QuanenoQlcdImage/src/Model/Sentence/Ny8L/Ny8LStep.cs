/*
 * One step pairs an image source with its effect settings; both are null until set.
 */
namespace Quaneno.Qlcd.Image.Model.Sentence.Ny8L
{
    using Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L;
    using Quaneno.Qlcd.Image.Model.Image;

    public class Ny8LStep
    {
        public ImageSourceData Picture { get; set; }
        public AbstractEffect EffectSetting { get; set; }
    }
}
