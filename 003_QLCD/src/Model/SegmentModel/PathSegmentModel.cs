/*
 * Model for a single path segment whose geometry, name, position and size are stored in a
 * PathSourceModel rather than in the base class fields. The overridden Left, Top, Width and Height
 * read and write Source directly, so they bypass the base NaN defaults. Replacing Source raises
 * notifications for every property that reads from it, so bindings pick up the new values at once.
 * Selection state, color and the com/seg step and group models are plain observable fields,
 * exposed through ISegmentDataModel.
 */
using System.Windows;
using System.Windows.Media;
using Q_LCD.Model.SimutlorData.IconBaseData;

namespace Q_LCD.Model.SegmentModel
{
    internal class PathSegmentModel : AbstractSegmentModel, ISegmentDataModel
    {
        #region Properties

        public PathSourceModel Source
        {
            get { return this._source; }
            set
            {
                // Must not be null, because every getter that reads from Source dereferences it.
                this._source = value;
                this.RaisePropertyChanged("Source");
                // Each dependent name is raised here because these values change without their own
                // setters running.
                this.RaisePropertyChanged("PathName");
                this.RaisePropertyChanged("Height");
                this.RaisePropertyChanged("Width");
                this.RaisePropertyChanged("Left");
                this.RaisePropertyChanged("Top");
                this.RaisePropertyChanged("PathGeometry");
            }
        }

        /// <summary>
        /// Edits land on the current Source object; once another Source is assigned, that object's
        /// geometry is shown instead.
        /// </summary>
        public Geometry PathGeometry
        {
            get { return this.Source.PathGeometry; }
            set
            {
                this.Source.PathGeometry = value;
                this.RaisePropertyChanged("PathGeometry");
            }
        }

        public string PathName
        {
            get { return this.Source.Name; }
            set
            {
                this.Source.Name = value;
                this.RaisePropertyChanged("PathName");
            }

        }

        /// <summary>
        /// This model raises Height only from this setter or from a Source replacement, not when
        /// the Source object's values change directly.
        /// </summary>
        public override double Height
        {
            get { return this.Source.Height; }
            set
            {
                this.Source.Height = value;
                this.RaisePropertyChanged("Height");
            }
        }

        public override double Width
        {
            get { return this.Source.Width; }
            set
            {
                this.Source.Width = value;
                this.RaisePropertyChanged("Width");
            }
        }

        public override double Left
        {
            get { return this.Source.Left; }
            set
            {
                this.Source.Left = value;
                this.RaisePropertyChanged("Left");
            }
        }
        public override double Top
        {
            get { return this.Source.Top; }
            set
            {
                this.Source.Top = value;
                this.RaisePropertyChanged("Top");
            }
        }

        /// <summary>
        /// Initialized inline so the getters that read from Source work on a new instance before
        /// any Source is assigned.
        /// </summary>
        private PathSourceModel _source = new PathSourceModel();

        private Brush _selectedColor = Brushes.Black;
        /// <summary>
        /// Unlike ImageSegmentModel, changing this color rebuilds no image; it only raises a
        /// notification.
        /// </summary>
        public Brush SelectedColor
        {
            get { return this._selectedColor; }
            set
            {
                this._selectedColor = value;
                this.RaisePropertyChanged("SelectedColor");
            }
        }

        private IconComSegStepModel _comSegModel;
        public IconComSegStepModel ComSegModel
        {
            get { return this._comSegModel; }
            set
            {
                this._comSegModel = value;
                this.RaisePropertyChanged("ComSegModel");
            }
        }

        private IconGroupModel _groupModel;
        public IconGroupModel GroupModel
        {
            get { return this._groupModel; }
            set
            {
                this._groupModel = value;
                this.RaisePropertyChanged("GroupModel");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }


        #endregion

        /// <summary>
        /// The ISegmentDataModel accessors go through the properties, so notifications still fire.
        /// </summary>
        public IconComSegStepModel GetComSegModel() { return this.ComSegModel; }

        public void SetComSegModel(IconComSegStepModel model) { this.ComSegModel = model; }

        public IconGroupModel GetGroupModel() { return this.GroupModel; }

        public void SetGroupModel(IconGroupModel model) { this.GroupModel = model; }
    }
}
