/*
 * Indexed sequence of steps; Steps starts null until assigned.
 */
namespace Quaneno.Qlcd.Image.Model.Sentence.Ny8L
{
    using System.Collections.Generic;

    public class Ny8LSentence
    {
        public int Index { get; set; }
        public List<Ny8LStep> Steps { get; set; }
    }
}
