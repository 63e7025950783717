/*
 * Settings shared by every Ny8L effect: duration, X, Y, an invert flag and a mirror flag, which
 * start at zero or false.
 */
namespace Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L
{
    public abstract class AbstractEffect
    {
        public virtual double Duration { get; set; } = 0;
        public virtual int X { get; set; } = 0;
        public virtual int Y { get; set; } = 0;
        public virtual bool Invert { get; set; } = false;
        public virtual bool Mirror { get; set; } = false;
    }
}
