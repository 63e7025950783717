/*
 * Runs a pixel editor over the bitmap held in ImageData.Source. Toolbar commands set EditingMode
 * and FillMode, and the canvas mouse commands pass each event to the pencil, eraser, shape, line,
 * select or text routine for the current mode. Lines, shapes, text, pastes and cut selections
 * become a separate floating SelectBitmap, placed by the Rectangle* properties. SaveSelectImage
 * merges that bitmap's black pixels into the board at the grid cell under RectangleLeft/Top, and
 * ClearSelectRentangle resets it; most mode starts, zooms, undo/redo steps and focus losses call
 * this pair first. Each board change records before and after copies with the data service's undo
 * manager, and board sizes stay between 1 and 500 cells.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Q_LCD.Core.Enum;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.Image;
using Q_LCD.Model.Message;
using Q_LCD.Model.TextMatrix;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Service;
using Q_LCD.View;

namespace Q_LCD.ViewModel
{
    public class WriteBitmapViewModel : ViewModelBase
    {
        /// <summary>
        /// WriteableBitmap Default Format DPI 96
        /// </summary>
        private const double DpiX = 96;

        private const double DpiY = 96;

        private const bool BackgroundIsWhite = true;


        /// <summary>
        /// The service is cast to the concrete DataService. Any other IDataService leaves
        /// DataService null, so no copy, paste or undo events are wired, UndoRedo returns null and
        /// AddUndo records nothing.
        /// </summary>
        public WriteBitmapViewModel(IDataService dataService, IDialogService dialogService)
        {
            DialogService = dialogService;
            DataService = dataService as DataService;

            if (DataService != null)
            {
                DataService.CopyEvent += DataService_CopyEvent;
                DataService.PasteEvent += DataService_PasteEvent;
                DataService.UndoingEvent += DataService_UndoingEvent;
                DataService.RedoingEvent += DataService_RedoingEvent;
                DataService.UndoedEvent += DataService_UndoedEvent;
                DataService.RedoedEvent += DataService_RedoedEvent;
            }

            //SelectImage Changed, Messenger to ViewModel
            Messenger.Default.Register<NotificationMessage<SelectImageMessage>>(this, SelectionChangeMessage);
        }


        #region DataService Event

        /// <summary>
        /// After a redo has swapped ImageData.Source, the binding is refreshed and the column and
        /// row counts are resynced to the restored bitmap's size through their setters, which keep
        /// the 1–500 limit.
        /// </summary>
        private void DataService_RedoedEvent(object sender, Model.UndoRedo.UndoRedoManager manager)
        {
            if (WriterBitmap == null) return;
            RaisePropertyChanged(nameof(WriterBitmap));
            ColumnCount = WriterBitmap.PixelWidth;
            RowCount = WriterBitmap.PixelHeight;
        }

        /// <summary>
        /// Same as the redo handler: refresh the bitmap binding and resync the counts to the bitmap
        /// the undo restored.
        /// </summary>
        private void DataService_UndoedEvent(object sender, Model.UndoRedo.UndoRedoManager manager)
        {
            if (WriterBitmap == null) return;
            RaisePropertyChanged(nameof(WriterBitmap));
            ColumnCount = WriterBitmap.PixelWidth;
            RowCount = WriterBitmap.PixelHeight;
        }

        /// <summary>
        /// Before the manager redoes, any floating selection is merged into the board and cleared,
        /// so no selection rectangle is left over the bitmap the redo brings back.
        /// </summary>
        private void DataService_RedoingEvent(object sender, Model.UndoRedo.UndoRedoManager manager)
        {
            SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            ClearSelectRentangle();
        }

        /// <summary>
        /// Same commit-and-clear as the redoing handler, run before an undo so the restored bitmap
        /// is not overlaid by a stale selection.
        /// </summary>
        private void DataService_UndoingEvent(object sender, Model.UndoRedo.UndoRedoManager manager)
        {
            SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            ClearSelectRentangle();
        }

        /// <summary>
        /// Paste routed from the main window acts only when it comes from MainViewModel with the
        /// tab named "IconWriteBitamp" selected, a board exists and something has been copied.
        /// </summary>
        private void DataService_PasteEvent(object sender, string function)
        {
            if (!(sender is MainViewModel)) return;
            if ((sender as MainViewModel).TabControlSelectItem.Name != "IconWriteBitamp") return;
            if (WriterBitmap == null) return;
            if (CopySelectSource == null) return;
            PasteClick();
        }

        /// <summary>
        /// Copy routed from the main window uses the same sender and tab check, and needs a live
        /// floating selection to copy.
        /// </summary>
        private void DataService_CopyEvent(object sender, string function)
        {
            if (!(sender is MainViewModel)) return;
            if ((sender as MainViewModel).TabControlSelectItem.Name != "IconWriteBitamp") return;
            if (WriterBitmap == null) return;
            if (SelectBitmap == null) return;
            CopyClick();
        }
        #endregion DataService Event


        #region SelectImage Message Event

        /// <summary>
        /// Only messages from ImageListViewModel are handled. A pending selection is merged into
        /// the image it was made on before ImageData is replaced; otherwise its pixels would land
        /// on the newly chosen image.
        /// </summary>
        private void SelectionChangeMessage(NotificationMessage<SelectImageMessage> e)
        {
            if (!(e.Sender is ImageListViewModel)) return;
            if (SelectBitmap != null)
            {
                SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
                ClearSelectRentangle();
            }    
            var message = e.Content;

            ImageData = message.Source;
            // With no image, WriterBitmap is null, so the count setters accept 0 and the canvas
            // collapses while editing is disabled.
            if (ImageData == null)
            {
                ColumnCount = 0;
                RowCount = 0;
                IsEnable = false;
                return;
            }
            // The counts follow the selected bitmap's pixel size, so CanvasWidth and CanvasHeight,
            // which are derived from them, match the image.
            ColumnCount = WriterBitmap.PixelWidth;
            RowCount = WriterBitmap.PixelHeight;
            
            IsEnable = true;

            Initialize();
        }

        private void Initialize()
        {
        }

        #endregion SelectImage Message Event


        #region Properties

        /// <summary>
        /// DialogService
        /// </summary>
        private IDialogService DialogService { get; set; }

        /// <summary>
        /// DataService
        /// </summary>
        private DataService DataService { get; set; }

        /// <summary>
        /// Mouse Start Point
        /// </summary>
        private Point StartPoint { get; set; }

        /// <summary>
        /// Current Select Image Model
        /// </summary>
        public ImageDataModel ImageData
        {
            get
            {
                return _imageData;
            }
            set
            {
                _imageData = value;
                RaisePropertyChanged(nameof(ImageData));
            }
        }
        /// <summary>
        /// Starts as an empty model rather than null, so WriterBitmap returns whatever Source that
        /// model holds until an image is selected.
        /// </summary>
        private ImageDataModel _imageData = new ImageDataModel();

        /// <summary>
        /// UndoRedoManager
        /// </summary>
        private Model.UndoRedo.UndoRedoManager UndoRedo
        {
            // Fetched from the data service on every access, not stored. It is null when the
            // service is not a DataService; then undo entries are dropped and the undo and redo
            // buttons stay disabled.
            get { return DataService?.GetUndoRedoManager(); }
        }

        /// <summary>
        /// Copy Bitmap
        /// </summary>
        private WriteableBitmap CopySelectSource { get; set; }

        /// <summary>
        /// Old Bitmap
        /// </summary>
        private WriteableBitmap OldSource { get; set; }



        /// <summary>
        /// The edit canvas is enabled
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                RaisePropertyChanged(nameof(IsEnable));
            }
        }
        private bool _isEnable;

        /// <summary>
        /// Eidting Mode
        /// </summary>
        public EditingMode EditingMode
        {
            get
            {
                return _editingMode;
            }
            set
            {
                _editingMode = value;
                RaisePropertyChanged(nameof(EditingMode));
            }
        }
        /// <summary>
        /// Pencil is the active tool when the editor opens.
        /// </summary>
        private EditingMode _editingMode = EditingMode.Pencil;

        /// <summary>
        /// FillMode
        /// </summary>
        public FillMode FillMode
        {
            get
            {
                return _fillMode;
            }
            set
            {
                _fillMode = value;
                RaisePropertyChanged(nameof(FillMode));
            }
        }
        private FillMode _fillMode;


        /// <summary>
        /// Scale
        /// </summary>
        public double ScaleSize
        {
            get { return _scaleSize; }
            set
            {
                _scaleSize = value;
                RaisePropertyChanged(nameof(ScaleSize));
            }
        }
        /// <summary>
        /// Starts at 1; the zoom commands move it only in steps of 0.5 and keep it within 1 to 3.
        /// </summary>
        private double _scaleSize = 1;

        /// <summary>
        /// Bitmap  Scale*CellSize
        /// </summary>
        public double BitmapScaleSize => CellSize * ScaleSize;

        /// <summary>
        /// Grid Cell Size
        /// </summary>
        public double CellSize 
        {
            get { return _cellSize; }
            set 
            {
                _cellSize = value;
                RaisePropertyChanged(nameof(CellSize));
            }
        }
        /// <summary>
        /// One bitmap pixel is drawn as a square of CellSize × ScaleSize units: 6 units at scale 1,
        /// 9 at scale 1.5, 18 at scale 3.
        /// </summary>
        private double _cellSize = 6;

        /// <summary>
        /// whether Show GridLines for Bitmap
        /// </summary>
        public bool IsShowGridLines
        {
            get { return _isShowGridLines;}
            set 
            {
                _isShowGridLines = value;
                RaisePropertyChanged(nameof(IsShowGridLines));
            }
        }
        private bool _isShowGridLines = true;

        /// <summary>
        /// Grid RenderTargetBitmap
        /// </summary>
        public RenderTargetBitmap GridLines
        {
            get { return _gridLines; }
            set
            {
                _gridLines = value;
                RaisePropertyChanged(nameof(GridLines));
            }
        }
        private RenderTargetBitmap _gridLines;


        /// <summary>
        /// Width and height of the writing board
        /// </summary>
        public WriteableBitmap WriterBitmap
        {
            // Reads through ImageData, so the board is always the bitmap of the selected image
            // model, or null when no image is selected.
            get
            {
                return ImageData?.Source;
            }
            set
            {
                // The setter stores a new WriteableBitmap built from the value, not the instance
                // passed in, so code that sets a freshly created bitmap must write to it
                // afterwards through the getter, as the import and resize handlers do.
                var newBitmap = new WriteableBitmap(value);
                if (ImageData == null) return;
                ImageData.Source = newBitmap;
                RaisePropertyChanged(nameof(WriterBitmap));
            }
        }


        /// <summary>
        /// 横
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return _columnCount;
            }
            set
            {
                // While a board exists, values of 0 or less and above 500 are ignored without
                // raising PropertyChanged. With no board, any value is stored, which lets the
                // image-deselect path set 0.
                if (value <= 0 && WriterBitmap != null) return;
                if (value > 500 && WriterBitmap != null) return;
               
                _columnCount = value;
                RaisePropertyChanged(nameof(ColumnCount));
            }
        }
        private int _columnCount;

        /// <summary>
        /// 纵
        /// </summary>
        public int RowCount
        {
            get
            {
                return _rowCount;
            }
            set
            {
                // Same 1–500 limit as ColumnCount, enforced only while a board exists.
                if (value <= 0 && WriterBitmap != null) return;
                if (value > 500 && WriterBitmap != null) return;
             
                _rowCount = value;
                RaisePropertyChanged(nameof(RowCount));
            }
        }
        private int _rowCount;


        /// <summary>
        /// Width of the drawing board
        /// </summary>
        public double CanvasWidth => ColumnCount * CellSize * ScaleSize;

        /// <summary>
        /// Height of the drawing board
        /// </summary>
        public double CanvasHeight => RowCount * CellSize * ScaleSize;

        /// <summary>
        /// The four Rectangle* values describe the floating selection in canvas units (pixels ×
        /// CellSize × ScaleSize), not bitmap pixels; ClearSelectRentangle sets them to NaN to mean
        /// no selection.
        /// </summary>
        public double RectangleWidth
        {
            get { return _rectangleWidth; }
            set
            {
                _rectangleWidth = value;
                RaisePropertyChanged(nameof(RectangleWidth));
            }
        }
        private double _rectangleWidth;

        public double RectangleHeight
        {
            get { return _rectangleHeight; }
            set
            {
                _rectangleHeight = value;
                RaisePropertyChanged(nameof(RectangleHeight));
            }
        }
        private double _rectangleHeight;

        public double RectangleLeft
        {
            get { return _rectangleLeft; }
            set
            {
                _rectangleLeft = value;
                RaisePropertyChanged(nameof(RectangleLeft));
            }
        }
        private double _rectangleLeft;

        public double RectangleTop
        {
            get { return _rectangleTop; }
            set
            {
                _rectangleTop = value;
                RaisePropertyChanged(nameof(RectangleTop));
            }
        }
        private double _rectangleTop;

        /// <summary>
        /// True once a selection, shape, line, paste or text block has finished and is floating.
        /// While it is true, the move handlers stop reshaping the rectangle and RectangleSizeChange
        /// resamples the bitmap on resize.
        /// </summary>
        public bool IsRectangleShowAdorner
        {
            get { return _isRectangleShowAdorner; }
            set
            {
                _isRectangleShowAdorner = value;
                RaisePropertyChanged(nameof(IsRectangleShowAdorner));
            }
        }
        private bool _isRectangleShowAdorner;

        /// <summary>
        /// Assigned only by RectangleSizeChange, which wraps the resampled selection so the resized
        /// rectangle shows its pixels.
        /// </summary>
        public ImageBrush RectangleFill
        {
            get { return _rectangleFill; }
            set
            {
                _rectangleFill = value;
                RaisePropertyChanged(nameof(RectangleFill));
            }
        }
        private ImageBrush _rectangleFill;

        /// <summary>
        /// Select Bitmap
        /// </summary>
        public WriteableBitmap SelectBitmap
        {
            // The floating pixels at bitmap resolution, one pixel per cell; null means nothing is
            // floating and disables the copy command.
            get { return _selectBitmap; }
            set
            {
                _selectBitmap = value;
                RaisePropertyChanged(nameof(SelectBitmap));
            }
        }
        private WriteableBitmap _selectBitmap;
        #endregion

        #region Commands

        #region ZoomIn
        /// <summary>
        /// ZoomInCommand button command
        /// </summary>
        public ICommand ZoomInCommand
        {
            get
            {
                // Created once on first access; RelayCommand asks CanZoomIn whether the button is
                // enabled.
                return _zoomInCommand ?? (_zoomInCommand = new RelayCommand(OnZoomInClick, CanZoomIn));
            }
        }
        /// <summary>
        /// Allowed while ScaleSize + 0.5 stays within 1 to 3: from 2.5 it goes to 3.0, but from 3.0
        /// the target 3.5 is refused.
        /// </summary>
        private bool CanZoomIn()
        {
            var zoomPlus = ScaleSize + 0.5;
            if (zoomPlus < 1.0 || zoomPlus > 3.0) return false;
            return true;
        }
        private void OnZoomInClick()
        {
            var zoomPlus = ScaleSize + 0.5;
            // The same range check repeats here because Execute can be called without CanExecute
            // being consulted.
            if (zoomPlus < 1.0 || zoomPlus > 3.0) return;

            // The selection is merged at the old scale first, because RectangleLeft/Top are in
            // scaled units and would map to different cells once ScaleSize changes.
            SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            ClearSelectRentangle();
            ScaleSize = zoomPlus;
        }
        private RelayCommand _zoomInCommand;
        #endregion ZoomIn

        #region ZoomOut

        /// <summary>
        /// Provides the ZoomOut button command
        /// </summary>
        public ICommand ZoomOutCommand
        {
            get
            {
                return _zoomOutCommand ?? (_zoomOutCommand = new RelayCommand(OnZoomOutClick, CanZoomOut));
            }
        }
        /// <summary>
        /// Mirrors CanZoomIn on the lower side: from 1.5 the target is 1.0, which is allowed; from
        /// 1.0 the target 0.5 is refused.
        /// </summary>
        private bool CanZoomOut()
        {
            var zoomMinus = ScaleSize - 0.5;
            if (zoomMinus < 1.0 || zoomMinus > 3.0) return false;
            return true;
        }
        private void OnZoomOutClick()
        {
            var zoomMinus = ScaleSize - 0.5;
            if (zoomMinus < 1.0 || zoomMinus > 3.0) return;

            // The selection is committed at the current scale before the scale shrinks, for the
            // same reason as in zoom in.
            SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            ClearSelectRentangle();
            ScaleSize = zoomMinus;
        }
        private RelayCommand _zoomOutCommand;

        #endregion ZoomOut

        #region GridLines

        /// <summary>
        /// GridLinesCommand button command
        /// </summary>
        public ICommand GridLinesCommand
        {
            get
            {
                return _gridLinesCommand ?? (_gridLinesCommand = new RelayCommand(GridLinesClick));
            }
        }

        private void GridLinesClick()
        {
            // Only flips the flag; GridLinesBitmap receives it as a parameter and draws just the
            // border when it is false.
            IsShowGridLines = !IsShowGridLines;
        }

        private RelayCommand _gridLinesCommand;
        #endregion GridLines


        #region Clear

        /// <summary>
        /// ClearCommand button command
        /// </summary>
        public ICommand ClearCommand
        {
            get
            {
                return _clearCommand ?? (_clearCommand = new RelayCommand(ClearClick, CanClear));
            }
        }

        private bool CanClear()
        {
            return true;
        }

        /// <summary>
        /// Clears the whole board to transparent as one undoable step. A floating selection is
        /// dropped, not merged.
        /// </summary>
        private void ClearClick()
        {

            var oldSource = WriterBitmap;

            // The copy must be taken before ClearAllPixel changes oldSource in place; it becomes
            // the undo entry's before image.
            var oldBitmap = new WriteableBitmap(oldSource);

            // The floating pixels are discarded here. A cut selection's pixels were already
            // removed from the board when it was lifted, so they do not survive a clear.
            ClearSelectRentangle();

            // Passing false zeroes every byte, giving fully transparent pixels rather than white.
            ClearAllPixel(oldSource, false);

            var newSource = new WriteableBitmap(oldSource);

            AddUndo(oldBitmap, newSource, nameof(ImageData.Source), "WriterBitmap_ClearAll");

        }

        private RelayCommand _clearCommand;


        #endregion Clear


        #region Pointer

        /// <summary>
        /// PointerCommand button command
        /// </summary>
        public ICommand PointerCommand
        {
            get
            {
                return _pointerCommand ?? (_pointerCommand = new RelayCommand(PointerClick));
            }
        }

        private void PointerClick()
        {
            // EditingMode.None matches no case in the canvas mouse switches, so in pointer mode
            // canvas clicks and drags do nothing.
            EditingMode = EditingMode.None;
            FillMode = FillMode.None;
        }

        private RelayCommand _pointerCommand;
        #endregion Pointer

        #region Pencil

        /// <summary>
        /// PencilCommand button command
        /// </summary>
        public ICommand PencilCommand
        {
            get
            {
                return _pencilCommand ?? (_pencilCommand = new RelayCommand(PencilClick));
            }
        }

        private void PencilClick()
        {
            // Each tool command sets the mode and resets FillMode; only the two fill commands set
            // FillMode.Fill.
            EditingMode = EditingMode.Pencil;
            FillMode = FillMode.None;
        }

        private RelayCommand _pencilCommand;
        #endregion Pencil

        #region Line
        /// <summary>
        /// LineCommand button command
        /// </summary>
        public ICommand LineCommand
        {
            get
            {
                return _lineCommand ?? (_lineCommand = new RelayCommand(LineClick));
            }
        }

        private void LineClick()
        {
            EditingMode = EditingMode.Line;
            FillMode = FillMode.None;
        }

        private RelayCommand _lineCommand;
        #endregion Line

        #region Erase
        /// <summary>
        /// EraserCommand button command
        /// </summary>
        public ICommand EraseCommand
        {
            get
            {
                return _eraseCommand ?? (_eraseCommand = new RelayCommand(EraseClick));
            }
        }

        private void EraseClick()
        {
            EditingMode = EditingMode.Erase;
            FillMode = FillMode.None;
        }

        private RelayCommand _eraseCommand;
        #endregion Erase

        #region Ellipse

        /// <summary>
        /// EllipseCommand button command
        /// </summary>
        public ICommand EllipseCommand
        {
            get
            {
                return _ellipseCommand ?? (_ellipseCommand = new RelayCommand(EllipseClick));
            }
        }

        private void EllipseClick()
        {
            EditingMode = EditingMode.Ellipse;
            FillMode = FillMode.None;
        }

        private RelayCommand _ellipseCommand;
        #endregion Ellipse

        #region Fill Ellipse

        /// <summary>
        /// FillEllipseClick button command
        /// </summary>
        public ICommand FillEllipseCommand
        {
            get
            {
                return _fillEllipseCommand ?? (_fillEllipseCommand = new RelayCommand(FillEllipseClick));
            }
        }

        private void FillEllipseClick()
        {
            // The filled ellipse shares EditingMode.Ellipse with the outline tool;
            // MouseDrawingEllipseMove reads FillMode to choose between them.
            EditingMode = EditingMode.Ellipse;
            FillMode = FillMode.Fill;
        }

        private RelayCommand _fillEllipseCommand;
        #endregion Fill Ellipse

        #region Rectangle

        /// <summary>
        /// RectangleCommand
        /// </summary>
        public ICommand RectangleCommand
        {
            get
            {
                return _rectangleCommand ?? (_rectangleCommand = new RelayCommand(RectangleClick));
            }
        }

        private void RectangleClick()
        {
            EditingMode = EditingMode.Rectangle;
            FillMode = FillMode.None;
        }

        private RelayCommand _rectangleCommand;
        #endregion Rectangle

        #region Fill Rectangle

        /// <summary>
        /// FillRectangle
        /// </summary>
        public ICommand FillRectangleCommand
        {
            get
            {
                return _fillRectangleCommand ?? (_fillRectangleCommand = new RelayCommand(FillRectangleClick));
            }
        }

        private void FillRectangleClick()
        {
            // The filled rectangle shares EditingMode.Rectangle with the outline tool; FillMode
            // decides, in MouseDrawingRectangleMove, whether every pixel is set.
            EditingMode = EditingMode.Rectangle;
            FillMode = FillMode.Fill;
        }

        private RelayCommand _fillRectangleCommand;
        #endregion Fill Rectangle

        #region Select

        /// <summary>
        /// SelectCommand button command
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return _selectCommand ?? (_selectCommand = new RelayCommand(SelectClick));
            }
        }

        private void SelectClick()
        {
            // In Select mode, mouse down, move and up run MouseSelectStart, MouseSelectMove and
            // MouseSelectUp.
            EditingMode = EditingMode.Select;
            FillMode = FillMode.None;
        }

        private RelayCommand _selectCommand;
        #endregion Select

        #region Text

        /// <summary>
        /// TextCommand button command
        /// </summary>
        public ICommand TextCommand
        {
            get
            {
                return _textCommand ?? (_textCommand = new RelayCommand(TextClick));
            }
        }
        /// <summary>
        /// Kept across text inserts so the dialog reopens with the last font, size and matrix
        /// settings; only TextValue is cleared after each use.
        /// </summary>
        private TextWindowViewModel TextWinViewModel { get; set; }

        private void TextClick()
        {
            // Text mode acts on mouse down alone: MouseDrawTextStart opens the dialog, and the
            // move and up switches have no Text case.
            EditingMode = EditingMode.Text;
            FillMode = FillMode.None;
        }

        private RelayCommand _textCommand;
        #endregion Text

        #region Import Image
        /// <summary>
        /// ImportImageClick Command
        /// </summary>
        public ICommand ImportImageCommand
        {
            get
            {
                return _importImageCommand ?? (_importImageCommand = new RelayCommand(ImportImageClick));
            }
        }
        /// <summary>
        /// Imports a picture file and crops it, through the import dialog, into a new board whose
        /// size is the crop size, as one undo step.
        /// </summary>
        private void ImportImageClick()
        {
            // The undo snapshot is taken before the dialogs, so the whole import, including the
            // board's size change, undoes together.
            var oldValue = new WriteableBitmap(WriterBitmap);

            // Single selection; the filter offers bmp, jpg and gif files.
            var message = new OpenFileMessage("Image File (*.bmp;*.jpg;*.gif)|*.bmp;*.jpg;*.gif", false);
            DialogService.OpenFileDialog(this, message, null);
            // Returns only when the dialog reports cancel and gives no path; otherwise the first
            // entry of FilePath is used.
            if (message.IsCancel && message.FilePath == null) return;
            try
            {
                // The initial crop width is the image width limited to the board's ColumnCount and
                // raised to at least 5: an 800-pixel image on a 128-column board gives 128, a
                // 3-pixel image gives 5.
                var winImportImageViewModel = new ImportImageViewModel(message.FilePath[0]);
                winImportImageViewModel.ColumnCount = winImportImageViewModel.ImportImageWidth > ColumnCount ? ColumnCount : 
                    winImportImageViewModel.ImportImageWidth < 5 ? 5 : winImportImageViewModel.ImportImageWidth;
                // The crop height is limited the same way, against the board's RowCount.
                winImportImageViewModel.RowCount = winImportImageViewModel.ImportImageHeight > RowCount ? RowCount :
                    winImportImageViewModel.ImportImageHeight < 5 ? 5 : winImportImageViewModel.ImportImageHeight;

                // Only an explicit false result aborts; a null result continues with the import.
                var isOk = DialogService.ShowDialog<ImportImage>(this, winImportImageViewModel, true);
                if (isOk != null && !isOk.Value) return;

                #region Convert Import Image Bitmap

                var winImportSource = new WriteableBitmap(winImportImageViewModel.ImportImageSource);
                // Bytes per pixel come from the source format, and the colour loop below reads
                // four bytes at a time as B, G, R, A.
                int bitamp = winImportSource.Format.BitsPerPixel / 8;
                int width = (int)winImportImageViewModel.ColumnCount;
                int height = (int)winImportImageViewModel.RowCount;

                // The buffer is tightly packed at the crop width, so its length is width × bytes
                // per pixel × height.
                int stride = width * bitamp;
                // Create data array to hold source pixel data等于所设置的像素值单位个数
                byte[] srcPixels = new byte[stride * height];

                //拷贝的时候需要知道起始位置 做计算坐标
                var left = double.IsNaN(winImportImageViewModel.ImportRectangleLeft) ? 0 : (int)winImportImageViewModel.ImportRectangleLeft < 0 ?
                    0 : (int)winImportImageViewModel.ImportRectangleLeft;
                // The crop origin comes from the dialog's rectangle; NaN or negative values become
                // 0, and the rest are truncated to whole pixels.
                var top = double.IsNaN(winImportImageViewModel.ImportRectangleTop) ? 0 : (int)winImportImageViewModel.ImportRectangleTop < 0 ?
                    0 : (int)winImportImageViewModel.ImportRectangleTop;
                // If the crop rectangle falls outside the image, CopyPixels throws and the empty
                // catch ends the import with the board and undo stack unchanged.
                winImportSource.CopyPixels(new Int32Rect((int)left, (int)top, width, height), srcPixels, stride, 0);

                //Notes B G R A
                for (int i = 0; i < srcPixels.Length; i += bitamp)
                {
                    // Only exact opaque white (#FFFFFFFF) is changed, becoming fully transparent
                    // black; every other pixel is kept as it is, so a white background drops out.
                    if (Color.FromArgb(srcPixels[i + 3], srcPixels[i + 2], srcPixels[i + 1], srcPixels[i]) != Brushes.White.Color) continue;
                    srcPixels[i] = Brushes.Black.Color.B;
                    srcPixels[i + 1] = Brushes.Black.Color.G;
                    srcPixels[i + 2] = Brushes.Black.Color.R;
                    srcPixels[i + 3] = 0;
                }

                //创建WriterBitmap 拷贝像素同样按照srcPixels的大小来设置当前的大小
                WriterBitmap = CreateWriterBitMap(width, height, false);
                WriterBitmap.WritePixels(new Int32Rect(0, 0, width, height), srcPixels, stride, 0);
                // The counts are resynced so the canvas and the 1–500 checks follow the imported
                // size.
                ColumnCount = WriterBitmap.PixelWidth;
                RowCount = WriterBitmap.PixelHeight;

                #endregion

                // The after image is a copy, so later pencil strokes on the board do not alter
                // this undo entry.
                var newValue = new WriteableBitmap(WriterBitmap);
                AddUndo(oldValue, newValue, nameof(ImageData.Source), "WriterBitmap_ImportImage");

            }
            catch (Exception)
            {
            }
        }


        private RelayCommand _importImageCommand;
        #endregion Import Image


        #region UndoButton

        /// <summary>
        /// UndoButtonCommand
        /// </summary>
        public ICommand UndoButtonCommand
        {
            get
            {
                return _undoButtonCommand ?? (_undoButtonCommand = new RelayCommand(()=> 
                {
                    // A floating selection is merged and cleared first so the undo applies to a
                    // committed board; the counts are then resynced to whatever bitmap the undo
                    // restored.
                    SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
                    ClearSelectRentangle();
                    if (UndoRedo == null) return;
                    UndoRedo.Undo();
                    ColumnCount = WriterBitmap.PixelWidth;
                    RowCount = WriterBitmap.PixelHeight;
                }, ()=> 
                {
                    // Enabled only when an undo manager exists and reports something to undo.
                    return UndoRedo?.CanUndo ?? false;
                }
                ));
            }
        }
        private RelayCommand _undoButtonCommand;
        #endregion UndoButton

        #region RedoButton
        /// <summary>
        /// RedoButtonCommand
        /// </summary>
        public ICommand RedoButtonCommand
        {
            get
            {
                return _redoButtonCommand ?? (_redoButtonCommand = new RelayCommand(() => 
               {
                    // Same sequence as undo: commit the selection, redo, then resync the counts to
                    // the restored bitmap size.
                    SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
                    ClearSelectRentangle();
                    if (UndoRedo == null) return;
                    UndoRedo.Redo();
                    ColumnCount = WriterBitmap.PixelWidth;
                    RowCount = WriterBitmap.PixelHeight;
                }, ()=> 
                {
                    // Enabled only when an undo manager exists and reports something to redo.
                    return UndoRedo?.CanRedo ?? false;
                }
                ));
            }
        }
        private RelayCommand _redoButtonCommand; 
        #endregion RedoButton

        #region CopyButton
        /// <summary>
        /// CopyButtonClick
        /// </summary>
        public ICommand CopyButtonCommand
        {
            get
            {
                // Enabled only while a selection floats.
                return _copyButtonCommand ?? (_copyButtonCommand = new RelayCommand(CopyClick, () => { return SelectBitmap != null; }));
            }
        }

        /// <summary>
        /// Takes a separate copy because SaveSelectImage clears SelectBitmap's pixels in place when
        /// the selection is committed; the clipboard would otherwise turn blank.
        /// </summary>
        private void CopyClick()
        {
            var selectSource = new WriteableBitmap(SelectBitmap);
            CopySelectSource = selectSource;
        }
        private RelayCommand _copyButtonCommand; 
        #endregion CopyButton

        #region PasteButton
        /// <summary>
        /// PasteButtonCommand
        /// </summary>
        public ICommand PasteButtonCommand
        {
            get
            {
                // Enabled once something has been copied; the clipboard is kept after a paste, so
                // the same pixels can be pasted again.
                return _pasteButtonCommand ?? (_pasteButtonCommand = new RelayCommand(PasteClick,()=> { return CopySelectSource != null; } ));
            }
        }

        /// <summary>
        /// Floats a fresh copy of the clipboard at the top-left corner and shows the adorner at
        /// once, without cutting anything from the board.
        /// </summary>
        private void PasteClick()
        {
            if (SelectBitmap != null)
            {
                //Save before copy to WriterBitmap
                SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
                ClearSelectRentangle();
                
            }
            // Canvas size is pixels × cell × scale: a 10×4 clipboard with cell 6 at scale 1.5
            // gives a 90×36 rectangle.
            var scaleSize = ScaleSize * CellSize;
            // A new copy for each paste, because committing clears the floating bitmap in place
            // and must not empty CopySelectSource.
            SelectBitmap = new WriteableBitmap(CopySelectSource);
            RectangleLeft = 0;
            RectangleTop = 0;
            RectangleWidth = SelectBitmap.Width * scaleSize;
            RectangleHeight = SelectBitmap.Height * scaleSize;
            IsRectangleShowAdorner = true;
        }
        private RelayCommand _pasteButtonCommand; 
        #endregion PasteButton

        #region ColumnValueChanged

        /// <summary>
        /// Column Input Value Change Command
        /// </summary>
        public ICommand ColumnValueChangedCommand
        {
            get
            {
                return _columnValueChangedCommand ?? (_columnValueChangedCommand = 
                    new RelayCommand<RoutedPropertyChangedEventArgs<Object>>(ColumnValueChangedEvent));
            }
        }

        /// <summary>
        /// Changes the board width while keeping the existing pixels anchored at the left edge, as
        /// one undo step.
        /// </summary>
        private void ColumnValueChangedEvent(RoutedPropertyChangedEventArgs<Object> e)
        {
            var oldBitmap = WriterBitmap;
            if (e.NewValue == null) return;
            // The cast expects the spinner to report its value as a boxed int.
            var columnValue = (int)e.NewValue;
            if (oldBitmap == null) return;
            if (columnValue <= 0) return;
            if (columnValue > 500) return;
            var col = oldBitmap.PixelWidth;
            var row = oldBitmap.PixelHeight;
            // An unchanged width does nothing, so no empty undo entry is recorded.
            if (col == columnValue) return;

            var oldSource = new WriteableBitmap(oldBitmap);

            //Get all pixels
            int bitamp = oldBitmap.Format.BitsPerPixel / 8;
            int oldW = col;
            int oldH = row;

            // The stride is that of the old width and serves both the copy and the write, so each
            // row read from the buffer starts at the right place.
            int stride = oldW * bitamp;
            // Create data array to hold source pixel data等于所设置的像素值单位个数
            byte[] oldPixels = new byte[stride * oldH];

            oldBitmap.CopyPixels(new Int32Rect(0, 0, oldBitmap.PixelWidth, oldBitmap.PixelHeight), oldPixels, stride, 0);

            // The new bitmap starts fully transparent, so columns added by a wider board stay
            // empty.
            WriterBitmap = CreateWriterBitMap(columnValue, row, false);

            // Growing from 10 to 14 columns writes the old 10 columns and leaves 4 blank ones.
            // Shrinking from 10 to 6 writes a 6-pixel-wide rectangle with the old 40-byte stride,
            // so each row keeps its first 6 pixels and drops the rest.
            if (columnValue > col)
            {
                WriterBitmap.WritePixels(new Int32Rect(0, 0, col, row), oldPixels, stride, 0);
            }
            else if (columnValue < col)
            {
                WriterBitmap.WritePixels(new Int32Rect(0, 0, columnValue, row), oldPixels, stride, 0);
            }

            //增加列其他像素预留为空


            var newSource = new WriteableBitmap(WriterBitmap);

            // ColumnCount is not set here; the undo entry holds copies of the bitmaps before and
            // after the width change.
            AddUndo(oldSource, newSource, nameof(ImageData.Source), "WriterBitmap_ColumnValueChanged");
        }
        private RelayCommand<RoutedPropertyChangedEventArgs<Object>> _columnValueChangedCommand;
        #endregion ColumnValueChanged

        #region RowValueChanged

        /// <summary>
        /// Row Input Value Change Command
        /// </summary>
        public ICommand RowValueChangedCommand
        {
            get
            {
                return _rowValueChangedCommand ?? (_rowValueChangedCommand =
                    new RelayCommand<RoutedPropertyChangedEventArgs<Object>>(RowValueChangedEvent));
            }
        }
        /// <summary>
        /// Changes the board height while keeping pixels anchored at the top, as one undo step;
        /// same structure as the column handler.
        /// </summary>
        private void RowValueChangedEvent(RoutedPropertyChangedEventArgs<Object> e)
        {
            var oldBitmap = WriterBitmap;
            if (e.NewValue == null) return;
            var rowValue = (int)e.NewValue;
            if (oldBitmap == null) return;
            if (rowValue <= 0) return;
            if (rowValue > 500) return;
            var col = oldBitmap.PixelWidth;
            var row = oldBitmap.PixelHeight;
            // An unchanged height does nothing and records no undo entry.
            if (row == rowValue) return;

            var oldSource = new WriteableBitmap(oldBitmap);

            //Get All Pixcel
            int bitamp = oldBitmap.Format.BitsPerPixel / 8;
            int oldW = col;
            int oldH = row;
            int stride = oldW * bitamp;
            // Create data array to hold source pixel data等于所设置的像素值单位个数
            byte[] oldPixels = new byte[stride * oldH];
            oldBitmap.CopyPixels(new Int32Rect(0, 0, oldBitmap.PixelWidth, oldBitmap.PixelHeight), oldPixels, stride, 0);

            // The width, and so the stride, is unchanged, so rows copy straight across.
            WriterBitmap = CreateWriterBitMap(col, rowValue, false);

            // Growing keeps all old rows and leaves the new bottom rows transparent; shrinking
            // writes only the first rowValue rows, dropping rows from the bottom.
            if (rowValue > row)
            {
                WriterBitmap.WritePixels(new Int32Rect(0, 0, col, row), oldPixels, stride, 0);
            }
            else if (rowValue < row)
            {
                WriterBitmap.WritePixels(new Int32Rect(0, 0, col, rowValue), oldPixels, stride, 0);
            }

            //增加列其他像素预留为空

            var newSource = new WriteableBitmap(WriterBitmap);

            AddUndo(oldSource, newSource, nameof(ImageData.Source), "WriterBitmap_RowValueChanged");
        }

        private RelayCommand<RoutedPropertyChangedEventArgs<Object>> _rowValueChangedCommand;
        #endregion RowValueChanged

        #region CtrlV 
        public ICommand CtrlVCommand
        {
            get
            {
                return _ctrlVCommand ?? (_ctrlVCommand = new RelayCommand(CtrlVKeyDown));
            }
        }
        /// <summary>
        /// The key command has no CanExecute, so the clipboard check is done here.
        /// </summary>
        private void CtrlVKeyDown()
        {
            if (CopySelectSource == null) return;
            PasteClick();
        } 
        private RelayCommand _ctrlVCommand; 
        #endregion CtrlV 

        #region CtrlC 
        public ICommand CtrlCCommand
        {
            get
            {
                return _ctrlCCommand ?? (_ctrlCCommand = new RelayCommand(CtrlCKeyDown));
            }
        }
        /// <summary>
        /// The key command has no CanExecute, so the selection check is done here.
        /// </summary>
        private void CtrlCKeyDown()
        {
            if (SelectBitmap == null) return;
            CopyClick();
        } 
        private RelayCommand _ctrlCCommand; 
        #endregion CtrlC 

        #region DeleteKeyDown 

        public ICommand DeleteKeyCommand
        {
            get
            {
                return _deleteKeyCommand ?? (_deleteKeyCommand = new RelayCommand(DelKeyDown));
            }
        }

        /// <summary>
        /// Drops the floating selection without merging it. A selection lifted from the board was
        /// already cut by GetSelectWriteableBitmap, so its pixels leave the image, and the cut's
        /// undo entry can bring them back.
        /// </summary>
        private void DelKeyDown()
        {
            if (SelectBitmap == null) return;
            ClearSelectRentangle();
        }
        private RelayCommand _deleteKeyCommand; 
        #endregion DeleteKeyDown 

        #region ControlDown

        /// <summary>
        /// ControlMouseLeftButtonDown Event
        /// </summary>
        public ICommand ControlMouseLeftButtonDownCommand
        {
            get
            {
                return _controlMouseLeftButtonDownCommand ?? (_controlMouseLeftButtonDownCommand = 
                    new RelayCommand<MouseEventArgs>(ControlMouseLeftDownEvent));
            }
        }

        /// <summary>
        /// Reacts only when the click lands on a Border, which commits the selection; marking the
        /// event handled stops it from travelling further.
        /// </summary>
        private void ControlMouseLeftDownEvent(MouseEventArgs e)
        {
            if(!(e.Source is Border)) return;
            SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            ClearSelectRentangle();
            e.Handled = true;
        }
        private RelayCommand<MouseEventArgs> _controlMouseLeftButtonDownCommand;
        #endregion ControlDown

        #region MouseEvent

        #region MouseDown

        /// <summary>
        ///  MouseDown Event
        /// </summary>
        public ICommand CanvasMouseDownCommand
        {
            get
            {
                return _canvasMouseDownCommand ?? 
                    (_canvasMouseDownCommand = 
                    new RelayCommand<MouseButtonEventArgs>(CanvasMouseDownEvent, CanDoCanvasMouseDown));
            }
        }

        /// <summary>
        /// Events whose Source is not the Canvas itself, such as clicks on an element placed over
        /// it, are not handled.
        /// </summary>
        private bool CanDoCanvasMouseDown(MouseButtonEventArgs e)
        {
            return e.Source is Canvas;
        }

        /// <summary>
        /// Pencil and eraser paint at once; the shape, select and line tools only record a start
        /// point; text opens its dialog. Pointer mode (None) matches no case.
        /// </summary>
        private void CanvasMouseDownEvent(MouseButtonEventArgs e)
        {
            switch (EditingMode)
            {
                case EditingMode.Pencil:
                    MouseWritePixel(e);
                    break;
                case EditingMode.Erase:
                    MouseErasePixel(e);
                    break;
                case EditingMode.Ellipse:
                    MouseDrawEllipseStart(e);
                    break;
                case EditingMode.Rectangle:
                    MouseDrawRectangleStart(e);
                    break;
                case EditingMode.Select:
                    MouseSelectStart(e);
                    break;
                case EditingMode.Text:
                    MouseDrawTextStart(e);
                    break;
                case EditingMode.Line:
                    MouseDrawLineStart(e);
                    break;
            }
        }

        private RelayCommand<MouseButtonEventArgs> _canvasMouseDownCommand;
        #endregion MouseDown

        #region MouseMove
        /// <summary>
        /// MouseMove Event
        /// </summary>
        public ICommand CanvasMouseMoveCommand
        {
            get
            {
                return _canvasMouseMoveCommand ?? (_canvasMouseMoveCommand = 
                    new RelayCommand<MouseEventArgs>(CanvasMouseMoveEvent, CanDoMouseMove));
            }
        }

        private bool CanDoMouseMove(MouseEventArgs e)
        {
            return e.Source is Canvas;
        }

        /// <summary>
        /// Pencil and eraser keep painting on each move while a button is held; the shape, select
        /// and line tools rebuild their rectangle and preview bitmap.
        /// </summary>
        private void CanvasMouseMoveEvent(MouseEventArgs e)
        {
            switch (EditingMode)
            {
                case EditingMode.Pencil:
                    MouseWritePixel(e);
                    break;
                case EditingMode.Erase:
                    MouseErasePixel(e);
                    break;
                case EditingMode.Ellipse:
                    MouseDrawingEllipseMove(e);
                    break;
                case EditingMode.Rectangle:
                    MouseDrawingRectangleMove(e);
                    break;
                case EditingMode.Select:
                    MouseSelectMove(e);
                    break;
                case EditingMode.Line:
                    MouseDrawingLineMove(e);
                    break;
            }
        }

        private RelayCommand<MouseEventArgs> _canvasMouseMoveCommand;
        #endregion MouseMove

        #region MouseButtonUp
        /// <summary>
        /// MouseButtonUp Event
        /// </summary>
        public ICommand CanvasMouseButtonUpCommand
        {
            get
            {
                return _canvasMouseButtonUpCommand ?? 
                    (_canvasMouseButtonUpCommand = 
                    new RelayCommand<MouseButtonEventArgs>(CanvasMouseUpEvent, CanDoCanvasMouseUp));
            }
        }

        private bool CanDoCanvasMouseUp(MouseButtonEventArgs e)
        {
            return e.Source is Canvas;
        }

        /// <summary>
        /// Pencil and eraser close their stroke and record the undo entry; the select, shape and
        /// line tools freeze their result as a floating selection.
        /// </summary>
        private void CanvasMouseUpEvent(MouseButtonEventArgs e)
        {
            switch (EditingMode)
            {
                case EditingMode.Select:
                    MouseSelectUp(e);
                    break;
                case EditingMode.Ellipse:
                    MouseEllipseUp(e);
                    break;
                case EditingMode.Rectangle:
                    MouseRectangleUp(e);
                    break;
                case EditingMode.Pencil:
                    MousePencilUp(e);
                    break;
                case EditingMode.Erase:
                    MouseEraseUp(e);
                    break;
                case EditingMode.Line:
                    MouseLineUp(e);
                    break;
            }
        }
        private RelayCommand<MouseButtonEventArgs> _canvasMouseButtonUpCommand;
        #endregion MouseButtonUp
        #endregion MouseEvent

        #region SelectBitmap SizeChange
        /// <summary>
        /// SelectBitmap RectangleSizeChange
        /// </summary>
        public ICommand RectangleSizeChangeCommand
        {
            get
            {
                return _rectangleSizeChangeCommand ?? (_rectangleSizeChangeCommand = new RelayCommand<SizeChangedEventArgs>(RectangleSizeChange));
            }
        }

        /// <summary>
        /// Resamples the floating bitmap when the adorner changes the rectangle's size; a rectangle
        /// that is not floating is ignored.
        /// </summary>
        private void RectangleSizeChange(SizeChangedEventArgs e)
        {
            if (!IsRectangleShowAdorner) return;
            var newSize = e.NewSize;
            var preSize = e.PreviousSize;
            // A new floating selection (text, paste) is already sized to its bitmap, so its first
            // layout is no resize.
            if (newSize == new Size(SelectBitmap.Width * BitmapScaleSize, SelectBitmap.Height * BitmapScaleSize)) return;
            // Each resize resamples the current bitmap by the ratio of new to previous size:
            // stretching 60 units to 120 turns a 10-pixel-wide selection into 20 pixels.
            var newBitmap = ResizeImage(SelectBitmap, newSize, preSize);
            SelectBitmap = newBitmap;
            RectangleFill = new ImageBrush(SelectBitmap);
        }
        private RelayCommand<SizeChangedEventArgs> _rectangleSizeChangeCommand;
        #endregion SelectBitmap SizeChange

        #region WirteBitmap LostFocus

        /// <summary>
        /// WriteBitmap LostFocus
        /// </summary>
        public ICommand WriteBitMapLostFocusCommand
        {
            get
            {
                return _writeBitMapLostFocusCommand ?? (_writeBitMapLostFocusCommand = new RelayCommand<RoutedEventArgs>(LostFocusEvent));
            }
        }

        /// <summary>
        /// Leaving the board commits any floating selection so its pixels are not left pending.
        /// </summary>
        private void LostFocusEvent(RoutedEventArgs obj)
        {
            SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            ClearSelectRentangle();
        }
        private RelayCommand<RoutedEventArgs> _writeBitMapLostFocusCommand;
        #endregion WirteBitmap LostFocus

        #endregion Command

        #region MouseDrawFunction

        #region 1.PencilAndErase Move

        /// <summary>
        /// Pencil: left button draws, right button erases
        /// </summary>
        private void MouseWritePixel(MouseEventArgs e)
        {
            // Both buttons held at once draw and then erase the same pixel.
            if (e.LeftButton != MouseButtonState.Pressed && e.RightButton != MouseButtonState.Pressed) return;
            // The snapshot is taken once, at the first painted point of a stroke; MousePencilUp
            // records it and resets it, so a whole drag is one undo step.
            if (OldSource == null)
            {
                OldSource = new WriteableBitmap(WriterBitmap);
            }
            var scaleSize = ScaleSize * CellSize;
            var column = ColumnCount;
            var row = RowCount;
            // Cell coordinates, not snapped canvas units: at cell 6 and scale 1, a pointer at 20
            // units lands in pixel 3.
            var point = GetMousePoint(e, scaleSize, false);
            var pointX = (int)point.X;
            var pointY = (int)point.Y;
            // Clamped to the board: with 128 columns, a pointer 800 units across at cell 6 gives
            // pixel 133, which becomes 127; negatives become 0.
            var x = pointX >= column ? column - 1 : pointX < 0 ? 0 : pointX;
            var y = pointY >= row ? row - 1 : pointY < 0 ? 0 : pointY;
            var writerBitmap = WriterBitmap;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                WritePixel(writerBitmap, x, y);
            }
            if (e.RightButton == MouseButtonState.Pressed)
            {
                ErasePixel(writerBitmap, x, y);
            }
        }

        /// <summary>
        /// Records the stroke's before snapshot against a copy of the finished board, then clears
        /// it so the next stroke takes a new snapshot.
        /// </summary>
        private void MousePencilUp(MouseButtonEventArgs e)
        {
            if (OldSource == null) return;
            var newSource = new WriteableBitmap(WriterBitmap);
            AddUndo(OldSource, newSource, nameof(ImageData.Source), "WriterBitmap_Pencil Draw/Erase");
            OldSource = null;
        }

        /// <summary>
        /// In eraser mode only the left button erases; the right button does nothing.
        /// </summary>
        private void MouseErasePixel(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (OldSource == null)
            {
                OldSource = new WriteableBitmap(WriterBitmap);
            }
            var scaleSize = ScaleSize * CellSize;
            var column = ColumnCount;
            var row = RowCount;
            var point = GetMousePoint(e, scaleSize, false);
            var pointX = (int)point.X;
            var pointY = (int)point.Y;
            var x = pointX >= column ? column - 1 : pointX < 0 ? 0 : pointX;
            var y = pointY >= row ? row - 1 : pointY < 0 ? 0 : pointY;
            var writerBitmap = WriterBitmap;
            ErasePixel(writerBitmap, x, y);
        }

        /// <summary>
        /// Ends an eraser stroke the same way MousePencilUp ends a pencil stroke, as one undo
        /// entry.
        /// </summary>
        private void MouseEraseUp(MouseButtonEventArgs e)
        {
            if (OldSource == null) return;
            var newSource = new WriteableBitmap(WriterBitmap);
            AddUndo(OldSource, newSource, nameof(ImageData.Source), "WriterBitmap_Erase Draw");
            OldSource = null;
        }

        /// <summary>
        /// All boards and shape bitmaps here are Bgra32 at 96 DPI, four bytes per pixel, which the
        /// byte loops elsewhere rely on.
        /// </summary>
        private WriteableBitmap CreateWriterBitMap(int width, int height, bool backgroundIsWhite)
        {
            try
            {
                var newSource = new WriteableBitmap(width, height, DpiX, DpiY, PixelFormats.Bgra32, null);
                ClearAllPixel(newSource, backgroundIsWhite);
                return newSource;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Drawing point
        /// </summary>
        /// <param name="writeableBitmap"></param>
        /// <param name="pointX"></param>
        /// <param name="pointY"></param>
        private void WritePixel(WriteableBitmap writeableBitmap, int pointX, int pointY)
        {
            // Writes one opaque black pixel (B, G, R 0, alpha 255). An out-of-range coordinate
            // throws inside WritePixels and is caught, so that point is skipped and the calling
            // loop keeps going.
            try
            {
                writeableBitmap.Lock();
                Byte[] newPixel = { 0, 0, 0, 255 };
                writeableBitmap.WritePixels(new Int32Rect(pointX, pointY, 1, 1), newPixel, 4, 0);
            }
            catch (Exception)
            {

            }
            finally
            {
                writeableBitmap.Unlock();
            }
        }

        /// <summary>
        /// Sets one pixel to four zero bytes, transparent. There is no catch here, so callers clamp
        /// the coordinates first.
        /// </summary>
        private void ErasePixel(WriteableBitmap writeableBitmap, int pointX, int pointY)
        {
            writeableBitmap.Lock();
            Byte[] index = new byte[4];
            writeableBitmap.WritePixels(new Int32Rect(pointX, pointY, 1, 1), index, 4, 0);
            writeableBitmap.Unlock();
        }

        /// <summary>
        /// Fills the whole bitmap with white or transparent in place. Width and Height are used as
        /// pixel counts, which holds at 96 DPI.
        /// </summary>
        private void ClearAllPixel(WriteableBitmap writeableBitmap, bool backgroundIsWhite)
        {
            var writableBitmap = writeableBitmap;

            int pw = Convert.ToInt32(writableBitmap.Width);
            int ph = Convert.ToInt32(writableBitmap.Height);
            int bitamp = writableBitmap.Format.BitsPerPixel / 8;

            int stride = pw * bitamp;
            // Create data array to hold source pixel data等于所设置的像素值单位个数
            byte[] pixels = new byte[stride * ph];

            //每个单元bitamp是4bytes,pixels接受拷贝的全部像素值
            writableBitmap.CopyPixels(pixels, stride, 0);

            // The copy above only fills a correctly sized buffer; every byte is overwritten here
            // before it is written back.
            ClearBytePixel(pixels, bitamp, backgroundIsWhite);

            writableBitmap.WritePixels(new Int32Rect(0, 0, pw, ph), pixels, stride, 0);
        }

        /// <summary>
        /// 清除byte数组的值
        /// </summary>
        /// <param name="pixels">byte字节数组</param>
        /// <param name="format"> 每个点 BGRA，4字节，32 Bit</param>
        /// <param name="backgroundIsWhite"></param>
        private void ClearBytePixel(byte[] pixels, int format, bool backgroundIsWhite)
        {
            // The format parameter is bytes per pixel. White sets every byte to 255, giving opaque
            // white; otherwise every byte becomes 0, giving transparent.
            if (backgroundIsWhite )
            {
                for (int i = 0; i < pixels.Length; i += format)
                {
                    for (int j = 0; j < format; j++)
                    {
                        pixels[i + j] = 255;
                    }
                }
                return;
            }
            Array.Clear(pixels, 0, pixels.Length);
        }
        #endregion 1.PencilAndErase Move

        #region 2.Grid Build Display

        /// <summary>
        /// 创建Grid
        /// </summary>
        private RenderTargetBitmap GridLinesBitmap(double scaleSize, double cellSize, 
            int columnCount, int rowCount, bool isShowGridLine)
        {
            // Renders the border and cell lines at the current zoom: 128 columns at cell 6 and
            // scale 1.5 give 9-unit cells and a 1152-unit-wide bitmap.
            var scale = scaleSize;
            var cell = cellSize * scale;
            var col = columnCount;
            var row = rowCount;
            // Ceiling makes the bitmap large enough for fractional sizes such as 6 × 1.25 = 7.5
            // units per cell.
            var width = (int)(Math.Ceiling(col * cell));
            var height = (int)(Math.Ceiling(row * cell));
            var bitmap = new RenderTargetBitmap(width, height, DpiX, DpiY, PixelFormats.Default);
            bitmap.Render(DrawingGridLines(col*cell, row*cell, cell, col, row, isShowGridLine));
            return bitmap;
        }

        /// <summary>
        /// 绘制网格
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="cellSize"></param>
        /// <param name="column"></param>
        /// <param name="row"></param>
        /// <param name="isShowGridLine"></param>
        /// <returns></returns>
        private DrawingVisual DrawingGridLines(double width, double height, double cellSize, int column, int row, bool isShowGridLine)
        {
            // The 2-unit border is always drawn; interior lines only when isShowGridLine is true.
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                var pen1 = new Pen(Brushes.LightSteelBlue, 1);
                var pen2 = new Pen(Brushes.SteelBlue, 2);
                pen1.Freeze();
                pen2.Freeze();

                //Draw Border 1
                dc.DrawRectangle(null, pen2, new Rect(new Size(width, height)));

                // Returning inside the using still closes the context, so the visual holds just
                // the border.
                if (!isShowGridLine) return drawingVisual;

                //Draw Row
                for (int i = 1; i < row; i++)
                {
                    var position = i * cellSize;
                    // The guideline pair snaps the 1-unit line onto whole device pixels so it
                    // stays sharp instead of blurring across two.
                    GuidelineSet pixelSet = new GuidelineSet(null, new double[] { position + 0.5, position - 0.5 });
                    dc.PushGuidelineSet(pixelSet);
                    dc.DrawLine(pen1, new Point(0, position), new Point(width, position));
                }

                //Draw Column
                for (int i = 1; i < column; i++)
                {
                    var position = i * cellSize;
                    GuidelineSet pixelSet = new GuidelineSet(new double[] { position + 0.5, position - 0.5 }, null);
                    dc.PushGuidelineSet(pixelSet);
                    dc.DrawLine(pen1, new Point(position, 0), new Point(position, height));
                }
            }

            return drawingVisual;
        }

        #endregion 2.Grid Build Display

        #region 3.SelectBitmap + Size + WriterBitmap

        /// <summary>
        /// Commits any earlier floating selection, clears the rectangle and records a start point
        /// snapped to the cell grid: a press at 20 units with 6-unit cells starts at 18.
        /// </summary>
        private void MouseSelectStart(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (SelectBitmap != null)
            {
                SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            }
            ClearSelectRentangle();
            var scaleSize = ScaleSize * CellSize;
            StartPoint = GetMousePoint(e, scaleSize, true);
        }

        /// <summary>
        /// Only reshapes before the selection is finalised. Capturing the mouse keeps move events
        /// coming while the drag leaves the canvas.
        /// </summary>
        private void MouseSelectMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (IsRectangleShowAdorner) return;
            (e.Source as UIElement)?.CaptureMouse();
            var scaleSize = ScaleSize * CellSize;
            var canvasWidth = CanvasWidth;
            var canvasHeight = CanvasHeight;
            var beforeWidth = RectangleWidth;
            var beforeHeight = RectangleHeight;
            var endPoint = GetMousePoint(e, scaleSize, true);
            var rect = GetSelectRectangleSize(StartPoint, endPoint, canvasWidth, canvasHeight, beforeWidth, beforeHeight);
            SetSelectRectangleSize(rect);
        }

        /// <summary>
        /// Lifts the dragged area out of the board as the floating selection, unless the rectangle
        /// is too small or unset.
        /// </summary>
        private void MouseSelectUp(MouseButtonEventArgs e)
        {
            if (IsRectangleShowAdorner) return;
            var scaleSize = CellSize * ScaleSize;
            (e.Source as UIElement)?.ReleaseMouseCapture();
            // At least two cells in each direction are needed: with 6-unit cells, a 6-unit
            // rectangle is refused and a 12-unit one is lifted.
            if (RectangleWidth <= scaleSize || RectangleHeight <= scaleSize) return;
            if (double.IsNaN(RectangleLeft) || double.IsNaN(RectangleTop) ||
                double.IsNaN(RectangleWidth) || double.IsNaN(RectangleHeight)) return;
            // GetSelectWriteableBitmap cuts the area out of the board and records that cut as an
            // undo step.
            SelectBitmap = GetSelectWriteableBitmap(WriterBitmap, new Point(RectangleLeft, RectangleTop),
                new Size(RectangleWidth, RectangleHeight), scaleSize);
            IsRectangleShowAdorner = true;
        }

        /// <summary>
        /// 清除选择画布的范围以及大小
        /// </summary>
        private void ClearSelectRentangle()
        {
            // NaN marks no selection; SaveSelectImage treats a NaN position as nothing to place.
            RectangleLeft = double.NaN;
            RectangleTop = double.NaN;
            RectangleWidth = double.NaN;
            RectangleHeight = double.NaN;
            IsRectangleShowAdorner = false;
            SelectBitmap = null;
        }

        /// <summary>
        /// 根据位置和选择的范围获取当前画布的快照
        /// </summary>
        /// <param name="sourceBitmap"></param>
        /// <param name="topLeft"></param>
        /// <param name="rectSize"></param>
        /// <param name="scaleSize"></param>
        /// <returns></returns>
        private WriteableBitmap GetSelectWriteableBitmap(WriteableBitmap sourceBitmap, Point topLeft, Size rectSize, double scaleSize)
        {
            // Cuts a rectangle out of the board: the pixels are copied into a new bitmap and then
            // cleared on the board, so the selection moves instead of duplicating.
            var scale = scaleSize;
            //byte pre
            int bitamp = sourceBitmap.Format.BitsPerPixel / 8;
            //unit pre row
            int stride = sourceBitmap.PixelWidth * bitamp;
            // Canvas units become pixels: a rectangle at (18, 12) sized 30×24 with 6-unit cells is
            // the 5×4 pixel block starting at (3, 2).
            int left = (int)Math.Floor(topLeft.X / scale);
            int top = (int)Math.Floor(topLeft.Y / scale);
            int width = Convert.ToInt32(Math.Floor(rectSize.Width / scale));
            int height = Convert.ToInt32(Math.Floor(rectSize.Height / scale));
            // A rectangle smaller than one cell gives no bitmap and leaves the board untouched.
            if (height == 0||width == 0) return null;

            var oldValue = new WriteableBitmap(sourceBitmap);

            //Rect width and height
            byte[] sourcePixels = new byte[Convert.ToInt32(stride * rectSize.Height / scale)];

            sourceBitmap.CopyPixels(new Int32Rect(left, top, width, height), sourcePixels, stride, 0);
            var newBitmap = new WriteableBitmap(width, height, sourceBitmap.DpiX, sourceBitmap.DpiY, sourceBitmap.Format, null);
            newBitmap.WritePixels(new Int32Rect(0, 0, width, height), sourcePixels, stride, 0);

            //WriTeableBitmap Clear
            ClearBytePixel(sourcePixels, bitamp, false);
            sourceBitmap.WritePixels(new Int32Rect(left, top, width, height), sourcePixels, stride, 0);

            var newValue = new WriteableBitmap(sourceBitmap);
            // The undo entry covers only the cut; placing the selection later records its own
            // entry.
            AddUndo(oldValue, newValue, nameof(ImageData.Source), "WriterBitmap_SelectWriteableBitmap");

            return newBitmap;
        }

        /// <summary>
        /// resize image
        /// </summary>
        /// <param name="sourceBitmap"></param>
        /// <param name="oldSize"></param>
        /// <param name="newSize"></param>
        /// <returns></returns>
        private WriteableBitmap ResizeImage(WriteableBitmap sourceBitmap, Size newSize, Size oldSize)
        {
            // The scale factor is the ratio of the new size to the previous size. Cell size and
            // zoom cancel out, so only the two sizes matter.
            var zoonX = newSize.Width / CellSize / ScaleSize / (oldSize.Width / CellSize / ScaleSize);
            var zoomY = newSize.Height / CellSize / ScaleSize / (oldSize.Height / CellSize / ScaleSize);
            // TransformedBitmap resamples the pixels; the result is copied into a WriteableBitmap
            // so it can be committed and cleared later.
            var transform = new ScaleTransform(zoonX, zoomY);
            var transformedBitmap = new TransformedBitmap(sourceBitmap, transform);
            return ConvertToWriteableBitmap(transformedBitmap);
        }

        /// <summary>
        /// 转换格式
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private WriteableBitmap ConvertToWriteableBitmap(BitmapSource source)
        {
            // Copies any BitmapSource into a new WriteableBitmap of the same pixel size, DPI and
            // format.
            var srcBitmap = source;
            int stride = (srcBitmap.PixelWidth * srcBitmap.Format.BitsPerPixel / 8) < 8 ?
                8 : srcBitmap.PixelWidth * srcBitmap.Format.BitsPerPixel;

            // The same stride serves both the copy and the write, so rows land in the same
            // positions in the new bitmap.
            byte[] srcPixels = new byte[stride * srcBitmap.PixelHeight];
            srcBitmap.CopyPixels(srcPixels, stride, 0);

            var newBitamp = new WriteableBitmap(srcBitmap.PixelWidth, srcBitmap.PixelHeight, srcBitmap.DpiX, srcBitmap.DpiY,
                               srcBitmap.Format, null);
            newBitamp.WritePixels(new Int32Rect(0, 0, srcBitmap.PixelWidth, srcBitmap.PixelHeight), srcPixels, stride, 0);
            return newBitamp;
        }

        /// <summary>
        /// 保存选择的框选范围到画板
        /// </summary>
        /// <param name="writerBitmap"></param>
        /// <param name="sourceBitmap"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="cellSize"></param>
        /// <param name="scaleSize"></param>
        /// <param name="columnCount"></param>
        /// <param name="rowCount"></param>
        private void SaveSelectImage(WriteableBitmap writerBitmap, WriteableBitmap sourceBitmap,
            double left, double top, double cellSize, double scaleSize,
            int columnCount, int rowCount)
        {
            //没有将画板完全填充 直接退出
            if (writerBitmap == null) return;
            // The before image is copied first; the selection's pixels are then merged into
            // writerBitmap in place.
            var oldValue = new WriteableBitmap(writerBitmap);

            var writableBitmap = sourceBitmap;
            if (writableBitmap == null)
            {
                return;
            }
            // A selection with no position is emptied and not placed.
            if (double.IsNaN(left) || double.IsNaN(top))
            {
                ClearAllPixel(writableBitmap, false);
                return;
            }
            try
            {
                // The position becomes a target cell: with 6-unit cells, left 18 and top 12 give
                // pixel (3, 2).
                var cell = cellSize * scaleSize;
                //为了计算出所在哪个位置
                var targetLeftX = (int)Math.Floor(left / cell);
                var targetLeftTop = (int)Math.Floor(top / cell);
                //框选的范围
                int pw = Convert.ToInt32(writableBitmap.Width);
                int ph = Convert.ToInt32(writableBitmap.Height);
                // A selection moved past the left or top edge is clipped: a target x of −2 starts
                // reading at selection column 2 and writes from board column 0.
                var startX = targetLeftX < 0 ? Math.Abs(targetLeftX) : 0;
                var startY = targetLeftTop < 0 ? Math.Abs(targetLeftTop) : 0;
                var targetX = targetLeftX < 0 ? 0 : targetLeftX;
                var targetY = targetLeftTop < 0 ? 0 : targetLeftTop;
                // At the right edge the write width is trimmed: a 10-pixel selection at column 125
                // on a 128-column board writes 3 columns.
                var writeWidth = targetLeftX < 0 ? pw + targetLeftX : targetLeftX + pw > columnCount ? ColumnCount - targetLeftX : pw;
                var writeHeight = targetLeftTop < 0 ? ph + targetLeftTop : targetLeftTop + ph > rowCount ? RowCount - targetLeftTop : ph;

                // The copy rectangle is also limited by the board's own pixel size.
                int tempPw = Math.Min(writerBitmap.PixelWidth, writeWidth);
                int tempPh = Math.Min(writerBitmap.PixelHeight, writeHeight);

                int bitamp = writableBitmap.Format.BitsPerPixel / 8;
                // Both buffers use the clipped width as stride, so a byte index refers to the same
                // pixel in the selection and in the board.
                int stride = writeWidth * bitamp;

                //select Source
                byte[] selectPixels = new byte[stride * writeHeight];
                writableBitmap.CopyPixels(new Int32Rect(startX, startY, tempPw, tempPh), selectPixels, stride, 0);
                //writer Source
                byte[] writerPixels = new byte[stride * writeHeight];
                writerBitmap.CopyPixels(new Int32Rect(targetX, targetY, tempPw, tempPh), writerPixels, stride, 0);

                // Only opaque black selection pixels overwrite the board; transparent ones leave
                // what is beneath visible.
                var convertBitmap = ConverBitmap(selectPixels, writerPixels, false, bitamp);

                writerBitmap.WritePixels(new Int32Rect(targetX, targetY, tempPw, tempPh), convertBitmap, stride, 0);

                var newValue = new WriteableBitmap(writerBitmap);
                // Each commit is one undo entry holding the board before and after the merge.
                AddUndo(oldValue, newValue, nameof(ImageData.Source), "WriterBitmap_Save");

            }
            catch (Exception)
            {
            }
            finally
            {
                // The selection bitmap is emptied in place whether or not the merge succeeded;
                // this is why copy and paste work on separate copies.
                ClearAllPixel(writableBitmap, false);
            }
        }

        /// <summary>
        /// 转换像素
        /// </summary>
        /// <param name="sourcePixels"></param>
        /// <param name="descPixels"></param>
        /// <param name="isConver"></param>
        /// <param name="format">2 传感器模式 3 RGB模式 4 RGBA模式</param>
        /// <returns></returns>
        private byte[] ConverBitmap(byte[] sourcePixels, byte[] descPixels, bool isConver, int format)
        {
            // With isConver true the source bytes are returned unchanged; the caller here passes
            // false.
            if (isConver)
            {
                //1 位图模式
                return sourcePixels;
            }
            //逐点处理 0透明 白 1
            for (int i = 0; i < descPixels.Length; i += format)
            {
                //Notes B G R A
                if (Color.FromArgb(sourcePixels[i + 3], sourcePixels[i + 2], sourcePixels[i + 1], sourcePixels[i]) !=
                    Brushes.Black.Color) continue;
                descPixels[i] = Brushes.Black.Color.B;
                descPixels[i + 1] = Brushes.Black.Color.G;
                descPixels[i + 2] = Brushes.Black.Color.R;
                descPixels[i + 3] = Brushes.Black.Color.A;
            }
            return descPixels;
        }
        #endregion 3.SelectBitmap + Size + WriterBitmap

        #region 4.LineBitmap MouseEvent

        /// <summary>
        /// Same start as the shape tools: commit any floating selection, clear, and record a start
        /// point snapped to the grid.
        /// </summary>
        private void MouseDrawLineStart(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (SelectBitmap != null)
            {
                SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            }
            ClearSelectRentangle();
            var scaleSize = ScaleSize * CellSize;
            StartPoint = GetMousePoint(e, scaleSize, true);
        }

        /// <summary>
        /// Each move rebuilds the line preview to fill the dragged rectangle, one pixel per cell,
        /// until the line is finalised on mouse up.
        /// </summary>
        private void MouseDrawingLineMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (IsRectangleShowAdorner) return;
            (e.Source as UIElement)?.CaptureMouse();
            // Cleared first so that a drag narrower than one cell leaves no stale preview.
            SelectBitmap = null;
            var scaleSize = ScaleSize * CellSize;
            var canvasWidth = CanvasWidth;
            var canvasHeight = CanvasHeight;
            var beforeWidth = RectangleWidth;
            var beforeHeight = RectangleHeight;
            var endPoint = GetMousePoint(e, scaleSize, true);
            var rect = GetSelectRectangleSize(StartPoint, endPoint, canvasWidth, canvasHeight, beforeWidth, beforeHeight);
            SetSelectRectangleSize(rect);
            // Width and height in pixels: a 30-unit-wide rectangle with 6-unit cells holds a
            // 5-pixel-wide line.
            var width = (int)Math.Floor(rect.Width / scaleSize);
            var height = (int)Math.Floor(rect.Height / scaleSize);
            if (width <= 0 || height <= 0) return;

            Point lineStart, lineEnd;
            // A drag up-left or down-right runs the line from top-left to bottom-right; a drag
            // up-right or down-left runs it from bottom-left to top-right, so it follows the
            // pointer's direction.
            if (StartPoint.X > endPoint.X)
            {
                if (StartPoint.Y > endPoint.Y)
                {
                    lineStart = new Point(0, 0);
                    lineEnd = new Point(width - 1, height - 1);
                }
                else
                {
                    lineStart = new Point(0, height - 1);
                    lineEnd = new Point(width - 1, 0);
                }
            }
            else if (StartPoint.Y > endPoint.Y)
            {
                lineStart = new Point(0, height - 1);
                lineEnd = new Point(width - 1, 0);
            }
            else
            {
                lineStart = new Point(0, 0);
                lineEnd = new Point(width - 1, height - 1);
            }
            SelectBitmap = LineBitmap(lineStart, lineEnd);
        }

        /// <summary>
        /// Only makes the preview a floating selection; the line reaches the board, and the undo
        /// stack, when SaveSelectImage commits it.
        /// </summary>
        private void MouseLineUp(MouseButtonEventArgs e)
        {
            if (IsRectangleShowAdorner) return;
            (e.Source as UIElement)?.ReleaseMouseCapture();
            IsRectangleShowAdorner = true;
        }

        private WriteableBitmap LineBitmap(Point startPoint, Point endPoint)
        {
            // The bitmap is |dx| + 1 by |dy| + 1, which matches the width and height computed by
            // the move handler, since the endpoints are 0 and size − 1.
            var newBitmap = CreateWriterBitMap((int)(Math.Abs(endPoint.X - startPoint.X) + 1), (int)(Math.Abs(endPoint.Y - startPoint.Y) + 1), false);
            DrawLine(newBitmap, startPoint, endPoint);
            return newBitmap;
        }

        /// <summary>
        /// 利用Bresenhan算法画线
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        private void DrawLine(WriteableBitmap bitmap, Point startPoint, Point endPoint)
        {
            // Steps along the longer axis, adding the shorter distance to t and taking a diagonal
            // step whenever t reaches the longer distance. From (0,0) to (4,2) it plots (0,0),
            // (1,1), (2,1), (3,2), (4,2).
            int x = (int)startPoint.X;
            int y = (int)startPoint.Y;
            int detaX = Convert.ToInt32(endPoint.X - startPoint.X);//获得x增量
            int detaY = Convert.ToInt32(endPoint.Y - startPoint.Y);//获得y增量
            int incXerX = 0, incXerY = 0, uIncX = 0, uIncY = 0;
            if (detaX < 0) incXerX = -1;//在x轴负方向画线
            else if (detaX > 0) incXerX = 1;//在x正方向上画线
            if (detaY < 0) incXerY = -1;
            else if (detaY > 0) incXerY = 1;
            if (detaX < 0) uIncX = -1;
            else if (detaX > 0) uIncX = 1;

            int distanceX = Math.Abs(detaX);
            int distanceY = Math.Abs(detaY);

            // For steep lines the two distances swap and the straight step moves along y, so the
            // loop still plots one pixel per step on the longer axis.
            if (distanceX <= distanceY)
            {
                distanceX = Math.Abs(detaY);
                distanceY = Math.Abs(detaX);
                if (detaY < 0) uIncY = -1;
                else if (detaY > 0) uIncY = 1;
                uIncX = 0;
            }
            int t = distanceX >> 1;//以下三行完成画线主功能
            for (int i = 0; i <= distanceX; i++)
            {
                WritePixel(bitmap, x, y);
                t += distanceY;
                if (t >= distanceX)
                {
                    t -= distanceX;
                    x += incXerX;
                    y += incXerY;
                }
                else
                {
                    x += uIncX;
                    y += uIncY;
                }
            }
        }
        #endregion 4.LineBitmap MouseEvent

        #region 5.Ellipse MouseEvent

        /// <summary>
        /// Commits any floating selection, clears, and records a grid-snapped start point for the
        /// ellipse.
        /// </summary>
        private void MouseDrawEllipseStart(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (SelectBitmap != null)
            {
                SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            }
            ClearSelectRentangle();
            var scaleSize = ScaleSize * CellSize;
            StartPoint = GetMousePoint(e, scaleSize, true);
        }

        /// <summary>
        /// Rebuilds the ellipse preview on each move to fill the dragged rectangle, filled or
        /// outline according to FillMode.
        /// </summary>
        private void MouseDrawingEllipseMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (IsRectangleShowAdorner) return;
            (e.Source as UIElement)?.CaptureMouse();
            SelectBitmap = null;
            var scaleSize = ScaleSize * CellSize;
            var canvasWidth = CanvasWidth;
            var canvasHeight = CanvasHeight;
            var beforeWidth = RectangleWidth;
            var beforeHeight = RectangleHeight;
            var endPoint = GetMousePoint(e, scaleSize, true);
            var rect = GetSelectRectangleSize(StartPoint, endPoint, canvasWidth, canvasHeight, beforeWidth, beforeHeight);
            SetSelectRectangleSize(rect);
            var width = (int)Math.Floor(rect.Width / scaleSize);
            var height = (int)Math.Floor(rect.Height / scaleSize);
            if (width <= 0 || height <= 0) return;
            // A one-by-one cell drag draws nothing; at least one side must be two pixels or more.
            if (height < 2 && width < 2)
            {
                SelectBitmap = null;
                return;
            }
            SelectBitmap = EllipseBitmap(width, height, FillMode == FillMode.Fill);
        }

        /// <summary>
        /// Makes the preview a floating selection; the ellipse reaches the board only when it is
        /// committed.
        /// </summary>
        private void MouseEllipseUp(MouseButtonEventArgs e)
        {
            if (IsRectangleShowAdorner) return;
            (e.Source as UIElement)?.ReleaseMouseCapture();
            IsRectangleShowAdorner = true;
        }

        private WriteableBitmap EllipseBitmap(int width, int height, bool isFill)
        {
            var w = width;
            var h = height;
            var isF = isFill;
            var newBitmap = CreateWriterBitMap(w, h, false);
            DrawEllipse(newBitmap, isF);
            return newBitmap;
        }

        /// <summary>
        /// Midpoint ellipse inside the bitmap. The first loop steps x across the flatter part of
        /// the curve, the second steps y across the steeper part, each plotting four mirrored
        /// points or, when filling, spans between them.
        /// </summary>
        private void DrawEllipse(WriteableBitmap bitmap, bool isFill)
        {
            var writerBitmap = bitmap;
            int width = writerBitmap.PixelWidth;
            int height = writerBitmap.PixelHeight;

            int xr = width / 2;
            int a2 = (int)Math.Pow(xr, 2);
            int yr = height / 2;
            int b2 = (int)Math.Pow(yr, 2);

            int centerX = xr;
            int centerY = yr;

            int axb2 = 4 * a2;
            int bxa2 = 4 * b2;

            // For even sizes the right and bottom mirrors shift in by one so the shape fits: width
            // 8 gives centre 4 and spans 0..7, width 7 gives centre 3 and spans 0..6.
            int isEven_x = width % 2 != 0 ? 0 : 1;
            int isEven_y = height % 2 != 0 ? 0 : 1;

            int x = 0;
            int y = yr;
            // Starting decision value for the first region, which starts at the top (x 0, y = yr);
            // p ≥ 0 means the next point steps down one row.
            int p = 2 * b2 + a2 * (1 - height);

            for (; b2 * x <= a2 * y; x++)
            {
                int x0 = centerX - x;
                int x1 = centerX + x - isEven_x;
                int y0 = centerY - y;
                int y1 = centerY + y - isEven_y;

                if (x0 < 0) x0 = 0;
                if (x0 > width) x0 = width;
                if (x1 < 0) x1 = 0;
                if (x1 > width) x1 = width;
                if (y0 < 0) y0 = 0;
                if (y0 > height) y0 = height;
                if (y1 < 0) y1 = 0;
                if (y1 > height) y1 = height;

                if (isFill)
                {
                    // In the first region a fill draws vertical spans between the mirrored top and
                    // bottom points of each column.
                    for (int i = y0; i <= y1; i++)
                    {
                        WritePixel(writerBitmap, x1, i);
                        WritePixel(writerBitmap, x0, i);
                    }
                }
                else
                {
                    WritePixel(writerBitmap, x1, y1);
                    WritePixel(writerBitmap, x0, y1);
                    WritePixel(writerBitmap, x1, y0);
                    WritePixel(writerBitmap, x0, y0);
                }

                if (p >= 0)
                {
                    p += axb2 * (1 - y);
                    y--;
                }
                p += b2 * (4 * x + 6);
            }

            x = xr;
            y = 0;
            // The second region starts at the side (x = xr, y 0) with its own decision value and
            // steps y until the two regions meet.
            p = 2 * a2 + b2 * (1 - width);

            for (; a2 * y <= b2 * x; y++)
            {
                int x0 = centerX - x;
                int x1 = centerX + x - isEven_x;
                int y0 = centerY - y;
                int y1 = centerY + y - isEven_y;

                if (x0 < 0) x0 = 0;
                if (x0 > width) x0 = width;
                if (x1 < 0) x1 = 0;
                if (x1 > width) x1 = width;
                if (y0 < 0) y0 = 0;
                if (y0 > height) y0 = height;
                if (y1 < 0) y1 = 0;
                if (y1 > height) y1 = height;

                if (isFill)
                {
                    // In the second region a fill draws horizontal spans between the mirrored left
                    // and right points of each row.
                    for (int i = x0; i <= x1; i++)
                    {
                        WritePixel(writerBitmap, i, y1);
                        WritePixel(writerBitmap, i, y0);
                    }
                }
                else
                {
                    WritePixel(writerBitmap, x1, y0);
                    WritePixel(writerBitmap, x0, y0);
                    WritePixel(writerBitmap, x1, y1);
                    WritePixel(writerBitmap, x0, y1);
                }

                if (p >= 0)
                {
                    p += bxa2 * (1 - x);
                    x--;
                }
                p += a2 * (4 * y + 6);
            }
        }

        /// <summary>
        /// Midpoint ellipse centred on (x0, y0), with width and height used as the semi-axes,
        /// plotting four mirrored points per step with no clamping.
        /// </summary>
        private void DrawEllipse1(WriteableBitmap writerBitmap, int x0, int y0, int width, int height)
        {

            int a2 = width * width;
            int b2 = height * height;
            int axb2 = 4 * a2;
            int bxa2 = 4 * b2;
            int x = 0;
            int y = height;
            int p = 2 * b2 + a2 * (1 - 2 * height);

            for (; b2 * x <= a2 * y; x++)
            {
                WritePixel(writerBitmap, x0 + x, y0 + y);
                WritePixel(writerBitmap, x0 - x, y0 + y);
                WritePixel(writerBitmap, x0 + x, y0 - y);
                WritePixel(writerBitmap, x0 - x, y0 - y);
                if (p >= 0)
                {
                    p += axb2 * (1 - y);
                    y--;
                }
                p += b2 * (4 * x + 6);
            }
            x = width;
            y = 0;
            p = 2 * a2 + b2 * (1 - 2 * width);
            for (; a2 * y <= b2 * x; y++)
            {
                WritePixel(writerBitmap, x0 + x, y0 + y);
                WritePixel(writerBitmap, x0 - x, y0 + y);
                WritePixel(writerBitmap, x0 + x, y0 - y);
                WritePixel(writerBitmap, x0 - x, y0 - y);
                if (p >= 0)
                {
                    p += bxa2 * (1 - x);
                    x--;
                }
                p += a2 * (4 * y + 6);
            }
        }

        /// <summary>
        /// Bresenhan算法:画圆
        /// </summary>
        /// <param name="writerBitmap"></param>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="radius"></param>
        private void DrawCircle(WriteableBitmap writerBitmap, int x0, int y0, int radius)
        {
            // Midpoint circle around (x0, y0), plotting eight mirrored points per step. With
            // radius 2 it plots (2,0) and (2,1) in one octant, then x drops to 1 and the loop
            // ends.
            int x = radius;
            int y = 0;
            int radiusError = 1 - x;
            while (x >= y)
            {
                WritePixel(writerBitmap, x + x0, y + y0);
                WritePixel(writerBitmap, y + x0, x + y0);
                WritePixel(writerBitmap, -x + x0, y + y0);
                WritePixel(writerBitmap, -y + x0, x + y0);
                WritePixel(writerBitmap, -x + x0, -y + y0);
                WritePixel(writerBitmap, -y + x0, -x + y0);
                WritePixel(writerBitmap, x + x0, -y + y0);
                WritePixel(writerBitmap, y + x0, -x + y0);

                y++;
                if (radiusError < 0)
                {
                    radiusError += 2 * y + 1;
                }
                else
                {
                    x--;
                    radiusError += 2 * (y - x + 1);
                }
            }
        }
        #endregion

        #region 6.Rectangle MouseEvent

        /// <summary>
        /// Commits any floating selection, clears, and records a grid-snapped start point for the
        /// rectangle.
        /// </summary>
        private void MouseDrawRectangleStart(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (SelectBitmap != null)
            {
                SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
            }
            ClearSelectRentangle();
            var scaleSize = ScaleSize * CellSize;
            StartPoint = GetMousePoint(e, scaleSize, true);
        }

        /// <summary>
        /// Rebuilds the rectangle preview on each move to match the dragged area, filled or outline
        /// according to FillMode.
        /// </summary>
        private void MouseDrawingRectangleMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (IsRectangleShowAdorner) return;
            (e.Source as UIElement)?.CaptureMouse();
            SelectBitmap = null;
            var scaleSize = ScaleSize * CellSize;
            var canvasWidth = CanvasWidth;
            var canvasHeight = CanvasHeight;
            var beforeWidth = RectangleWidth;
            var beforeHeight = RectangleHeight;
            var endPoint = GetMousePoint(e, scaleSize, true);
            var rect = GetSelectRectangleSize(StartPoint, endPoint, canvasWidth, canvasHeight, beforeWidth, beforeHeight);
            SetSelectRectangleSize(rect);
            var width = (int)Math.Floor(rect.Width / scaleSize);
            var height = (int)Math.Floor(rect.Height / scaleSize);
            if (width <= 0 || height <= 0) return;
            SelectBitmap = RectangleBitmap(width, height, FillMode == FillMode.Fill);
        }

        /// <summary>
        /// Makes the preview a floating selection; it reaches the board only when committed.
        /// </summary>
        private void MouseRectangleUp(MouseButtonEventArgs e)
        {
            if (IsRectangleShowAdorner) return;
            (e.Source as UIElement)?.ReleaseMouseCapture();
            IsRectangleShowAdorner = true;
        }

        private WriteableBitmap RectangleBitmap(int width,int height,bool isFill)
        {
            var w = width;
            var h = height;
            var isF = isFill;
            var newBitmap = CreateWriterBitMap(w,h,false);
            DrawRectangle(newBitmap, isF);
            return newBitmap;
        }

        /// <summary>
        /// A filled rectangle sets every pixel. An outline draws the full top and bottom rows, then
        /// the side columns for rows 1 to height − 2 so corners are not drawn twice: a 4×3
        /// rectangle sets 10 pixels.
        /// </summary>
        private void DrawRectangle(WriteableBitmap bitmap, bool isFill)
        {
            var writerBitmap = bitmap;
            int width = writerBitmap.PixelWidth;
            int height = writerBitmap.PixelHeight;

            if (isFill)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        WritePixel(bitmap, i, j);
                    }
                }
                return;
            }

            for (int i = 0; i < width; i++)
            {

                var x1 = i;
                var y1 = height - 1;
                WritePixel(writerBitmap, x1, 0);
                WritePixel(writerBitmap, x1, y1);
            }
            // In this loop x1 holds the row and y1 the right-hand column.
            for (int i = 1; i < height-1; i++)
            {
                var x1 = i;
                var y1 = width - 1;
                WritePixel(writerBitmap, 0, x1);
                WritePixel(writerBitmap, y1, x1);
            }
        }

        #endregion 6.Rectangle MouseEvent

        #region 7.Text MouseEvent

        /// <summary>
        /// Commits any floating selection, asks for text in a dialog, and floats the rendered text
        /// at the top-left corner.
        /// </summary>
        private void MouseDrawTextStart(MouseButtonEventArgs e)
        {
            if (SelectBitmap != null)
            {
                SaveSelectImage(WriterBitmap, SelectBitmap, RectangleLeft, RectangleTop, CellSize, ScaleSize, ColumnCount, RowCount);
                ClearSelectRentangle();
            }
            var textViewModel = TextWinViewModel;
            // The dialog model is created once, starting in the 5×7 matrix size, and reused
            // afterwards.
            if (textViewModel == null)
            {
                textViewModel = new TextWindowViewModel
                {
                    TextMatrixSize = EnumHelp.GetString(TextMatrixMode.Matrix5X7)
                };
                TextWinViewModel = textViewModel;
            }

            var isOk = DialogService.ShowDialog<TextWindow>(this, textViewModel, true);
            // Anything but an explicit true, including a closed dialog, cancels.
            if (isOk != true) return;

            WriteableBitmap textBitmap = null;
            var textMode = textViewModel.TextMode;
            if (textMode == TextMode.Font)
            {
                var fontSize = textViewModel.TextFontSize;
                if (string.IsNullOrEmpty(textViewModel.TextValue)) return;
                textBitmap = DrawingFontText(textViewModel.TextFontFamily, fontSize, textViewModel.TextValue);
            }
            else if (textMode == TextMode.Matrix)
            {
                var matrixMode = EnumHelp.GetValueFromDescription<TextMatrixMode>(textViewModel.TextMatrixSize);
                var textValue = textViewModel.TextValue;
                if (string.IsNullOrEmpty(textValue)) return;
                textBitmap = DrawingMatrixText(matrixMode, textValue);
            }
            // Clears the typed text so the next dialog opens blank but keeps the other settings.
            textViewModel.TextValue = string.Empty;
            if (textBitmap == null) return;

            var scaleSize = ScaleSize * CellSize;
            SelectBitmap = textBitmap;
            RectangleLeft = 0;
            RectangleTop = 0;
            // Sized in canvas units from the bitmap's 96-DPI Width and Height, which equals the
            // size RectangleSizeChange compares against, so the first layout does not resample it.
            RectangleWidth = textBitmap.Width * scaleSize;
            RectangleHeight = textBitmap.Height * scaleSize;
            IsRectangleShowAdorner = true;
        }

        /// <summary>
        /// Drawing Font Text
        /// </summary>
        /// <param name="font"></param>
        /// <param name="size"></param>
        /// <param name="drawTextValue"></param>
        /// <returns></returns>
        private WriteableBitmap DrawingFontText(FontFamily font, double size, string drawTextValue)
        {
            // Renders the string in black at the chosen font and size, then thresholds the alpha
            // so every pixel is either on or off.
            FormattedText formattedText = new FormattedText(
                drawTextValue,
                CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                new Typeface(font.Source),
                size,
                Brushes.Black);

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawText(formattedText, new Point(0, 0));
            }

            // The target is the formatted text's size truncated to whole pixels, four bytes per
            // pixel.
            RenderTargetBitmap renderBitmap =
                new RenderTargetBitmap((int)formattedText.Width, (int)formattedText.Height, DpiX, DpiY, PixelFormats.Default);
            renderBitmap.Render(drawingVisual);

            // 得到bitmap像素的byte数组
            int bitamp = renderBitmap.Format.BitsPerPixel / 8;
            int stride = renderBitmap.PixelWidth * bitamp;
            byte[] pixels = new byte[stride * renderBitmap.PixelHeight];
            renderBitmap.CopyPixels(pixels, stride, 0);

            for (int i = 0; i < pixels.Length; i += bitamp)
            {
                // Alpha above 95 becomes 255, anything else 0. Because the text is black, its
                // colour bytes are 0, so each kept pixel becomes exact opaque black, the only
                // value SaveSelectImage merges.
                pixels[i + 3] = pixels[i + 3] > 95 ? (byte)255 : (byte)0;
            }

            WriteableBitmap bmp = new WriteableBitmap(
             renderBitmap.PixelWidth,
             renderBitmap.PixelHeight,
              DpiX,
             DpiY,

             PixelFormats.Bgra32
             , null);
            bmp.WritePixels(new Int32Rect(0, 0, renderBitmap.PixelWidth, renderBitmap.PixelHeight), pixels, stride, 0);

            return bmp;
        }

        /// <summary>
        /// Drawing Matrix Text
        /// </summary>
        /// <param name="fontSize"></param>
        /// <param name="drawTextValue"></param>
        /// <returns></returns>
        private WriteableBitmap DrawingMatrixText(TextMatrixMode fontSize, string drawTextValue)
        {
            // Builds text from fixed glyph tables indexed [character, row, column], where a
            // non-zero entry sets a black pixel.
            byte[,,] matrix = new byte[0, 0, 0];
            int height = 0;
            int width = 0;
            switch (fontSize)
            {
                case TextMatrixMode.Matrix5X5:
                    matrix = LcdTextMatrix.Char5X5;
                    height = 5; width = 5;
                    break;
                case TextMatrixMode.Matrix5X7:
                    matrix = LcdTextMatrix.Char5X7;
                    height = 7; width = 5;
                    break;
                case TextMatrixMode.Matrix5X8:
                    matrix = LcdTextMatrix.Char5X8;
                    height = 8; width = 5;
                    break;
                case TextMatrixMode.Matrix7X9:
                    matrix = LcdTextMatrix.Char7X9;
                    height = 9; width = 7;
                    break;
            }
            var text = drawTextValue;

            // Glyphs sit side by side with one-pixel gaps: "AB" in 5×7 gives an 11×7 bitmap.
            // Callers pass non-empty text.
            var bitmap = new WriteableBitmap(width * text.Length + (text.Length - 1), height, DpiX, DpiY, PixelFormats.Bgra32, null);

            for (int j = 0; j < text.Length; j++)
            {
                // The glyph tables are indexed from character code 32, so the first row of each
                // table is the space character. Characters outside the table are left blank.
                int index = Convert.ToInt32(text[j]) - 32;
                if (index < 0 || index >= matrix.GetLength(0)) continue;
                for (int i = 0; i < height; i++)
                {
                    for (int k = 0; k < width; k++)
                    {
                        if (matrix[index, i, k] == 0) continue;
                        bitmap.Lock();
                        Byte[] newPixel = { 0, 0, 0, 255 };
                        // Each glyph starts at j × (width + 1): with 5-pixel glyphs the second one
                        // starts at column 6.
                        var wordSpace = j != 0 ? j * width + j : 0;
                        bitmap.WritePixels(new Int32Rect(k + wordSpace, i, 1, 1), newPixel, 4, 0);
                        bitmap.Unlock();
                    }
                }
            }

            return bitmap;
        }
        #endregion 7.Text MouseEvent

        #region 8.Common-Pencil/Ellipse/Rectangle/Select/Line/Pencil/Erase

        /// <summary>
        /// Converts a MouseEventArgs to a Point for drawing
        /// </summary>
        private Point GetMousePoint(MouseEventArgs e, double scaleSize, bool isZoom)
        {
            // Position relative to the event source, floored to a cell index. With isZoom true the
            // index is multiplied back to canvas units: at 6-unit cells, 20 units gives index 3 or
            // snapped 18. Any exception gives (0, 0).
            try
            {
                var source = ((IInputElement)e.Source);
                var point = e.GetPosition(source);
                var pointX = Math.Floor(point.X / scaleSize);
                var pointY = Math.Floor(point.Y / scaleSize);
                if (!isZoom)
                {
                    return new Point(pointX, pointY);
                }
                else
                {
                    pointX *= scaleSize;
                    pointY *= scaleSize;
                    return new Point(pointX, pointY);
                }
            }
            catch (Exception)
            {
                return new Point(0, 0);
            }
        }

        /// <summary>
        /// 获取框选的范围
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="canvasWidth"></param>
        /// <param name="canvasHeight"></param>
        /// <param name="beforeWidth"></param>
        /// <param name="beforeHight"></param>
        /// <returns></returns>
        private Rect GetSelectRectangleSize(Point startPoint, Point endPoint,
            double canvasWidth, double canvasHeight, double beforeWidth, double beforeHight)
        {
            // The Rect spans the two corners whichever way the drag went; its left and top are
            // then kept at 0 or more and its right and bottom within the canvas.
            Rect rect = new Rect(startPoint, endPoint);
            var x = rect.X;
            var y = rect.Y;
            rect.X = x < 0 ? 0 : x;
            rect.Y = y < 0 ? 0 : y;
            // When the drag goes past the left edge, the width becomes the distance from 0 to the
            // start point.
            if (x < 0)
            {
                rect.Width = startPoint.X;
            }
            // Right edge clip: on a 768-unit canvas, a drag from 700 to 800 gives width 68.
            if (rect.Width + x > canvasWidth)
            {
                rect.Width = canvasWidth - rect.X;
            }
            if (y < 0)
            {
                rect.Height = startPoint.Y;
            }
            if (rect.Height + y > canvasHeight)
            {
                rect.Height = canvasHeight - rect.Y;
            }
            return rect;
        }

        /// <summary>
        /// 设置框选范围属性
        /// </summary>
        /// <param name="rect"></param>
        private void SetSelectRectangleSize(Rect rect)
        {
            // Pushes the rectangle into the bound properties, moving and sizing the selection
            // rectangle on the canvas.
            RectangleLeft = rect.X;
            RectangleTop = rect.Y;
            RectangleWidth = rect.Width;
            RectangleHeight = rect.Height;
        }

        #endregion 8.Common-Pencil/Ellipse/Rectangle/Select/Line/Pencil/Erase

        #endregion MouseDrawFunction

        #region Undo&Redo

        /// <summary>
        /// Each entry names the selected ImageData as owner and "Source" as property, with the
        /// bitmaps given. Every caller passes copies, so later in-place edits do not alter recorded
        /// states; without a manager nothing is recorded.
        /// </summary>
        private void AddUndo(object oldValue, object newValue, string property, string actionName)
        {
            // The owner is taken when the entry is recorded, so it stays tied to the image that
            // was selected then.
            var propertyOwner = ImageData;
            UndoRedo?.Add(new UndoRedoData<ImageDataModel>(this,
               property, propertyOwner, oldValue, newValue, actionName));
        }
        #endregion Undo&Redo
    }
}
