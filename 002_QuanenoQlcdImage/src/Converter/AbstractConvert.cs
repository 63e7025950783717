/*
 * Abstract base that leaves IConvert's parameterless Convert to subclasses.
 */
using System;

namespace Quaneno.Qlcd.Image.Converter
{
    public abstract class AbstractConvert : IConvert
    {
        public abstract void Convert();
    }
}
