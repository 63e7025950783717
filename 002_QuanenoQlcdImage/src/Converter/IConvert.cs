/*
 * Contract for converters that run with no arguments.
 */
using System;

namespace Quaneno.Qlcd.Image.Converter
{
    interface IConvert
    {
        void Convert();
    }
}
