/*
 * Bindable image entry holding a writable bitmap, its file path, a name and a check flag; each
 * setter raises a property-change event through the MvvmLight base class so bound views refresh.
 * Each instance owns a separate undo/redo history capped at 100 steps.
 */
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using Q_LCD.Model.UndoRedo;

namespace Q_LCD.Model.Image
{
    public class ImageDataModel : ObservableObject
    {
        private WriteableBitmap _source;
        private string _filePath;
        private bool _isCheck;
        private string _name;
        private UndoRedoManager _undoRedo;

        public ImageDataModel()
        {
            // The cap is set through the property, which also runs the trim; the new list is still
            // empty, so nothing is dropped.
            UndoRedo = new UndoRedoManager
                           {
                               MaximumUndoLimit = 100
                           };
        }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Only Name skips the event when the value is unchanged; the other setters raise
                // it on every assignment.
                if (_name == value)
                    return;
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// Width and Height read straight from Source, so they throw while Source is null and raise
        /// no change event of their own when Source is replaced.
        /// </summary>
        public int Width{get { return Source.PixelWidth; }}

        public int Height { get { return Source.PixelHeight; } }

        public WriteableBitmap Source
        {
            get { return _source; }
            set
            {
                _source = value;
                RaisePropertyChanged("Source");
            }
        }

        public bool IsCheck
        {
            get { return _isCheck; }
            set
            {
                _isCheck = value;
                RaisePropertyChanged("IsCheck");
            }
        }

        public UndoRedoManager UndoRedo
        {
            get { return _undoRedo; }
            private set
            {
                _undoRedo = value;
                RaisePropertyChanged("UndoRedo");
            }
        }
    }
}
