/*
 * Plain data classes for a saved circuit layout: panel and cell sizes, the position mode, and the
 * pins grouped by driver type. Each PinData keeps its box, side, index, the segments it connects
 * to, and its route as LineData points. Each SegmentData names an element together with its parent
 * and grandparent, and stores their offsets and the connect point.
 */
using System;
using System.Collections.Generic;
using Q_LCD.Core.Enum;
using System.Windows;
using Q_LCD.Core;
using System.Xml.Serialization;

namespace Q_LCD.Model.CircuitModel.ProjectData
{
    public class IconCircuitData
    {
        public double PanelWidth { get; set; }
        public double PanelHeight { get; set; }
        public double CellSizeX { get; set; }
        public double CellSizeY { get; set; }
        public PositionMode PositionMode { get; set; }
        public Dictionary<LcdDriver, List<PinData>> Pins { get; set; } = new Dictionary<LcdDriver, List<PinData>>();
    }

    public class PinData
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public Position Position { get; set; }
        public int Index { get; set; }
        /// <summary>
        /// Segments has no initializer and stays null until assigned, unlike LineData and Pins,
        /// which start as empty collections.
        /// </summary>
        public List<SegmentData> Segments { get; set; }
        public List<Point> LineData { get; set; } = new List<Point>();
    }

    public class SegmentData
    {
        public string Grandparent { get; set; }
        public double GrandparentLeft { get; set; }
        public double GrandparentTop { get; set; }
        public string Parent { get; set; }
        public double ParentLeft { get; set; }
        public double ParentTop { get; set; }
        public string Element { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double ConnectX { get; set; }
        public double ConnectY { get; set; }
    }
}
