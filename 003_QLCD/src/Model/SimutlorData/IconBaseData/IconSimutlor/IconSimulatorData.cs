/*
 * Top-level icon simulator content and the step type used for mapping, plus more segment data
 * classes that implement INumberSegmentData. IconSimutlorInfo gathers the elements, groups, custom
 * XML by name, background, disabled seg list, panel size and circuit data. Its constructor creates
 * all four collections empty, while the background, color string, panel size and circuit data stay
 * unset.
 */
using System.Collections.Generic;
using System.Media;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using Q_LCD.Model.CircuitModel.ProjectData;
using Q_LCD.Model.LdbFile;
using Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor;
using System.Xml.Linq;


namespace Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor
{
    public class IconSimutlorInfo
    {
        public IconSimutlorInfo()
        {
            this.Source = new List<IIconSimutlorData>();
            this.GroupInfo = new List<IconGroupData>();
            // Custom definitions are keyed by string and stored as raw XElement trees, not parsed
            // into the data classes.
            this.CustomInfo = new Dictionary<string, XElement>();
            this.SegDisableList = new List<int>();
        }

        public List<IIconSimutlorData> Source { get; set; }

        public List<IconGroupData> GroupInfo { get; set; }

        public Dictionary<string, XElement> CustomInfo { get; set; }

        public BitmapSource Background { get; set; }

        public string BackgroundColor { get; set; }

        public List<int> SegDisableList { get; set; }

        public double PanelWidth { get; set; }

        public double PanelHeight { get; set; }

        public IconCircuitData IconCircuitData { get; set; }
    }



    /// <summary>
    /// One mapping entry. ComIndex and SegIndex are nullable so either can be left unassigned, and
    /// DisplayColor is a string, like GroupColor and BackgroundColor.
    /// </summary>
    public class IconStep
    {
        public IconStep() { }

        public string SourceName { get; set; }

        public int? ComIndex { get; set; }

        public int? SegIndex { get; set; }

        public string DisplayColor { get; set; }
    }

    internal sealed class SevenDotSegmentData : AbstractIconSegmentData, INumberSegmentData
    {
        #region Propert

        public double SegmentInterval { get; set; }

        #endregion

        /// <summary>
        /// The same interval wrapper as the other INumberSegmentData classes.
        /// </summary>
        public double GetSegmentInterval()
        {
            return this.SegmentInterval;
        }

        public void SetSegmentInterval(double value)
        {
            this.SegmentInterval = value;
        }
    }

    internal sealed class SevenSegmentData : AbstractIconSegmentData, INumberSegmentData
    {
        #region Propert

        public double SegmentInterval { get; set; }

        #endregion Propert

        public double GetSegmentInterval()
        {
            return this.SegmentInterval;
        }

        public void SetSegmentInterval(double value)
        {
            this.SegmentInterval = value;
        }
    }

    internal sealed class ThreeSegmentSoundData : AbstractIconSegmentData { }

}
