/*
 * Loads an image file into one or more black-and-white converters and lets a dialog pick a
 * threshold and a rectangular region of ColumnCount by RowCount pixels. The constructor reads the
 * file. Each frame of a multi-frame GIF becomes its own entry in ImageSource and in a dictionary
 * that maps each frame to its converter. The first entry is then shown with an automatic
 * threshold. Selection, slider, canvas-resize, click and drag commands then rework the converter
 * held in ColorToBlackWhiteConvert and move the rectangle, clamping it inside ImportImageWidth and
 * ImportImageHeight. The OK command closes the hosting window with a true dialog result.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneno.Qlcd.Image.Converter;
using Quaneno.Qlcd.Image.Enum;
using Quaneno.Qlcd.Image.FileReaderWriter.Image;



namespace Q_LCD.ViewModel
{
    public class ImportImageViewModel : ViewModelBase
    {
        #region Fields

        private int _importThreshold;
        private double _importImageWidth;
        private double _importImageHeight;
        private double _importRectangleWidth;
        private double _importRectangleHeight;
        private double _importRectangleLeft;
        private double _importRectangleTop;
        private BitmapSource _importImageSource;
        private BitmapSource _selectImageSource;
        private RelayCommand<DragDeltaEventArgs> _importThumbDragDeltaCommand;
        private RelayCommand<MouseButtonEventArgs> _importImageMouseLeftButtonDownCommand;
        private RelayCommand<RoutedPropertyChangedEventArgs<double>> _importThresholdValueChangeCommand;
        private RelayCommand _zoomInCommand;
        private RelayCommand _zoomOutCommand;
        private RelayCommand<Window> _okButtonCommand;
        private RelayCommand<SelectionChangedEventArgs> _selectionChangedCommand;
        private RelayCommand<SizeChangedEventArgs> _canvasSizeCheangedCommand;
        #endregion

        #region Property

        /// <summary>
        /// Upper limit for RowCount: the RowCount setter drops values above it, and ReSizeSetting
        /// caps the row count it picks to it. Left at double.MaxValue it sets no limit.
        /// </summary>
        public double RowMaxValue { get; set; } = double.MaxValue;

        /// <summary>
        /// Same role as RowMaxValue, for ColumnCount.
        /// </summary>
        public double ColumnMaxValue { get; set; } = double.MaxValue;

        /// <summary>
        /// Leaves ImageSource empty and ColorToBlackWhiteConvert null, so ReSizeSetting and the
        /// threshold command need the file-path constructor or other setup first.
        /// </summary>
        public ImportImageViewModel()
        {
        }
        /// <summary>
        /// The default rectangle is 64 columns by 8 rows; both stay whole numbers because their
        /// setters floor.
        /// </summary>
        private double _columnCount = 64;
        private double _rowCount = 8;
        private double _scale = 1;
        private bool _isSupportSelectRec = true;
        private ObservableCollection<BitmapSource> _imageSource = new ObservableCollection<BitmapSource>();
        /// <summary>
        /// Maps each displayed frame, by reference, to the converter that binarizes it. The keys
        /// stay the frames loaded in the constructor; ReSizeSetting swaps only the value, so a
        /// resized converter is reused when that frame is selected again.
        /// </summary>
        private readonly Dictionary<BitmapSource, ColorToBlackWhite> _bitmapSource = new Dictionary<BitmapSource, ColorToBlackWhite>();

        /// <summary>
        /// Throws when the file is missing or has no extension; any other failure comes from the
        /// decoder or reader. An extension of ".gif" in any letter case takes the GIF branch.
        /// </summary>
        public ImportImageViewModel(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
                throw new Exception(filePath + " is not exist!");

            var extension = System.IO.Path.GetExtension(filePath);
            if(extension == null)
                throw new NullReferenceException(filePath+" extension is null");

            if (extension.ToLower() == ".gif")
            {
                // Decodes all GIF frames. With more than one frame, each frame gets its own reader
                // and converter; otherwise the file is read by path like any other image.
                var bitmapFrames = new GifBitmapDecoder(new Uri(filePath, UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.Default).Frames;
                if (bitmapFrames.Count > 1)
                    foreach (BitmapSource bitmapFrame in bitmapFrames)
                    {
                        var source = new ColorToBlackWhite(new ImageFileReader(bitmapFrame));
                        // The key and the list item are the same BitMapSource object, which lets
                        // SelectionChangedEvent find the converter from the selected list item.
                        _bitmapSource.Add(source.ImageFile.BitMapSource, source);
                        ImageSource.Add(source.ImageFile.BitMapSource);
                    }
                else
                {
                    var colorToBlackWhite = new ColorToBlackWhite(new ImageFileReader(filePath));
                    _bitmapSource.Add(colorToBlackWhite.ImageFile.BitMapSource, colorToBlackWhite);
                    ImageSource.Add(colorToBlackWhite.ImageFile.BitMapSource);
                }
            }
            else
            {
                var colorToBlackWhite = new ColorToBlackWhite(new ImageFileReader(filePath));
                _bitmapSource.Add(colorToBlackWhite.ImageFile.BitMapSource, colorToBlackWhite);
                ImageSource.Add(colorToBlackWhite.ImageFile.BitMapSource);
            }

            // Starts with the first dictionary entry converted with an automatic threshold;
            // SetProperty then shows whatever threshold the converter holds afterwards.
            var firstValue = _bitmapSource.First().Value;
            var convertSource = firstValue.Convert(BinarizationType.ColorToBlackWhiteWithAutoThreshold);
            SetProperty(firstValue, convertSource);
        }

        /// <summary>
        /// Publishes one converted image: the converter becomes current, the threshold is read back
        /// from it, and width and height come from the converted bitmap's pixel size, which the
        /// rectangle clamps use.
        /// </summary>
        private void SetProperty(ColorToBlackWhite colorToBlackWhite, BitmapSource convertSource)
        {
            var bitmapSource = convertSource;
            ColorToBlackWhiteConvert = colorToBlackWhite;
            ImportImageSource = bitmapSource;
            ImportThreshold = colorToBlackWhite.Threshold;
            ImportImageHeight = bitmapSource.PixelHeight;
            ImportImageWidth = bitmapSource.PixelWidth;
        }


        public ColorToBlackWhite ColorToBlackWhiteConvert { get; set; }

        /// <summary>
        /// Zoom factor, changed in steps of 0.4 by the zoom commands; setting an equal value raises
        /// no notification.
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set
            {
                if (value == _scale)
                    return;
                _scale = value;
                RaisePropertyChanged("Scale");
            }
        }

        public ObservableCollection<BitmapSource> ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                RaisePropertyChanged("ImageSource");
            }
        }

        /// <summary>
        /// Floors the value, e.g. 70.9 becomes 70, then silently keeps the old count if the result
        /// is above ColumnMaxValue. RowCount works the same way against RowMaxValue.
        /// </summary>
        public double ColumnCount
        {
            get { return _columnCount; }
            set
            {
                var newValue = Math.Floor(value);
                if (newValue > ColumnMaxValue)
                    return;

                _columnCount = newValue;
                RaisePropertyChanged("ColumnCount");
            }
        }

        public double RowCount
        {
            get { return _rowCount; }
            set
            {
                var newValue = Math.Floor(value);
                if (newValue > RowMaxValue)
                    return;
                _rowCount = newValue;
                RaisePropertyChanged("RowCount");
            }
        }

        /// <summary>
        /// Current binarization threshold. The threshold command reads this property rather than
        /// the slider event's value, so the binding must have updated it first.
        /// </summary>
        public int ImportThreshold
        {
            get { return _importThreshold; }
            set
            {
                _importThreshold = value;
                RaisePropertyChanged("ImportThreshold");
            }
        }

        public BitmapSource ImportImageSource
        {
            get { return _importImageSource; }
            set
            {
                _importImageSource = value;
                RaisePropertyChanged("ImportImageSource");
            }
        }

        public double ImportImageWidth
        {
            get { return _importImageWidth; }
            set
            {
                _importImageWidth = value;
                RaisePropertyChanged("ImportImageWidth");
            }
        }

        public double ImportImageHeight
        {
            get { return _importImageHeight; }
            set
            {
                _importImageHeight = value;
                RaisePropertyChanged("ImportImageHeight");
            }
        }

        public double ImportRectangleWidth
        {
            get { return _importRectangleWidth; }
            set
            {
                _importRectangleWidth = value;
                RaisePropertyChanged("ImportRectangleWidth");
            }
        }

        public double ImportRectangleHeight
        {
            get { return _importRectangleHeight; }
            set
            {
                _importRectangleHeight = value;
                RaisePropertyChanged("ImportRectangleHeight");
            }
        }

        public double ImportRectangleLeft
        {
            get { return _importRectangleLeft; }
            set
            {
                _importRectangleLeft = value;
                RaisePropertyChanged("ImportRectangleLeft");
            }
        }

        public double ImportRectangleTop
        {
            get { return _importRectangleTop; }
            set
            {
                _importRectangleTop = value;
                RaisePropertyChanged("ImportRectangleTop");
            }
        }

        public BitmapSource SelectImageSource
        {
            get { return _selectImageSource; }
            set
            {
                _selectImageSource = value;
                RaisePropertyChanged("SelectImageSource");
            }
        }

        public bool IsSupportSelectRec
        {
            get { return _isSupportSelectRec; }
            set
            {
                _isSupportSelectRec = value;
                RaisePropertyChanged("IsSupportSelectRec");
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// Each command is built on first access and then reused.
        /// </summary>
        public ICommand ImportImageMouseLeftButtonDownCommand => _importImageMouseLeftButtonDownCommand ??
                                                                 (_importImageMouseLeftButtonDownCommand =
                                                                     new RelayCommand<MouseButtonEventArgs>(
                                                                         ImportImageMouseDownEvent));

        public ICommand ImportThumbDragDeltaCommand => _importThumbDragDeltaCommand ??
                                                       (_importThumbDragDeltaCommand =
                                                           new RelayCommand<DragDeltaEventArgs>(DragDeltaEventChange));

        public ICommand ImportThresholdValueChangeCommand => _importThresholdValueChangeCommand ??
                                                             (_importThresholdValueChangeCommand =
                                                                 new RelayCommand<RoutedPropertyChangedEventArgs<double>>(ImportThresholdValueChange));

        public ICommand ZoomInCommand => _zoomInCommand ?? (_zoomInCommand = new RelayCommand(ZoomInMethod, CanZoomIn));

        public ICommand ZoomOutCommand => _zoomOutCommand ?? (_zoomOutCommand = new RelayCommand(ZoomOutMethod, CanZoomOut));

        public ICommand OkButtonCommand => _okButtonCommand ?? (_okButtonCommand = new RelayCommand<Window>(OkClick));

        public ICommand SelectionChangedCommand => _selectionChangedCommand ??
                                                   (_selectionChangedCommand =
                                                       new RelayCommand<SelectionChangedEventArgs>(SelectionChangedEvent));

        public ICommand CanvasSizeChangedCommand => _canvasSizeCheangedCommand ??
                                                    (_canvasSizeCheangedCommand =
                                                        new RelayCommand<SizeChangedEventArgs>(CanvasSizeChangedEvent));
       

        #endregion


        #region Event

        /// <summary>
        /// Rebinarizes the image at the canvas's new size whenever that size changes.
        /// </summary>
        private void CanvasSizeChangedEvent(SizeChangedEventArgs e)
        {
            var newSize = e.NewSize;
            ReSizeSetting(newSize);
        }

        /// <summary>
        /// Scales the selected frame, or the first list item when none has been selected, to the
        /// given size. It stores a fresh converter under the same key and reconverts with the
        /// current threshold. If the rectangle now overruns the new size, it is shrunk. For
        /// example, a width of 100 with left 50 and 64 columns gives 50 columns. When fewer than 5
        /// pixels remain, the rectangle moves back to 0 and gets 5 columns or rows.
        /// </summary>
        public void ReSizeSetting(Size size)
        {
            var selectImageSource = _selectImageSource ?? ImageSource[0];
            var colorToBlackWhite = new ColorToBlackWhite(new ImageFileReader(ResizeImage(selectImageSource, size)));
            _bitmapSource[selectImageSource] = colorToBlackWhite;
            // Carries the current threshold over to the new converter before converting, so
            // resizing keeps the slider value.
            colorToBlackWhite.Threshold = ImportThreshold;
            var convertSource = colorToBlackWhite.Convert(BinarizationType.ColorToBlackWhiteWithThreshold);

            ColorToBlackWhiteConvert = colorToBlackWhite;
            ImportImageSource = convertSource;
            ImportThreshold = colorToBlackWhite.Threshold;

            if (size.Width < ImportRectangleLeft + ColumnCount)
            {
                var width = Math.Floor(size.Width - ImportRectangleLeft);
                if (width < 5)
                {
                    ImportRectangleLeft = 0;
                    ColumnCount = 5;
                }
                else
                    ColumnCount = width > ColumnMaxValue ? Math.Floor(ColumnMaxValue) : Math.Floor(width);
            }
            if (size.Height < ImportRectangleTop + RowCount)
            {
                var height = Math.Floor(size.Height - ImportRectangleTop);
                if (height < 5)
                {
                    ImportRectangleTop = 0;
                    RowCount = 5;
                }
                else
                   RowCount = height > RowMaxValue ? Math.Floor(RowMaxValue) : Math.Floor(height);
            }
        }

        /// <summary>
        /// Switches to the newly selected frame; items that are not a BitmapSource or not a known
        /// key are ignored. The current threshold is applied to that frame's converter, so the
        /// threshold carries across frames, and the image size used for clamping is updated.
        /// </summary>
        private void SelectionChangedEvent(SelectionChangedEventArgs e)
        {
            var bitmapSource = e.AddedItems.Count > 0 ? e.AddedItems[0] as BitmapSource : null;
            if (bitmapSource == null)
                return;

            if (!_bitmapSource.ContainsKey(bitmapSource))
                return;
            // Written to the field directly, which skips the property's change notification;
            // ReSizeSetting reads it to know which frame to resize.
            _selectImageSource = bitmapSource;
            var colorToBlackWhite = _bitmapSource[bitmapSource];
            colorToBlackWhite.Threshold = ImportThreshold;
            var convertSource = colorToBlackWhite.Convert(BinarizationType.ColorToBlackWhiteWithThreshold);
      
            ColorToBlackWhiteConvert = colorToBlackWhite;
            ImportImageSource = convertSource;
            ImportThreshold = colorToBlackWhite.Threshold;
            ImportImageHeight = convertSource.PixelHeight;
            ImportImageWidth = convertSource.PixelWidth;
            
        }


        /// <summary>
        /// Centres the rectangle on the clicked point, then clamps it inside the image. For
        /// example, X 100.7 with 64 columns gives 100 - 32 = 68. In a 120-pixel-wide image, 68 + 64
        /// passes 120, so left becomes 120 - 64 = 56. Y 3 with 8 rows gives -1, which is clamped to
        /// 0.
        /// </summary>
        private void ImportImageMouseDownEvent(MouseButtonEventArgs e)
        {
            // The position is taken relative to the element that raised the event, so it is in
            // that element's coordinates.
            var source = (IInputElement)e.Source;
            var point = e.GetPosition(source);
            //计算中心点
            var left = (int)point.X - (ColumnCount / 2);
            var top = (int)point.Y - (RowCount / 2);

            if (top < 0)
                top = 0;
            else if (top + RowCount > ImportImageHeight)
                top = (int)ImportImageHeight - RowCount;

            if (left < 0)
                left = 0;
            else if (left + ColumnCount > ImportImageWidth)
                left = (int)ImportImageWidth - ColumnCount;

            ImportRectangleLeft = Math.Floor(left);
            ImportRectangleTop = Math.Floor(top);
        }

        /// <summary>
        /// Moves the rectangle by the drag offsets, floored to whole pixels, and keeps it inside
        /// the image with the same clamps as a click. A NaN position counts as 0, so the offset
        /// alone becomes the new value. Nothing changes when the event did not come from a Thumb.
        /// </summary>
        private void DragDeltaEventChange(DragDeltaEventArgs e)
        {
            //获取将要设置的ImageRectangle Top,Left值
            var top = double.IsNaN(ImportRectangleTop) ? e.VerticalChange : ImportRectangleTop + e.VerticalChange;
            var left = double.IsNaN(ImportRectangleLeft) ? e.HorizontalChange : ImportRectangleLeft + e.HorizontalChange;

            top = Math.Floor(top);
            left = Math.Floor(left);

            var thumb = e.Source as Thumb;
            if (thumb == null)
                return;

            if (top < 0)
                top = 0;
            else if (top + RowCount > ImportImageHeight)
                top = ImportImageHeight - RowCount;

            if (left < 0)
                left = 0;
            else if (left + ColumnCount > ImportImageWidth)
                left = ImportImageWidth - ColumnCount;

            ImportRectangleTop = top;
            ImportRectangleLeft = left;
        }

        /// <summary>
        /// Reconverts with the current converter using ImportThreshold; the event argument is not
        /// read.
        /// </summary>
        private void ImportThresholdValueChange(RoutedPropertyChangedEventArgs<double> e)
        {
            ColorToBlackWhiteConvert.Threshold = ImportThreshold;
            ImportImageSource = ColorToBlackWhiteConvert.Convert(BinarizationType.ColorToBlackWhiteWithThreshold);
        }

        /// <summary>
        /// Zooming in stays enabled below 8, and each step adds 0.4. From 1 the scale runs 1.4, 1.8
        /// and so on to about 7.8, then about 8.2, which ends zooming in.
        /// </summary>
        private bool CanZoomIn()
        {
            return Scale < 8;
        }

        private void ZoomInMethod()
        {

            if (Scale >= 8)
                return;
            Scale += 0.4;
        }

        /// <summary>
        /// Zooming out stays enabled above 1; stepping down by 0.4 from a value reached by zooming
        /// in comes back to about 1.
        /// </summary>
        private bool CanZoomOut()
        {
            return Scale > 1;
        }
        private void ZoomOutMethod()
        {
            if (Scale <= 1)
                return;
            Scale -= 0.4;
        }


        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it and makes ShowDialog
        /// return true; a null window is ignored.
        /// </summary>
        private void OkClick(Window e)
        {
            var window = e;
            if (window != null) window.DialogResult = true;
        }


        #endregion

        /// <summary>
        /// Scales the bitmap by separate x and y factors, so the aspect ratio is not kept. For
        /// example, 160 by 80 pixels into 320 by 320 uses factors 2 and 4.
        /// </summary>
        private BitmapSource ResizeImage(BitmapSource sourceBitmap, Size newSize)
        {
            var xbl = newSize.Width / sourceBitmap.PixelWidth;
            var ybl = newSize.Height / sourceBitmap.PixelHeight;
            var scale = new ScaleTransform(xbl, ybl);
            return new TransformedBitmap(sourceBitmap, scale);
        }

    }
}
