/*
 * Plain data classes describing icon simulator elements. A common base holds the name,
 * coordinates, size and step mapping, and each subclass adds what its kind needs. The classes
 * implementing INumberSegmentData carry a segment interval with get and set methods. Path, image,
 * user and custom segments add path data, a source name, nested paths or children, and a panel
 * size. Group data lists elements by grandparent, parent and element names with a color string.
 * None of these classes validates or computes anything.
 */
using System.Collections;
using System.Collections.Generic;

namespace Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor
{
    internal class CustomSegmentData : AbstractIconSimutlorData
    {
        #region Properties
        /// <summary>
        /// Children are typed as IIconSimutlorData, so a custom segment can nest any element that
        /// implements it, including other custom segments. The list is null until assigned.
        /// </summary>
        public List<IIconSimutlorData> Childs { get; set; }
        public string CustomName { get; set; }
        public double PanelWidth { get; set; }
        public double PanelHeight { get; set; }
        #endregion
    }

    public class IconGroupData 
    {
        #region Properties

        public List<IconGroupStepData> GroupSource { get; set; }

        public string GroupColor { get; set; }

        #endregion

        /// <summary>
        /// Starts with an empty GroupSource; GroupColor stays null until set.
        /// </summary>
        public IconGroupData()
        {
            this.GroupSource = new List<IconGroupStepData>();
        }
    }

    public class IconGroupStepData 
    {
        #region Properties

        public string GrandparentName { get; set; }

        public string ParentName { get; set; }

        public string ElementName { get; set; }

        #endregion

        /// <summary>
        /// Empty strings rather than null, so a new step has no null names.
        /// </summary>
        public IconGroupStepData()
        {
            this.GrandparentName = string.Empty;
            this.ParentName = string.Empty;
            this.ElementName = string.Empty;
        }
    }

    internal sealed class MatrixSegmentData : AbstractIconSegmentData
    {
        #region Properties

        public int Row { get; set; }

        public int Column { get; set; }

        #endregion
    }

    internal class PathSegmentData : AbstractIconSimutlorData
    {
        #region Properties
        public string PathData { get; set; }
        public string PathName { get; set; }
        #endregion
    }

    internal sealed class SixDotSegmentData : AbstractIconSegmentData, INumberSegmentData
    {
        #region Propertie

        public double SegmentInterval { get; set; }

        #endregion

        /// <summary>
        /// These methods wrap SegmentInterval for callers that work through INumberSegmentData; the
        /// other interval classes repeat the same pattern.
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

    internal sealed class SixSegmentData : AbstractIconSegmentData, INumberSegmentData
    {
        #region Property

        public double SegmentInterval { get; set; }

        #endregion

        public double GetSegmentInterval()
        {
            return this.SegmentInterval;
        }

        public void SetSegmentInterval(double value)
        {
            this.SegmentInterval = value;
        }
    }
    internal class UserSegmentData : AbstractIconSimutlorData
    {
        #region Properties
        /// <summary>
        /// Initialized inline, unlike Childs on CustomSegmentData, which is null until assigned.
        /// </summary>
        public List<PathSegmentData> PathSegments { get; set; } = new List<PathSegmentData>();
        public double PanelWidth { get; set; }
        public double PanelHeight { get; set; }
        #endregion
    }

    internal abstract class AbstractIconSegmentData : AbstractIconSimutlorData { }

    internal abstract class AbstractIconSimutlorData : IIconSimutlorData
    {
        /// <summary>
        /// Non-generic IList view of StepMappingCollection: it is the same list object, not a copy,
        /// and it is null whenever that list is null.
        /// </summary>
        public IList MappingCollection { get { return this.StepMappingCollection; } }

        /// <summary>
        /// Virtual so subclasses can override it; it has no default, so it is null until set.
        /// </summary>
        public virtual List<IconStep> StepMappingCollection { get; set; }

        public virtual string Name { get; set; }

        public virtual double CoordinateX { get; set; }

        public virtual double CoordinateY { get; set; }

        public virtual double Width { get; set; }

        public virtual double Height { get; set; }
    }

    internal sealed class FiveSegmentBatteryData : AbstractIconSegmentData { }

    internal sealed class FourteenSegmentData : AbstractIconSegmentData, INumberSegmentData
    {
        #region Property

        public double SegmentInterval { get; set; }

        #endregion

        public double GetSegmentInterval()
        {
            return this.SegmentInterval;
        }

        public void SetSegmentInterval(double value)
        {
            this.SegmentInterval = value;
        }
    }

    internal sealed class FourteenDotSegmentData : AbstractIconSegmentData, INumberSegmentData
    {
        #region Property

        public double SegmentInterval { get; set; }
        #endregion

        public double GetSegmentInterval()
        {
            return this.SegmentInterval;
        }

        public void SetSegmentInterval(double value)
        {
            this.SegmentInterval = value;
        }
    }

    internal class ImageSegmentData : AbstractIconSimutlorData
    {
        #region Property

        public string SourceName { get; set; }

        #endregion Property
    }
}
