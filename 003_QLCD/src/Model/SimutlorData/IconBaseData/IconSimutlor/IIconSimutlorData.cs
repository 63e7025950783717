/*
 * Read-only name, X/Y coordinates, width and height of a simulator icon, plus a non-generic
 * mapping collection.
 */
using System.Collections;
using System.Collections.Generic;

namespace Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor
{
    public interface IIconSimutlorData
    {
        string Name { get; }
        double CoordinateX { get; }
        double CoordinateY { get; }
        double Width { get; }
        double Height { get; }
        IList MappingCollection { get; }

    }
}
