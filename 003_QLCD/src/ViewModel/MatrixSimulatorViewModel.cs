/*
 * Simulates a dot-matrix LCD in WPF by drawing sentence steps into a WriteableBitmap with one
 * pixel per segment column and common row, and plays an ordered list of sentences with timed
 * effects. Playback runs on a BackgroundWorker: DoWork walks sentences and their steps, builds one
 * DisplayMartixData per frame and sleeps between frames, and ReportProgress hands each frame to
 * the UI thread, where ProgressChanged clears or writes pixels. A play-list timeline (ruler ticks,
 * scroll range, visible sentence items) is derived from _sentencePlayData and the step table
 * supplied by the data service, and is rebuilt when steps or the project change. Many command
 * can-execute checks read IsPlaying, so play-list edits and play-mode changes are blocked during
 * playback.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using System.ComponentModel;
using Q_LCD.Model.SimutlorData.MartixData;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using Q_LCD.Core.Enum;
using System.Linq;
using Q_LCD.Model.Project;
using Q_LCD.Service;
using Q_LCD.Model.SentenceData;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Q_LCD.Model.SentenceData.EffectSetting;
using Q_LCD.Model.Message;
using Q_LCD.Model.MatrixPlayListModel;
using System.Windows.Shapes;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Q_LCD.ViewModel
{
    public class MatrixSimulatorViewModel : ViewModelBase
    {
        private RelayCommand _zoomOut;
        private RelayCommand<MouseEventArgs> _mouseMoveCommand;
        private RelayCommand<MouseEventArgs> _mouseDownCommand;
        private RelayCommand<MouseEventArgs> _mouseUpCommand;
        private RelayCommand _play, _stop;
        private bool _isPlaying;
        private MatrixPlayType _playMode;
        /// <summary>
        /// Recreated on every Play; Stop only requests cancellation, and the step loops poll
        /// CancellationPending between frames.
        /// </summary>
        private BackgroundWorker _disPlayBackgroudWorker;
        private LcdProjectModel _projectModel;
        private double _bitmapScaleSize;
        private MartixStepModel _stepModel;
        private WriteableBitmap _writerBitmap;
        private DataService DataService { get; set; }
        /// <summary>
        /// Zoom factor for the matrix canvas; the ScaleSize setter keeps it within 1 to 3.
        /// </summary>
        private double _scaleSize = 1.8;
        private double _cellSize = 6;
        private double _canvasWidth;
        private double _canvasHeight;
        private int _columnCount = 16, _rowCount = 16;
        /// <summary>
        /// Last frame drawn; its IsClearAllPixels flag decides whether the next frame is drawn on a
        /// cleared bitmap or over the old pixels.
        /// </summary>
        private DisplayMartixData _previousStep;

        /// <summary>
        /// Sentence currently flagged IsPlaying, so it can be unflagged when the next sentence
        /// starts or playback ends.
        /// </summary>
        private MatrixPlaySentence _playingSentence;
        /// <summary>
        /// Whole second shown at the ruler's left edge; _endTime is set by UpdateSec to _startTime
        /// plus the number of tick intervals that fit.
        /// </summary>
        private double _startTime;
        private double _endTime;
        /// <summary>
        /// Pixel distance between one-second ticks on the ruler; PlayListZoom sets it to 5, 10 or
        /// 100.
        /// </summary>
        private double _secLenght = 10;
        private double _leftMargin = 10;
        private ObservableCollection<RulerModel> _rulerModels = new ObservableCollection<RulerModel>();
        private RelayCommand<SizeChangedEventArgs> _rulerPanelSizeChangedCommand;
        /// <summary>
        /// Only the sentences that fall inside the visible ruler window; _sentencePlayData below is
        /// the full ordered list that is played.
        /// </summary>
        private ObservableCollection<MatrixPlaySentence> _playSentenceList = new ObservableCollection<MatrixPlaySentence>();
        private List<MatrixPlaySentence> _sentencePlayData = new List<MatrixPlaySentence>();
        private RelayCommand _playListZoomInCommand;
        private RelayCommand _playListZoomOutCommand;
        private RelayCommand<MouseButtonEventArgs> _playListBorderMouseDownCommand;
        private RelayCommand<ScrollEventArgs> _playListScrollCommand;
        private ObservableCollection<MartixStepModel> _stepsTable;
        /// <summary>
        /// Play-list zoom level, kept between 0 and 2; the initial 1 matches the initial _secLenght
        /// of 10.
        /// </summary>
        private double PlayListZoomValue { get; set; } = 1;

        private IList<int> _sentenceIndex = new List<int>();
        private int _selectIndex;
        private RelayCommand _playModeBtnCommand;
        private RelayCommand _addSentenceCommand;
        private RelayCommand _delSentenceCommand;
        private RelayCommand _clearAllSentenceCommand;
        private RelayCommand<MouseButtonEventArgs> _recMouseDownCommand;
        private MatrixPlaySentence _selectedSentence;
        private double _scrollMaxValue;
        private double _scrollMinValue;
        private double _scrollValue;
        private double _scrollViewportSize = 1;
        private double _scrollLargeChange = 1;
        private double _scrollSmallChange = 1;

        /// <summary>
        /// Counts are read from the project before Initialize, because Initialize sizes the canvas
        /// from ColumnCount and RowCount.
        /// </summary>
        public MatrixSimulatorViewModel(IDataService dataService)
        {
            DataService = dataService as DataService;

            LcdProjectModel lcdProjectModel = dataService.GetProject();
            ProjectModel = lcdProjectModel;
            ColumnCount = ProjectModel.SegCount;
            RowCount = ProjectModel.ComCount;

            ProjectModel.PropertyChanged += projectModel_PropertyChanged;

            Messenger.Default.Register<NotificationMessage<SelectStepMessage>>(this, SelectionChangeMessage);

            Initialize();
        }

        /// <summary>
        /// Only selection messages sent by SentenceTableViewModel move the edited step; re-sending
        /// the current model does not raise StepModel again.
        /// </summary>
        private void SelectionChangeMessage(NotificationMessage<SelectStepMessage> e)
        {
            if (!(e.Sender is SentenceTableViewModel))
                return;

            var staceMsg = e.Content;
            if (StepModel == staceMsg.Model)
                return;

            StepModel = staceMsg.Model;
        }

        private void projectModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes made while the project is in any other mode are ignored here.
            if (ProjectModel.Mode != LcdMode.Matrix)
                return;

            // A switch to Matrix also resizes, since counts changed in another mode were skipped.
            if (e.PropertyName == "ComCount" || e.PropertyName == "SegCount" || e.PropertyName == "Mode")
            {
                // Requests cancellation of any running playback before the counts change; it does
                // not wait for the worker to finish.
                OnStopClick();
                var lcdProject = ProjectModel;
                ColumnCount = lcdProject.SegCount;
                RowCount = lcdProject.ComCount;
                Initialize();
            }
        }

        /// <summary>
        /// Same reset as projectModel_PropertyChanged, but the counts come from the message content
        /// and only messages from MainViewModel are handled.
        /// </summary>
        private void ActionProjectChange(NotificationMessage<LcdProjectModel> e)
        {
            if (e.Sender is MainViewModel)
            {
                OnStopClick();
                var lcdProject = e.Content;
                ColumnCount = lcdProject.SegCount;
                RowCount = lcdProject.ComCount;
                Initialize();
            }
        }

        /// <summary>
        /// Canvas size is counts times cell size times zoom, e.g. 16 columns * 6 * 1.8 = 172.8
        /// units wide; it then reloads the step table and sentence list.
        /// </summary>
        private void Initialize()
        {
            BitmapScaleSize = CellSize * ScaleSize;
            CanvasWidth = ColumnCount * CellSize * ScaleSize;
            CanvasHeight = RowCount * CellSize * ScaleSize;

            InitializePlayList();
        }
        #region bind property
        public LcdProjectModel ProjectModel
        {
            get
            {
                return _projectModel;
            }
            set
            {
                _projectModel = value;
                RaisePropertyChanged("ProjectModel");
            }
        }
        /// <summary>
        /// Values outside 1 to 3 are dropped silently, so zoom buttons stop at the limits; an
        /// accepted value recomputes the same sizes as Initialize.
        /// </summary>
        public double ScaleSize
        {
            get
            {
                return _scaleSize;
            }
            set
            {
                if (value < 1 || value > 3)
                    return;

                _scaleSize = value;
                BitmapScaleSize = CellSize * value;
                CanvasWidth = CellSize * ColumnCount * value;
                CanvasHeight = CellSize * RowCount * value;
                RaisePropertyChanged("ScaleSize");
            }
        }
        public double BitmapScaleSize
        {
            get
            {
                return _bitmapScaleSize;
            }
            set
            {
                _bitmapScaleSize = value;
                RaisePropertyChanged("BitmapScaleSize");
            }
        }
        public MatrixPlayType PlayMode
        {
            get
            {
                return _playMode;
            }
            set
            {
                _playMode = value;
                RaisePropertyChanged("PlayMode");
            }
        }

        public double CellSize
        {
            get { return _cellSize; }
            set
            {
                _cellSize = value;
                RaisePropertyChanged("CellSize");
            }
        }

        public MartixStepModel StepModel
        {
            get
            {
                return _stepModel;
            }
            set
            {
                _stepModel = value;
                RaisePropertyChanged("StepModel");
            }
        }
        public WriteableBitmap WriterBitmap
        {
            get { return _writerBitmap; }
            set
            {
                _writerBitmap = value;
                RaisePropertyChanged("WriterBitmap");
            }
        }
        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                _columnCount = value;
                RaisePropertyChanged("ColumnCount");
            }
        }
        public int RowCount
        {
            get { return _rowCount; }
            set
            {
                _rowCount = value;
                RaisePropertyChanged("RowCount");
            }
        }
        public double CanvasWidth
        {
            get { return _canvasWidth; }
            set
            {
                _canvasWidth = value;
                RaisePropertyChanged("CanvasWidth");
            }
        }
        public double CanvasHeight
        {
            get { return _canvasHeight; }
            set
            {
                _canvasHeight = value;
                RaisePropertyChanged("CanvasHeight");
            }
        }

        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                _isPlaying = value;
                RaisePropertyChanged("IsPlaying");
            }
        }
        #endregion
        #region ControlBotton
        /// <summary>
        /// A new command object is built each time this getter is read, unlike ZoomOut, which
        /// caches its command.
        /// </summary>
        public ICommand ZoomIn
        {
            get { return new RelayCommand(OnZoomInClick); }
        }
        private void OnZoomInClick()
        {
            ScaleSize += 0.2;
        }
        public ICommand ZoomOut
        {
            get { return _zoomOut ?? (_zoomOut = new RelayCommand(OnZoomOutClick)); }
        }
        private void OnZoomOutClick()
        {
            ScaleSize -= 0.2;
        }
        #endregion

        #region Mouse Event
        /// <summary>
        /// Press position in the image's coordinates; MouseUpEvent sets it to NaN so a drag needs a
        /// fresh press on the image.
        /// </summary>
        private Point MouseDownPoint { get; set; }
        public ICommand MouseDownCommand
        {
            get { return _mouseDownCommand ?? (_mouseDownCommand = new RelayCommand<MouseEventArgs>(MouseDownEvent)); }
        }
        /// <summary>
        /// Only a left press on the image named SelectStepImage records a drag start.
        /// </summary>
        private void MouseDownEvent(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (!(e.Source is Image))
                return;

            Image image = e.Source as Image;

            if (image.Name != "SelectStepImage")
                return;

            Point point = e.GetPosition(image);
            MouseDownPoint = point;
        }
        public ICommand MouseMoveCommand
        {
            get { return _mouseMoveCommand ?? (_mouseMoveCommand = new RelayCommand<MouseEventArgs>(MouseMoveEvnet)); }
        }
        /// <summary>
        /// Drags the selected step's element across the matrix while the left button is held over
        /// SelectStepImage.
        /// </summary>
        private void MouseMoveEvnet(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            MartixStepModel stepModel = StepModel;
            if (stepModel == null)
                return;

            if (!(e.Source is Image))
                return;

            Image image = e.Source as Image;
            if (image.Name != "SelectStepImage")
                return;

            // Capturing keeps move events coming to the image when the pointer leaves it; capture
            // is released in MouseUpEvent.
            image.CaptureMouse();
            if (double.IsNaN(MouseDownPoint.X) || double.IsNaN(MouseDownPoint.Y))
                return;

            Point currentMousePoint = e.GetPosition(image);
            // The offset is measured from the press point, rounded up to whole units.
            double moveX = Math.Ceiling(currentMousePoint.X - MouseDownPoint.X);
            double moveY = Math.Ceiling(currentMousePoint.Y - MouseDownPoint.Y);

            // X is capped at ColumnCount and floored at minus the element width, so the element
            // may sit fully off either edge but no further; with ColumnCount 16 and StartX 14, a
            // move of 5 gives 19, capped to 16; with width 8, StartX -5 and a move of -4 the right
            // edge -1 is below 0, so StartX becomes -8.
            int totalX = (stepModel.StartX + (int)moveX) > ColumnCount ? ColumnCount :
                                              (stepModel.StartX + (int)moveX + stepModel.Element.Width) < 0 ? -stepModel.Element.Width :
                                              stepModel.StartX + (int)moveX;
            // Same clamping for Y, using RowCount and the element height.
            int totalY = (stepModel.StartY + (int)moveY) > RowCount ? RowCount :
                                              (stepModel.StartY + (int)moveY + stepModel.Element.Height) < 0 ? -stepModel.Element.Height :
                                              (stepModel.StartY + (int)moveY);

            stepModel.StartX = totalX;
            stepModel.StartY = totalY;
        }
        public ICommand MouseUpCommand
        {
            get { return _mouseUpCommand ?? (_mouseUpCommand = new RelayCommand<MouseEventArgs>(MouseUpEvent)); }
        }
        /// <summary>
        /// The press point is reset for any mouse-up, before the source check, so a later move
        /// cannot reuse a stale press.
        /// </summary>
        private void MouseUpEvent(MouseEventArgs e)
        {
            MouseDownPoint = new Point(double.NaN, double.NaN);
            Image image = (e.Source as Image);
            if (image == null || image.Name != "SelectStepImage")
                return;

            image.ReleaseMouseCapture();
        }
        #endregion
        #region Play/Stop Command
        public ICommand Play
        {
            get
            {
                return _play ?? (_play = new RelayCommand(OnPlayClick, CanPlay));
            }
        }

        /// <summary>
        /// Play needs at least one sentence in the list and no playback already running.
        /// </summary>
        private bool CanPlay()
        {
            return _sentencePlayData != null && _sentencePlayData.Count > 0 && !IsPlaying;
        }
        private void OnPlayClick()
        {
            // Guards against starting a second worker while one is still busy.
            if (_disPlayBackgroudWorker != null && _disPlayBackgroudWorker.IsBusy)
                return;

            // The selection highlight is hidden during playback; the field keeps the sentence so
            // playback can start there and RunWorkerCompleted can re-select it.
            if (_selectedSentence != null)
                _selectedSentence.IsSelected = false;

            IsPlaying = true;

            // Tells other parts of the program through the data service that playback has started.
            DataService.SendIsPlaying(this, IsPlaying);

            // A fresh bitmap sized to the current counts is created before the worker starts,
            // because every ProgressChanged frame writes into it.
            CreateDefaultWriterBitMap();
            _disPlayBackgroudWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _disPlayBackgroudWorker.WorkerSupportsCancellation = true;
            _disPlayBackgroudWorker.DoWork += _disPlayBackgroudWorker_DoWork;
            _disPlayBackgroudWorker.ProgressChanged += _disPlayBackgroudWorker_ProgressChanged;
            _disPlayBackgroudWorker.RunWorkerCompleted += _disPlayBackgroudWorker_RunWorkerCompleted;

            // DoWork runs on a pool thread; ProgressChanged and RunWorkerCompleted are raised
            // through the synchronization context of the starting thread, here the UI thread.
            _disPlayBackgroudWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs after DoWork ends, whether by cancellation or by finishing: blanks the display,
        /// unflags the playing sentence, restores the selection and reports playback stopped.
        /// </summary>
        private void _disPlayBackgroudWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ClearAllPixel(WriterBitmap);
            _disPlayBackgroudWorker.Dispose();

            if (_playingSentence != null)
            {
                _playingSentence.IsPlaying = false;
                _playingSentence = null;
            }

            if (_selectedSentence != null)
                _selectedSentence.IsSelected = true;

            IsPlaying = false;
            _previousStep = null;
            DataService.SendIsPlaying(this, IsPlaying);
        }

        /// <summary>
        /// Draws one frame on the UI thread; a null UserState is a blank frame sent by Delay steps
        /// and the off phase of Twinkle.
        /// </summary>
        private void _disPlayBackgroudWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            DisplayMartixData displayData = e.UserState as DisplayMartixData;

            if (displayData == null)
            {
                _previousStep = null;
                ClearAllPixel(WriterBitmap);
                return;
            }

            // The bitmap is cleared only when there is no previous frame or the previous frame
            // asked for it; otherwise the new pixels land on top of the old ones, so a Static step
            // with zero duration stays visible under the next step.
            if (_previousStep == null || _previousStep.IsClearAllPixels)
            {
                ClearAllPixel(WriterBitmap);
            }
            _previousStep = displayData;

            // A frame that arrives after Stop still updates _previousStep but draws nothing.
            if (worker != null && worker.CancellationPending)
                return;

            // Static and Twinkle frames draw the same way; Delay draws nothing; All0 and All1
            // frames carry no image and fill the whole bitmap.
            switch (displayData.EffectType)
            {
                case EffectType.Static:
                case EffectType.Twinkle:
                    StaticDisplay(displayData, displayData.ImageData.Source);
                    break;
                case EffectType.Flowing:
                    FlowingDisplay(displayData, displayData.ImageData.Source);
                    break;
                case EffectType.Marquee:
                    MarqueeDisplay(displayData, displayData.ImageData.Source);
                    break;
                case EffectType.All0:
                    All0Display();
                    break;
                case EffectType.All1:
                    All1Display();
                    break;
                case EffectType.Delay:
                    break;
            }
        }
        private void All0Display()
        {
            ClearAllPixel(WriterBitmap);
        }
        /// <summary>
        /// Fills every pixel with opaque black (Bgra32 byte order B, G, R, A), one WritePixels call
        /// per pixel.
        /// </summary>
        private void All1Display()
        {
            WriteableBitmap writableBitmap = WriterBitmap;
            byte[] pixles = new byte[] { 0, 0, 0, 255 };
            for (int x = 0; x < writableBitmap.PixelWidth; x++)
            {
                for (int y = 0; y < writableBitmap.PixelHeight; y++)
                {
                    writableBitmap.WritePixels(new Int32Rect(x, y, 1, 1), pixles, 4, 0);
                }
            }
        }
        /// <summary>
        /// Copies the visible part of the element image to its position on the matrix; parts
        /// outside the bitmap are cut off.
        /// </summary>
        private void StaticDisplay(DisplayMartixData displayData, BitmapSource source)
        {
            // Nothing is drawn when the element starts at or past the right edge, or lies wholly
            // left of column 0; the same holds vertically below.
            if (displayData.X >= ColumnCount || displayData.X < 0 && Math.Abs(displayData.X) >= source.Width)
                return;
            if (displayData.Y >= RowCount || displayData.Y < 0 && Math.Abs(displayData.Y) >= source.Height)
                return;

            // Mirroring is applied before inversion, to a new bitmap each frame; the element's own
            // source is not changed.
            if (displayData.Mirror)
            {
                source = MirrorBitmap(source);
            }
            if (displayData.Invert)
            {
                source = InvertBitmap(source);
            }

            // When the element starts left of or above the matrix, the source copy skips the
            // hidden columns or rows.
            int x = displayData.X < 0 ? Math.Abs(displayData.X) : 0;
            int y = displayData.Y < 0 ? Math.Abs(displayData.Y) : 0;
            // Visible width: for X >= 0 the smaller of ColumnCount - X and the image width, for X
            // < 0 the smaller of image width + X and ColumnCount; with ColumnCount 16 and a
            // 10-pixel image, X = 12 gives 4 columns and X = -3 gives 7 columns taken from source
            // column 3.
            int width = displayData.X >= 0 ? ColumnCount - displayData.X > source.PixelWidth ?
                        source.PixelWidth :
                        ColumnCount - displayData.X :
                        source.PixelWidth + displayData.X > ColumnCount ? ColumnCount : source.PixelWidth + displayData.X;
            int height = displayData.Y >= 0 ? RowCount - displayData.Y > source.PixelHeight ?
                         source.PixelHeight :
                         RowCount - displayData.Y :
                         source.PixelHeight + displayData.Y > RowCount ? RowCount : source.PixelHeight + displayData.Y;
            byte[] buffer = GetImageArray(source, x, y, width, height);
            int newX = displayData.X < 0 ? 0 : (int)displayData.X;
            int newY = displayData.Y < 0 ? 0 : (int)displayData.Y;
            // Writes the buffer at the clipped destination, never left of column 0 or above row 0;
            // stride 4 * width expects 32 bits per source pixel, like the Bgra32 target.
            WriterBitmap.WritePixels(new Int32Rect(0, 0, width, height), buffer, 4 * width, newX, newY);
        }
        /// <summary>
        /// Applies the same off-matrix checks and transforms as StaticDisplay, then reveals part of
        /// the image according to the flow direction in StartPoint.
        /// </summary>
        private void FlowingDisplay(DisplayMartixData displayData, BitmapSource source)
        {
            if (displayData.X >= ColumnCount || displayData.X < 0 && Math.Abs(displayData.X) >= source.Width)
                return;
            if (displayData.Y >= RowCount || displayData.Y < 0 && Math.Abs(displayData.Y) >= source.Height)
                return;

            if (displayData.Mirror)
            {
                source = MirrorBitmap(source);
            }
            if (displayData.Invert)
            {
                source = InvertBitmap(source);
            }
            switch (displayData.EffectDirectionType)
            {
                case EffectDirectionType.LeftToRight:
                    FlowingLeftToRight(displayData, source);
                    break;
                case EffectDirectionType.RightToLeft:
                    FlowingRightToLeft(displayData, source);
                    break;
                case EffectDirectionType.UpToDown:
                    FlowingUpToDown(displayData, source);
                    break;
                case EffectDirectionType.DownToUp:
                    FlowingDownToUp(displayData, source);
                    break;
            }
        }
        /// <summary>
        /// Reveals the visible part of the image from its left side; frame i shows at most i + 1
        /// columns, so a 10-column image is fully shown at i = 9.
        /// </summary>
        private void FlowingLeftToRight(DisplayMartixData displayData, BitmapSource source)
            {
            int x = displayData.X < 0 ? Math.Abs(displayData.X) : 0;
            int y = displayData.Y < 0 ? Math.Abs(displayData.Y) : 0;
            int width = displayData.X >= 0 ? ColumnCount - displayData.X > source.PixelWidth ?
                        source.PixelWidth :
                        ColumnCount - displayData.X :
                        source.PixelWidth + displayData.X > ColumnCount ? ColumnCount : source.PixelWidth + displayData.X;
            int height = displayData.Y >= 0 ? RowCount - displayData.Y > source.PixelHeight ?
                         source.PixelHeight :
                         RowCount - displayData.Y :
                         source.PixelHeight + displayData.Y > RowCount ? RowCount : source.PixelHeight + displayData.Y;
                int newX = displayData.X < 0 ? 0 : displayData.X;
                int newY = displayData.Y < 0 ? 0 : displayData.Y;

                width = Math.Min(width, displayData.StartPoint.Value.X + 1);

                byte[] buffer = GetImageArray(source, x, y, width, height);
                WriterBitmap.WritePixels(new Int32Rect(0, 0, width, height), buffer, 4 * width, newX, newY);
        }
        /// <summary>
        /// Reveals the image from its right side: startPoint is the first revealed source column,
        /// |PixelWidth - (i + 1)|, so with a 10-column image frame 0 shows column 9 only and frame
        /// 9 shows all.
        /// </summary>
        private void FlowingRightToLeft(DisplayMartixData displayData, BitmapSource source)
        {
            int x = ColumnCount;
            int y = RowCount;
            int startPoint = Math.Abs(source.PixelWidth - (displayData.StartPoint.Value.X + 1));

            // Nothing is drawn while the revealed strip still starts at or past the right edge of
            // the matrix.
            if ((displayData.X + startPoint) >= x) return;
            // If the strip begins left of column 0, the copy starts at the first visible source
            // column instead of startPoint.
            int iSrcX = displayData.X + startPoint < 0 ? Math.Abs(displayData.X) : startPoint;
            int iSrcY = displayData.Y < 0 ? Math.Abs(displayData.Y) : 0;

            int width = displayData.X >= 0 ? x - displayData.X > source.PixelWidth ?
                        source.PixelWidth :
                        x - displayData.X :
                        source.PixelWidth + displayData.X > x ? x : source.PixelWidth + displayData.X;
            int height = displayData.Y >= 0 ? y - displayData.Y > source.PixelHeight ?
                         source.PixelHeight :
                         y - displayData.Y :
                         source.PixelHeight + displayData.Y > y ? y : source.PixelHeight + displayData.Y;

            // diff is minus the number of image columns past the right edge; with ColumnCount 16,
            // X 10 and width 10 it is -4, so frame 5 (startPoint 4) copies width min(6, 6 - 4) = 2
            // columns, 4 and 5, to columns 14 and 15.
            int diff = x - (source.PixelWidth + displayData.X) < 0 ? x - (source.PixelWidth + displayData.X) : 0;
            width = Math.Min(width, displayData.StartPoint.Value.X + 1 + diff);

            int iDestX = displayData.X + startPoint < 0 ? 0 : displayData.X + startPoint;
            int iDestY = displayData.Y < 0 ? 0 : displayData.Y;

            byte[] buffer = GetImageArray(source, iSrcX, iSrcY, width, height);
                WriterBitmap.WritePixels(new Int32Rect(0, 0, width, height), buffer, 4 * width, iDestX, iDestY);
        }

        /// <summary>
        /// Vertical form of FlowingLeftToRight: frame i shows at most the top i + 1 visible rows of
        /// the image.
        /// </summary>
        private void FlowingUpToDown(DisplayMartixData displayData, BitmapSource source)
        {
            int iSrcX = displayData.X < 0 ? Math.Abs(displayData.X) : 0;
            int iSrcY = displayData.Y < 0 ? Math.Abs(displayData.Y) : 0;
            int iWidth = displayData.X >= 0 ? ColumnCount - displayData.X > source.PixelWidth ?
                        source.PixelWidth :
                        ColumnCount - displayData.X :
                        source.PixelWidth + displayData.X > ColumnCount ? ColumnCount : source.PixelWidth + displayData.X;
            int iHeigth = displayData.Y >= 0 ? RowCount - displayData.Y > source.PixelHeight ?
                         source.PixelHeight :
                         RowCount - displayData.Y :
                         source.PixelHeight + displayData.Y > RowCount ? RowCount : source.PixelHeight + displayData.Y;
            int iDestX = displayData.X < 0 ? 0 : displayData.X;
            int iDestY = displayData.Y < 0 ? 0 : displayData.Y;

            iHeigth = Math.Min(iHeigth, displayData.StartPoint.Value.Y + 1);

            byte[] buffer = GetImageArray(source, iSrcX, iSrcY, iWidth, iHeigth);
            WriterBitmap.WritePixels(new Int32Rect(0, 0, iWidth, iHeigth), buffer, 4 * iWidth, iDestX, iDestY);
        }
        /// <summary>
        /// Vertical form of FlowingRightToLeft: startPoint is the first revealed source row, so
        /// frame 0 shows the bottom row only and the strip grows upward.
        /// </summary>
        private void FlowingDownToUp(DisplayMartixData displayData, BitmapSource source)
        {
            int x = ColumnCount;
            int y = RowCount;
            int startPoint = Math.Abs(source.PixelHeight - (displayData.StartPoint.Value.Y + 1));
            if ((displayData.Y + startPoint) >= y) return;
            int iSrcX = displayData.X < 0 ? Math.Abs(displayData.X) : 0;
            int iSrcY = (displayData.Y + startPoint) < 0 ? Math.Abs(displayData.Y) : startPoint;
            int width = displayData.X >= 0 ? x - displayData.X > source.PixelWidth ?
                                source.PixelWidth :
                                x - displayData.X :
                                source.PixelWidth + displayData.X > x ? x : source.PixelWidth + displayData.X;
            int height = displayData.Y >= 0 ? y - displayData.Y > source.PixelHeight ?
                         source.PixelHeight :
                         y - displayData.Y :
                            source.PixelHeight + displayData.Y > y ? y : source.PixelHeight + displayData.Y;

            // diff is minus the number of image rows below the bottom edge, shortening the strip
            // so it never runs past the last row.
            int diff = y - (source.PixelHeight + displayData.Y) < 0 ? y - (source.PixelHeight + displayData.Y) : 0;
            height = Math.Min(height, displayData.StartPoint.Value.Y + 1 + diff);

            int iDestX = displayData.X < 0 ? 0 : displayData.X;
            int iDestY = (displayData.Y + startPoint) < 0 ? 0 : (displayData.Y + startPoint);

            byte[] buffer = GetImageArray(source, iSrcX, iSrcY, width, height);
            WriterBitmap.WritePixels(new Int32Rect(0, 0, width, height), buffer, 4 * width, iDestX, iDestY);
        }

        /// <summary>
        /// Draws one position of a marquee, where StartPoint carries the scroll position and the
        /// image moves across the matrix and beyond it.
        /// </summary>
        private void MarqueeDisplay(DisplayMartixData displayData, BitmapSource source)
        {
            // Only the axis across the motion is bounds-checked here; along the motion the
            // position comes from StartPoint and may lie off the matrix.
            if (displayData.EffectDirectionType == EffectDirectionType.LeftToRight ||
                displayData.EffectDirectionType == EffectDirectionType.RightToLeft)
            {
                if (displayData.Y >= RowCount || displayData.Y < 0 && Math.Abs(displayData.Y) >= source.Height)
                    return;
            }
            else
            {
                if (displayData.X >= ColumnCount || displayData.X < 0 && Math.Abs(displayData.X) >= source.Width)
                    return;
            }
            if (displayData.Mirror)
            {
                source = MirrorBitmap(source);
            }
            if (displayData.Invert)
            {
                source = InvertBitmap(source);
            }
            switch (displayData.EffectDirectionType)
            {
                case EffectDirectionType.LeftToRight:
                    MarqueeLeftToRight(displayData, source);
                    break;
                case EffectDirectionType.RightToLeft:
                    MarqueeRightToLeft(displayData, source);
                    break;
                case EffectDirectionType.DownToUp:
                    MarqueeDownToUp(displayData, source);
                    break;
                case EffectDirectionType.UpToDown:
                    MarqueeUpToDown(displayData, source);
                    break;
            }
        }
        /// <summary>
        /// Moves the image leftward: x is the source row offset and y the destination row, both
        /// from the Y clipping; the image's left edge lands at bitmap width - StartPoint.X.
        /// </summary>
        private void MarqueeRightToLeft(DisplayMartixData displayData, BitmapSource source)
        {
            int x = displayData.Y < 0 ? Math.Abs(displayData.Y) : 0;
            int y = displayData.Y < 0 ? 0 : displayData.Y;
            int height = displayData.Y >= 0 ? RowCount - displayData.Y > source.PixelHeight ?
                         source.PixelHeight :
                         RowCount - displayData.Y :
                         source.PixelHeight + displayData.Y > RowCount ? RowCount : source.PixelHeight + displayData.Y;
            int width = displayData.StartPoint.Value.X > displayData.ImageData.Source.PixelWidth ? displayData.ImageData.Source.PixelWidth : displayData.StartPoint.Value.X;
            int xStart = WriterBitmap.PixelWidth - displayData.StartPoint.Value.X;

            int x2 = 0;
            // When the left edge is past column 0, the leading source columns already scrolled off
            // are skipped; with a 16-column bitmap and a 10-column image, StartPoint.X 20 gives
            // xStart -4, so source columns 4 to 9 go to columns 0 to 5, and at 26 the width
            // reaches 0 and nothing is drawn.
            if (xStart < 0)
            {
                x2 = Math.Abs(xStart);
                width -= x2;
                xStart = 0;
            }
            if (width <= 0)
                return;

            int newHeight = Math.Min(RowCount, height);

            byte[] buffer = GetImageArray(source, x2, x, width, newHeight);
            WriterBitmap.WritePixels(new Int32Rect(0, 0, width, newHeight), buffer, 4 * width, xStart, y);
        }
        /// <summary>
        /// Moves the image rightward: Marquee_DoWork passes StartPoint.X = image width + StartX +
        /// i, so imageXLeft is -(StartX + i) and the image's left edge lands at StartX + i.
        /// </summary>
        private void MarqueeLeftToRight(DisplayMartixData displayData, BitmapSource source)
        {
            int x = displayData.Y < 0 ? Math.Abs(displayData.Y) : 0;
            int y = displayData.Y < 0 ? 0 : displayData.Y;
            int height = displayData.Y >= 0 ? RowCount - displayData.Y > source.PixelHeight ?
                         source.PixelHeight :
                         RowCount - displayData.Y :
                         source.PixelHeight + displayData.Y > RowCount ? RowCount : source.PixelHeight + displayData.Y;
            int width = displayData.StartPoint.Value.X > WriterBitmap.PixelWidth ?
                        (displayData.ImageData.Source.PixelWidth > WriterBitmap.PixelWidth ? WriterBitmap.PixelWidth : displayData.ImageData.Source.PixelWidth) :
                        displayData.StartPoint.Value.X;
            int xStart = 0;
            int imageXLeft = displayData.ImageData.Source.PixelWidth - displayData.StartPoint.Value.X;
            int writeBitmapXLeft = WriterBitmap.PixelWidth - displayData.StartPoint.Value.X;
            // Once the left edge is right of column 0, width is trimmed by the columns past the
            // right edge; with a 16-column bitmap, a 10-column image and StartPoint.X 18, the left
            // edge is at 8 and width becomes 10 - 2 = 8.
            if (imageXLeft < 0)
            {
                //set x position
                if (writeBitmapXLeft < 0)
                {
                    int startXSet = Math.Abs(Math.Max(imageXLeft, writeBitmapXLeft));
                    width -= startXSet;
                }
                else
                {
                    width = displayData.ImageData.Source.PixelWidth;
                }
                xStart = Math.Abs(imageXLeft);
                imageXLeft = 0;
            }
            if (width <= 0)
                return;

            int newHeight = Math.Min(RowCount, height);
            byte[] buffer = GetImageArray(source, imageXLeft, x, width, newHeight);

            WriterBitmap.Lock();
            WriterBitmap.WritePixels(new Int32Rect(0, 0, width, newHeight), buffer, 4 * width, xStart, y);
            WriterBitmap.Unlock();
        }

        /// <summary>
        /// Vertical form of MarqueeRightToLeft: x is the source column offset and y the destination
        /// column, both from the X clipping; the top edge lands at bitmap height - StartPoint.Y.
        /// </summary>
        private void MarqueeDownToUp(DisplayMartixData displayData, BitmapSource source)
        {
            int x = displayData.X < 0 ? Math.Abs(displayData.X) : 0;
            int y = displayData.X < 0 ? 0 : displayData.X;
            int width = displayData.X >= 0 ? ColumnCount - displayData.X > source.PixelWidth ?
                        source.PixelWidth :
                        ColumnCount - displayData.X :
                        source.PixelWidth + displayData.X > ColumnCount ? ColumnCount : source.PixelWidth + displayData.X;
            int height = displayData.StartPoint.Value.Y > displayData.ImageData.Source.PixelHeight ? displayData.ImageData.Source.PixelHeight : displayData.StartPoint.Value.Y;
            int yStart = WriterBitmap.PixelHeight - displayData.StartPoint.Value.Y;

            int y2 = 0;
            if (yStart < 0)
            {
                y2 = Math.Abs(yStart);
                height -= y2;
                yStart = 0;
            }
            if (height <= 0)
                return;

            int newWidth = Math.Min(ColumnCount, width);

            byte[] buffer = GetImageArray(source, x, y2, newWidth, height);
            WriterBitmap.WritePixels(new Int32Rect(0, 0, newWidth, height), buffer, 4 * newWidth, y, yStart);
        }

        /// <summary>
        /// Vertical form of MarqueeLeftToRight: the image's top edge lands at StartY + frame
        /// number, and height is trimmed by the rows past the bottom edge.
        /// </summary>
        private void MarqueeUpToDown(DisplayMartixData displayData, BitmapSource source)
        {
            int x = displayData.X < 0 ? Math.Abs(displayData.X) : 0;
            int y = displayData.X < 0 ? 0 : displayData.X;
            int width = displayData.X >= 0 ? ColumnCount - displayData.X > source.PixelWidth ?
                        source.PixelWidth :
                        ColumnCount - displayData.X :
                        source.PixelWidth + displayData.X > ColumnCount ? ColumnCount : source.PixelWidth + displayData.X;
            int height = displayData.StartPoint.Value.Y > WriterBitmap.PixelHeight ? (displayData.ImageData.Source.PixelHeight > WriterBitmap.PixelHeight ? WriterBitmap.PixelHeight : displayData.ImageData.Source.PixelHeight) : displayData.StartPoint.Value.Y;
            int yStart = 0;
            int imageYLeft = displayData.ImageData.Source.PixelHeight - displayData.StartPoint.Value.Y;
            int writeBitmapYLeft = WriterBitmap.PixelHeight - displayData.StartPoint.Value.Y;

            if (imageYLeft < 0)
            {
                //set y position
                if (writeBitmapYLeft < 0)
                {
                    int startYSet = Math.Abs(Math.Max(imageYLeft, writeBitmapYLeft));
                    height -= startYSet;
                }
                else
                {
                    height = displayData.ImageData.Source.PixelHeight;
                }
                yStart = Math.Abs(imageYLeft);
                imageYLeft = 0;
            }
            if (height <= 0)
                return;

            var newWidth = Math.Min(ColumnCount, width);
            byte[] buffer = GetImageArray(source, x, imageYLeft, newWidth, height);
            WriterBitmap.WritePixels(new Int32Rect(0, 0, newWidth, height), buffer, 4 * newWidth, y, yStart);
        }

        /// <summary>
        /// Runs on the worker thread; One and RepeatOne play a single sentence, every other mode
        /// plays through the list.
        /// </summary>
        private void _disPlayBackgroudWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (PlayMode == MatrixPlayType.One || PlayMode == MatrixPlayType.RepeatOne)
            {
                SingleListPlay();
                return;
            }

            AllPlayListPlay();
        }

        /// <summary>
        /// Plays the selected sentence, or the first in the list when none is selected, once in One
        /// mode and until Stop in RepeatOne mode.
        /// </summary>
        private void SingleListPlay()
        {
            try
            {
                var selectedSentence = _selectedSentence ?? _sentencePlayData.First();
                if (selectedSentence == null)
                    return;

                var useSentenceModels = GetUseSentenceModel();

                if (_playingSentence != null)
                    _playingSentence.IsPlaying = false;

                selectedSentence.IsPlaying = true;
                _playingSentence = selectedSentence;

                // The step lists are a snapshot taken when playback starts, so later changes to
                // which steps belong to a sentence do not change this run.
                var stepModels = useSentenceModels[selectedSentence.Index];

                if (_disPlayBackgroudWorker != null && _disPlayBackgroudWorker.CancellationPending)
                    return;

                var isContinued = true;
                var project = DataService.GetProject();
                var com = project.ComCount;
                var seg = project.SegCount;
                // StepsPlay sets isContinued to false when cancellation is seen; One mode also
                // ends after the first pass.
                while (isContinued)
                {
                    StepsPlay(stepModels, com, seg, ref isContinued);
                    if (PlayMode == MatrixPlayType.One && isContinued)
                        isContinued = false;
                }
            }
            catch (Exception e)
            {
                // Any exception ends single playback without a report; the worker then completes
                // and RunWorkerCompleted resets the display.
                var message = (e).Message;
            }
        }

        /// <summary>
        /// Plays sentences in list order, starting at the selected sentence on the first pass; All
        /// ends after one pass, RepeatAll repeats until Stop.
        /// </summary>
        private void AllPlayListPlay()
        {
            var isContinued = true;
            var useSentenceModels = GetUseSentenceModel();

            var selectedSentence = _selectedSentence;
            while (isContinued)
            {
                // Counts are read again on every pass, so Marquee timing follows the current
                // project size.
                var project = DataService.GetProject();
                var com = project.ComCount;
                var seg = project.SegCount;

                foreach (var sentence in _sentencePlayData)
                {
                    if (_playingSentence != null)
                        _playingSentence.IsPlaying = false;

                    if (_disPlayBackgroudWorker != null && _disPlayBackgroudWorker.CancellationPending)
                    {
                        isContinued = false;
                        break;
                    }

                    // Sentences before the selected one are skipped on the first pass; clearing
                    // the marker lets every later sentence, and every later pass, play from the
                    // start of the list.
                    if (selectedSentence != null && selectedSentence != sentence)
                        continue;

                    selectedSentence = null;
                    sentence.IsPlaying = true;
                    _playingSentence = sentence;

                    var stepModels = useSentenceModels[sentence.Index];

                    if (_disPlayBackgroudWorker != null && _disPlayBackgroudWorker.CancellationPending)
                    {
                        isContinued = false;
                        break;
                    }

                    StepsPlay(stepModels, com, seg, ref isContinued);
                }

                if (PlayMode == MatrixPlayType.All && isContinued)
                    isContinued = false;
            }
        }

        /// <summary>
        /// Plays the steps of one sentence in order, each step blocking the worker for its own
        /// duration; display is set to false once cancellation is seen.
        /// </summary>
        private void StepsPlay(List<MartixStepModel> allStep, int com, int seg, ref bool display)
        {
            foreach (var step in allStep)
            {
                if (_disPlayBackgroudWorker.CancellationPending)
                {
                    display = false;
                    return;
                }
                // Steps without an element are skipped unless they are Delay, All0 or All1, the
                // same filter UpdateSentenceIndex and GetUseSentenceTotalTime use, so the timeline
                // matches what is played.
                if (step.Element == null && step.Effect != EffectType.Delay && step.Effect != EffectType.All0 && step.Effect != EffectType.All1)
                    continue;
                switch (step.Effect)
                {
                    case EffectType.Delay:
                        Delay_Dowork(step);
                        break;
                    case EffectType.Static:
                        Static_DoWork(step);
                        break;
                    case EffectType.Flowing:
                        Flowing_DoWork(step, ref display);
                        break;
                    case EffectType.Twinkle:
                        Twinkle_DoWork(step, ref display);
                        break;
                    case EffectType.Marquee:
                        Marquee_DoWork(step, com, seg, ref display);
                        break;
                    case EffectType.All0:
                        All0_DoWork(step);
                        break;
                    case EffectType.All1:
                        All1_DoWork(step);
                        break;
                }
            }
        }

        /// <summary>
        /// Blanks the matrix, then blocks for Duration seconds (1.5 gives 1500 ms); the sleep does
        /// not check cancellation, so Stop takes effect after it.
        /// </summary>
        private void Delay_Dowork(MartixStepModel step)
        {
            _disPlayBackgroudWorker.ReportProgress(0, null);
            Thread.Sleep(Convert.ToInt32(step.EffectSetting.Duration * 1000));
        }
        /// <summary>
        /// Shows the element once and holds it for Duration seconds.
        /// </summary>
        private void Static_DoWork(MartixStepModel step)
        {
            var data = step.Element;
            if (data == null)
                return;

            var displayData = new DisplayMartixData()
            {
                ImageData = data,
                EffectType = step.Effect,
                Mirror = step.Mirror,
                Invert = step.Invert,
                X = step.StartX,
                Y = step.StartY,
                IsClearAllPixels = !(step.EffectSetting.Duration == 0)
            };
            var delay = step.EffectSetting.Duration == 0 ? 0.001 : step.EffectSetting.Duration;
            _disPlayBackgroudWorker.ReportProgress(0, displayData);
            Thread.Sleep(Convert.ToInt32(delay * 1000));
        }

        /// <summary>
        /// Sends an All0 frame and holds it for Duration seconds; a zero duration does not wait.
        /// </summary>
        private void All0_DoWork(MartixStepModel step)
        {
            var data = step.Element;

            var displayData = new DisplayMartixData()
            {
                EffectType = step.Effect,
                Mirror = step.Mirror,
                Invert = step.Invert,
                X = step.StartX,
                Y = step.StartY
            };
            var delay = step.EffectSetting.Duration;
            _disPlayBackgroudWorker.ReportProgress(0, displayData);
            Thread.Sleep(Convert.ToInt32(delay * 1000));
        }
        /// <summary>
        /// Same as All0_DoWork but the frame fills the matrix with black.
        /// </summary>
        private void All1_DoWork(MartixStepModel step)
        {
            var data = step.Element;

            var displayData = new DisplayMartixData()
            {
                EffectType = step.Effect,
                Mirror = step.Mirror,
                Invert = step.Invert,
                X = step.StartX,
                Y = step.StartY
            };
            var delay = step.EffectSetting.Duration;
            _disPlayBackgroudWorker.ReportProgress(0, displayData);
            Thread.Sleep(Convert.ToInt32(delay * 1000));
        }

        /// <summary>
        /// Sends one frame per image column (horizontal modes) or row (vertical modes), each
        /// revealing one more line, spread evenly over Duration.
        /// </summary>
        private void Flowing_DoWork(MartixStepModel step, ref bool display)
        {
            var data = step.Element;
            if (data == null)
                return;

            var effectSetting = step.EffectSetting as FlowingEffectSetting;
            // The pixel size is read on the dispatcher that owns the source, with Invoke blocking
            // until it is done; the result returns through StepSourceWidth and StepSourceHeight.
            data.Source.Dispatcher?.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                StepSourceWidth = data.Source.PixelWidth;
                StepSourceHeight = data.Source.PixelHeight;
            }));

            var sourceWidth = StepSourceWidth;
            var sourceHeight = StepSourceHeight;
            var delay = 0;
            var maxLength = 0;
            switch (effectSetting.FlowingMode)
            {
                case FlowingType.LeftToRight:
                case FlowingType.RightToLeft:
                    {
                        // Per-frame delay in whole milliseconds by integer division: Duration 2 s
                        // on an 8-column image gives 2000 / 8 = 250 ms, 8 frames.
                        delay = Convert.ToInt32(effectSetting.Duration * 1000) / sourceWidth;
                        maxLength = sourceWidth;
                        break;
                    }
                case FlowingType.UpToDown:
                case FlowingType.DownToUp:
                    {
                        delay = Convert.ToInt32(effectSetting.Duration * 1000) / sourceHeight;
                        maxLength = sourceHeight;
                        break;
                    }
            }


            // A flowing mode outside the four cases leaves maxLength 0, so no frame is sent.
            for (var i = 0; i < maxLength; i++)
            {
                if (_disPlayBackgroudWorker.CancellationPending)
                {
                    display = false;
                    return;
                }

                var point = effectSetting.FlowingMode == FlowingType.LeftToRight ||
                            effectSetting.FlowingMode == FlowingType.RightToLeft
                    ? new System.Drawing.Point(i, 0)
                    : new System.Drawing.Point(0, i);

                var displayData = new DisplayMartixData()
                {
                    EffectType = step.Effect,
                    ImageData = data,
                    EffectDirectionType = FlowingToEffectDirection(effectSetting.FlowingMode),
                    Invert = step.Invert,
                    Mirror = step.Mirror,
                    X = step.StartX,
                    Y = step.StartY,
                    StartPoint = point
                };

                _disPlayBackgroudWorker.ReportProgress(0, displayData);
                Thread.Sleep(delay);
            }
        }
        /// <summary>
        /// Blinks the element Frequency times within Duration: each blink shows the element for
        /// half a period, then sends a blank frame for the other half.
        /// </summary>
        private void Twinkle_DoWork(MartixStepModel step, ref bool display)
        {
            var data = step.Element;
            if (data == null)
                return;

            var effectSetting = step.EffectSetting as TwinkleEffectSetting;
            // Duration 2 s and Frequency 4 give a 500 ms period, so 250 ms on and 250 ms off;
            // Convert.ToInt32 rounds a fractional frequency to the nearest whole number, halves
            // going to even.
            var delay = Convert.ToInt32((effectSetting.Duration * 1000) / effectSetting.Frequency);
            var total = Convert.ToInt32(effectSetting.Frequency);
            for (var i = 0; i < total; i++)
            {
                if (_disPlayBackgroudWorker.CancellationPending)
                {
                    display = false;
                    return;
                }

                for (var j = 0; j < 2; j++)
                {
                    if (j == 0)
                    {
                        var displayData = new DisplayMartixData()
                        {
                            ImageData = data,
                            EffectType = step.Effect,
                            Invert = step.Invert,
                            Mirror = step.Mirror,
                            X = step.StartX,
                            Y = step.StartY
                        };
                        _disPlayBackgroudWorker.ReportProgress(0, displayData);
                        Thread.Sleep(delay / 2);
                    }
                    else
                    {
                        _disPlayBackgroudWorker.ReportProgress(0, null);
                        Thread.Sleep(delay / 2);
                    }
                }
            }
        }
        /// <summary>
        /// Scrolls the element from its start position until it has left the matrix, one column or
        /// row per frame, spread evenly over Duration.
        /// </summary>
        private void Marquee_DoWork(MartixStepModel step, int com, int seg, ref bool display)
        {
            var data = step.Element;
            if (data == null)
                return;

            var effectSetting = step.EffectSetting as MarqueeEffectSetting;
            data.Source.Dispatcher?.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                StepSourceWidth = data.Source.PixelWidth;
                StepSourceHeight = data.Source.PixelHeight;
            }));

            var sourceWidth = StepSourceWidth;
            var sourceHeight = StepSourceHeight;

            // Horizontal modes set only loopBodyMax and vertical modes only loopSubBodyMax; the
            // other count stays 1 and its delay goes unused.
            var loopBodyMax = 1;
            var loopSubBodyMax = 1;
            var totalSeekPoint = 0;
            var effectSettingLoopMode = effectSetting.MarqueeMode;
            switch (effectSettingLoopMode)
            {
                case MarqueeType.LeftToRight:
                    // Left to right: seg - StartX + 1 frames, with a seek so the drawn left edge
                    // is StartX + i; seg 16 and StartX 0 give 17 frames, and Duration 1.7 s gives
                    // 100 ms each.
                    loopBodyMax = seg - step.StartX + 1;
                    totalSeekPoint = sourceWidth + step.StartX;
                    break;
                case MarqueeType.RightToLeft:
                    // Right to left: StartX + width + 1 frames, with seek seg - StartX so the
                    // drawn left edge is StartX - i, ending with the image just past column 0.
                    loopBodyMax = step.StartX + sourceWidth + 1;
                    totalSeekPoint = seg - step.StartX;
                    break;
                case MarqueeType.UpToDown:
                    // Vertical modes repeat the horizontal rules with com, StartY and the image
                    // height.
                    loopSubBodyMax = com - step.StartY + 1;
                    totalSeekPoint = sourceHeight + step.StartY;
                    break;
                case MarqueeType.DownToUp:
                    loopSubBodyMax = step.StartY + sourceHeight + 1;
                    totalSeekPoint = com - step.StartY;
                    break;
            }
            var bodyDelay = Convert.ToInt32((effectSetting.Duration * 1000) / loopBodyMax);
            var subBodyDelay = Convert.ToInt32((effectSetting.Duration * 1000) / loopSubBodyMax);

            switch (effectSettingLoopMode)
            {
                case MarqueeType.RightToLeft:
                case MarqueeType.LeftToRight:
                    {
                        for (var i = 0; i < loopBodyMax; i++)
                        {
                            if (_disPlayBackgroudWorker.CancellationPending)
                            {
                                display = false;
                                return;
                            }

                            var displayData = new DisplayMartixData()
                            {
                                ImageData = data,
                                EffectType = step.Effect,
                                EffectDirectionType =
                                    MarqueeToEffectDirection(effectSetting.MarqueeMode),
                                Invert = step.Invert,
                                Mirror = step.Mirror,
                                StartPoint = new System.Drawing.Point(i + totalSeekPoint, 0),
                                X = step.StartX,
                                Y = step.StartY
                            };
                            _disPlayBackgroudWorker.ReportProgress(0, displayData);
                            Thread.Sleep(bodyDelay);
                        }
                        break;
                    }
                case MarqueeType.DownToUp:
                case MarqueeType.UpToDown:
                    {
                        for (var j = 0; j < loopSubBodyMax; j++)
                        {
                            if (_disPlayBackgroudWorker.CancellationPending)
                            {
                                display = false;
                                return;
                            }

                            var displayData = new DisplayMartixData()
                            {
                                ImageData = data,
                                EffectType = step.Effect,
                                EffectDirectionType = MarqueeToEffectDirection(effectSetting.MarqueeMode),
                                Invert = step.Invert,
                                Mirror = step.Mirror,
                                StartPoint = new System.Drawing.Point(0, j + totalSeekPoint),
                                X = step.StartX,
                                Y = step.StartY
                            };
                            _disPlayBackgroudWorker.ReportProgress(0, displayData);
                            Thread.Sleep(subBodyDelay);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps marquee modes to draw directions; any other value falls back to LeftToRight.
        /// </summary>
        private EffectDirectionType MarqueeToEffectDirection(MarqueeType type)
        {
            switch (type)
            {
                case MarqueeType.LeftToRight:
                    return EffectDirectionType.LeftToRight;
                case MarqueeType.RightToLeft:
                    return EffectDirectionType.RightToLeft;
                case MarqueeType.UpToDown:
                    return EffectDirectionType.UpToDown;
                case MarqueeType.DownToUp:
                    return EffectDirectionType.DownToUp;
                default:
                    return EffectDirectionType.LeftToRight;
            }
        }

        /// <summary>
        /// Maps flowing modes to draw directions; any other value falls back to LeftToRight.
        /// </summary>
        private EffectDirectionType FlowingToEffectDirection(FlowingType type)
        {
            switch (type)
            {
                case FlowingType.LeftToRight:
                    return EffectDirectionType.LeftToRight;
                case FlowingType.RightToLeft:
                    return EffectDirectionType.RightToLeft;
                case FlowingType.UpToDown:
                    return EffectDirectionType.UpToDown;
                case FlowingType.DownToUp:
                    return EffectDirectionType.DownToUp;
                default:
                    return EffectDirectionType.LeftToRight;
            }
        }

        /// <summary>
        /// Written by the lambda invoked on the image's dispatcher and read by the worker once
        /// Invoke has returned.
        /// </summary>
        private int StepSourceWidth
        {
            get;
            set;
        }
        private int StepSourceHeight
        {
            get;
            set;
        }
        public ICommand Stop
        {
            get { return _stop ?? (_stop = new RelayCommand(OnStopClick, CanStop)); }
        }

        private bool CanStop()
        {
            return IsPlaying;
        }

        /// <summary>
        /// Only requests cancellation; the worker stops at its next check, and RunWorkerCompleted
        /// does the cleanup.
        /// </summary>
        private void OnStopClick()
        {
            if (_disPlayBackgroudWorker == null)
                return;
            _disPlayBackgroudWorker.CancelAsync();
        }

        /// <summary>
        /// One pixel per segment column and common row in Bgra32; the view scales it up by
        /// BitmapScaleSize.
        /// </summary>
        private void CreateDefaultWriterBitMap()
        {
            int width = ColumnCount;
            int height = RowCount;
            WriteableBitmap newWriter = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            WriterBitmap = newWriter;
        }

        /// <summary>
        /// Writes one opaque red pixel (B, G, R, A = 0, 0, 255, 255) at the given matrix cell.
        /// </summary>
        private void WritePixel(int pointX, int pointY)
        {
            WriterBitmap.Lock();
            byte[] pixles = new byte[] { 0, 0, 255, 255 };
            WriterBitmap.WritePixels(new Int32Rect(pointX, pointY, 1, 1), pixles, 4, 0);
            WriterBitmap.Unlock();
        }
        /// <summary>
        /// Copies a rectangle of the source into a new byte array; stride comes from the source's
        /// own bits per pixel.
        /// </summary>
        private byte[] GetImageArray(BitmapSource bitmapSource, int x, int y, int width, int height)
        {
            BitmapSource source = bitmapSource;
            int bytesPerPixel = source.Format.BitsPerPixel;
            int stride = width * bytesPerPixel / 8;
            byte[] pixels = new byte[height * stride];
            try
            {
                source.CopyPixels(new Int32Rect(x, y, width, height), pixels, stride, 0);

                return pixels;
            }
            catch (Exception)
            {
                return pixels;
            }
        }
        /// <summary>
        /// Sets every byte of the bitmap to zero, which in Bgra32 is transparent black; a 16 by 16
        /// bitmap gives 4 bytes per pixel, stride 64 and 1024 bytes.
        /// </summary>
        private void ClearAllPixel(WriteableBitmap writeableBitmap)
        {
            WriteableBitmap writeable = writeableBitmap;
            int bytesPerPixel = writeable.Format.BitsPerPixel / (8);
            int stride = writeable.PixelWidth * (bytesPerPixel);
            byte[] pixels = new byte[writeable.PixelHeight * stride];
            writeable.CopyPixels(pixels, stride, 0);
            Array.Clear(pixels, 0, pixels.Length);
            writeable.WritePixels(new Int32Rect(0, 0, writeable.PixelWidth, writeable.PixelHeight), pixels, stride, 0);
        }
        /// <summary>
        /// Flips the image horizontally with a -1 x scale; the size stays the same.
        /// </summary>
        private BitmapSource MirrorBitmap(BitmapSource source)
        {
            TransformedBitmap flipped = new TransformedBitmap();
            flipped.BeginInit();
            flipped.Source = source;
            ScaleTransform flip = new ScaleTransform() { ScaleX = -1 };
            flipped.Transform = flip;
            flipped.EndInit();
            return flipped;
        }
        /// <summary>
        /// Any pixel that is not exactly opaque black becomes opaque black, and opaque black
        /// becomes transparent, so transparent pixels also turn black; pixels are read as 4-byte B,
        /// G, R, A, one at a time.
        /// </summary>
        private BitmapSource InvertBitmap(BitmapSource source)
        {
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            byte[] colorWhite = new byte[] { 0, 0, 0, 0 };
            byte[] colorBlack = new byte[] { 0, 0, 0, 255 };
            WriteableBitmap newWriter = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    byte[] pixel = new byte[4];
                    source.CopyPixels(new Int32Rect(x, y, 1, 1), pixel, 4, 0);
                    Color color = new Color() { B = pixel[0], G = pixel[1], R = pixel[2], A = pixel[3] };
                    if (color != Colors.Black)
                        newWriter.WritePixels(new Int32Rect(x, y, 1, 1), colorBlack, 4, 0);
                    else
                        newWriter.WritePixels(new Int32Rect(x, y, 1, 1), colorWhite, 4, 0);
                }
            }
            return newWriter;
        }
        #endregion
        #region PlayList

        #region PlayList ruler

        /// <summary>
        /// Set from the ruler panel's SizeChanged; while it is still empty, (0 - 10) / 10 floors to
        /// -1, so UpdateSec adds no ticks.
        /// </summary>
        private Size RulerPanelSize { get; set; }

        public double SecLenght
        {
            get { return _secLenght; }
            set
            {
                _secLenght = value;
                RaisePropertyChanged("SecLenght");
            }
        }

        public double LeftMargin
        {
            get { return _leftMargin; }
            set
            {
                _leftMargin = value;
                RaisePropertyChanged("LeftMargin");
            }
        }

        public ObservableCollection<RulerModel> RulerModels
        {
            get { return _rulerModels; }
            set
            {
                _rulerModels = value;
                RaisePropertyChanged("_rulerModels");
            }
        }

        public ObservableCollection<MatrixPlaySentence> PlaySentenceList
        {
            get { return _playSentenceList; }
            set
            {
                _playSentenceList = value;
                RaisePropertyChanged("PlaySentenceList");
            }
        }

        public ICommand PlayListZoomInCommand
        {
            get { return _playListZoomInCommand ?? (_playListZoomInCommand = new RelayCommand(PlayListZoomInEvent, CanPlayListZoomIn)); }
        }

        /// <summary>
        /// Three play-list zoom levels, 0 to 2; the command's can-execute and the handler both keep
        /// the level in range.
        /// </summary>
        private bool CanPlayListZoomIn()
        {
            return PlayListZoomValue < 2;
        }

        private void PlayListZoomInEvent()
        {
            if (PlayListZoomValue + 1 > 2)
                return;

            PlayListZoomValue += 1;

            PlayListZoom(PlayListZoomValue);
        }

        public ICommand PlayListZoomOutCommand
        {
            get { return _playListZoomOutCommand ?? (_playListZoomOutCommand = new RelayCommand(PlayListZoomOutEvent, CanPlayListZoomOut)); }
        }

        private bool CanPlayListZoomOut()
        {
            return PlayListZoomValue > 0;
        }

        private void PlayListZoomOutEvent()
        {
            if (PlayListZoomValue - 1 < 0)
                return;

            PlayListZoomValue -= 1;

            PlayListZoom(PlayListZoomValue);
        }

        /// <summary>
        /// Sets the pixels per second for the level and jumps back to the start; UpdateRuler runs
        /// before UpdataScroll because the scroll range reads the _endTime the ruler computes.
        /// </summary>
        private void PlayListZoom(double zoomValue)
        {
            if (zoomValue == 0)
                SecLenght = 5;
            else if (zoomValue == 1)
                SecLenght = 10;
            else if (zoomValue == 2)
                SecLenght = 100;
            else
                return;

            _startTime = 0;
            ScrollValue = 0;

            UpdateRuler();
            UpdataScroll();
            UpdatePlayListDisplayItem();
        }

        public ICommand RulerPanelSizeChangedCommand
        {
            get { return _rulerPanelSizeChangedCommand ?? (_rulerPanelSizeChangedCommand = new RelayCommand<SizeChangedEventArgs>(RulerSizeChangedEvent)); }
        }

        /// <summary>
        /// A panel resize changes how many seconds fit, so ruler, scroll range and visible items
        /// are rebuilt in that order.
        /// </summary>
        private void RulerSizeChangedEvent(SizeChangedEventArgs e)
        {
            var rulerPanelSize = e.NewSize;
            RulerPanelSize = rulerPanelSize;
            UpdateRuler();
            UpdataScroll();
            UpdatePlayListDisplayItem();
        }

        private void UpdateRuler()
        {
            UpdateSec();
        }

        /// <summary>
        /// Builds one tick line per second starting at _startTime: (panel width - margin) /
        /// SecLenght, floored, gives the interval count, and ticks run from 0 to that count
        /// inclusive; width 410, margin 10 and 10 px per second give 40 intervals, 41 ticks and
        /// _endTime = start + 40.
        /// </summary>
        private void UpdateSec()
        {
            var duration = SecLenght;
            var leftMargin = LeftMargin;
            var start = _startTime;

            RulerModels.Clear();

            var rulerPanelSize = RulerPanelSize;
            var scaleCount = Math.Floor((rulerPanelSize.Width - leftMargin) / duration);
            for (var i = 0; i <= scaleCount; i++)
            {
                var offset = i * duration + leftMargin;
                var rulerModel = new RulerModel()
                {
                    StartPoint = new Point(offset, 0),
                    EndPoint = new Point(offset, rulerPanelSize.Height)
                };

                var time = i + start;
                // At 100 px per second every tick is labelled; the branches below still grey the
                // lines that are not multiples of 5.
                if (SecLenght > 50)
                {
                    rulerModel.LineBrush = Brushes.Black;
                    rulerModel.Text = $"{time}";
                }
                // At 5 px per second every fifth line is black and only every tenth is labelled;
                // otherwise multiples of 5 are black and labelled and the rest grey.
                if (SecLenght < 8)
                {
                    rulerModel.LineBrush = time % 5 == 0 ? Brushes.Black : Brushes.Gray;

                    if (time % 10 == 0)
                        rulerModel.Text = $"{time}";
                }
                else if (time % 5 == 0)
                {
                    rulerModel.LineBrush = Brushes.Black;
                    rulerModel.Text = $"{time}";
                }
                else
                {
                    rulerModel.LineBrush = Brushes.Gray;
                }

                if (time == 0)
                    rulerModel.Text = $"{time} Sec";

                // Labels are shifted left by 2, 6 or 10 px for one-, two- or three-digit seconds
                // so they sit about centred on the line.
                rulerModel.TextLeft = time < 10
                    ? offset - 2
                    : time < 100 ? offset - 6 : offset - 10;

                RulerModels.Add(rulerModel);
            }

            _endTime = start + scaleCount;
        }
        #endregion

        public ICommand PlayListBorderMouseDownCommand
        {
            get { return _playListBorderMouseDownCommand ?? (_playListBorderMouseDownCommand = new RelayCommand<MouseButtonEventArgs>(PlayListBorderMouseDownEvent)); }
        }

        /// <summary>
        /// Clicking empty play-list space clears the selection, unless playback is running.
        /// </summary>
        private void PlayListBorderMouseDownEvent(MouseButtonEventArgs e)
        {
            if (IsPlaying)
                return;

            if (_selectedSentence == null)
                return;

            _selectedSentence.IsSelected = false;
            _selectedSentence = null;
        }

        public ICommand PlayListScrollCommand
        {
            get { return _playListScrollCommand ?? (_playListScrollCommand = new RelayCommand<ScrollEventArgs>(PlayListScrollEvent)); }
        }

        /// <summary>
        /// The scroll value is floored to whole seconds; the scroll range itself is left unchanged.
        /// </summary>
        private void PlayListScrollEvent(ScrollEventArgs e)
        {
            _startTime = Math.Floor(e.NewValue);
            UpdateRuler();
            UpdatePlayListDisplayItem();
        }

        public IList<int> SentenceIndex
        {
            get { return _sentenceIndex; }
            set
            {
                _sentenceIndex = value;
                RaisePropertyChanged("SentenceIndex");
            }
        }
        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                _selectIndex = value;
                RaisePropertyChanged("SelectIndex");
            }
        }

        public ICommand PlayModeBtnCommand
        {
            get
            {
                return _playModeBtnCommand ??
                       (_playModeBtnCommand = new RelayCommand(PlayModeChange, CanChangePlayMode));
            }
        }

        private bool CanChangePlayMode()
        {
            return !IsPlaying;
        }

        /// <summary>
        /// Cycles All, One, RepeatAll, RepeatOne, back to All.
        /// </summary>
        private void PlayModeChange()
        {
            switch (PlayMode)
            {
                case MatrixPlayType.All:
                    PlayMode = MatrixPlayType.One;
                    break;
                case MatrixPlayType.One:
                    PlayMode = MatrixPlayType.RepeatAll;
                    break;
                case MatrixPlayType.RepeatAll:
                    PlayMode = MatrixPlayType.RepeatOne;
                    break;
                case MatrixPlayType.RepeatOne:
                    PlayMode = MatrixPlayType.All;
                    break;
                default:
                    return;
            }
        }

        public ICommand AddSentenceCommand
        {
            get { return _addSentenceCommand ?? (_addSentenceCommand = new RelayCommand(AddSentenceEvent, CanAddSentence)); }
        }

        private bool CanAddSentence()
        {
            return !IsPlaying;
        }

        /// <summary>
        /// Appends the sentence chosen by SelectIndex to the play list and selects it; 0 means
        /// nothing chosen, and the same sentence may be added more than once.
        /// </summary>
        private void AddSentenceEvent()
        {
            var index = SelectIndex;
            if (index == 0)
                return;

            // The sentence must have at least one step in the table, playable or not.
            var steps = _stepsTable.Where(step => step.SentenceIndex == index).ToList();
            if (steps.Count <= 0)
                return;

            var sentence = new MatrixPlaySentence()
            {
                IsSelected = true,
                Index = index
            };

            if (_selectedSentence != null)
                _selectedSentence.IsSelected = false;

            _selectedSentence = sentence;
            _sentencePlayData.Add(sentence);

            // Durations are refreshed here, and a sentence whose playable steps add up to zero is
            // dropped from the list again at once.
            if (!UpdateSentenceDuration())
                return;

            UpdataScroll();
            // Scrolls to the end of the timeline so the new sentence is in view.
            ScrollValue = ScrollMaxValue <= 0 ? 0 : Math.Floor(ScrollMaxValue);
            _startTime = ScrollMaxValue <= 0 ? 0 : Math.Floor(ScrollMaxValue);
            UpdateRuler();
            UpdatePlayListDisplayItem();
        }
        public ICommand DelSentenceCommand
        {
            get { return _delSentenceCommand ?? (_delSentenceCommand = new RelayCommand(DelSentenceEvent, CanDelSentence)); }
        }

        private bool CanDelSentence()
        {
            return _selectedSentence != null && !IsPlaying;
        }
        /// <summary>
        /// Removes only the selected entry; other entries with the same sentence number stay.
        /// </summary>
        private void DelSentenceEvent()
        {
            _sentencePlayData.Remove(_selectedSentence);
            _selectedSentence = null;

            UpdataScroll();
            UpdateRuler();
            UpdatePlayListDisplayItem();
        }

        public RelayCommand ClearAllSentenceCommand
        {
            get { return _clearAllSentenceCommand ?? (_clearAllSentenceCommand = new RelayCommand(ClearSentenceEvent, CanClearSentence)); }
        }

        private bool CanClearSentence()
        {
            return _sentencePlayData.Count > 0 && !IsPlaying;
        }

        /// <summary>
        /// Empties the play list; UpdataScroll then forces ScrollValue to 0, since the range
        /// maximum is not above 0.
        /// </summary>
        private void ClearSentenceEvent()
        {
            _sentencePlayData.Clear();
            _startTime = 0;
            UpdataScroll();
            UpdateRuler();
            UpdatePlayListDisplayItem();
        }

        public ICommand RecMouseDownCommand
        {
            get { return _recMouseDownCommand ?? (_recMouseDownCommand = new RelayCommand<MouseButtonEventArgs>(RecMouseDownEvent)); }
        }

        /// <summary>
        /// Selects the sentence bound to a clicked rectangle and deselects the previous one;
        /// ignored while playing or when the click is on the selected sentence.
        /// </summary>
        private void RecMouseDownEvent(MouseButtonEventArgs e)
        {
            if (IsPlaying)
                return;

            var rec = e.Source as Rectangle;
            if (rec == null)
                return;

            if (!(rec.DataContext is MatrixPlaySentence sentence))
                return;

            if (sentence == _selectedSentence)
                return;

            sentence.IsSelected = true;
            if (_selectedSentence != null)
                _selectedSentence.IsSelected = false;

             _selectedSentence = sentence;
        }

        /// <summary>
        /// Takes the step table and sentence list from the data service and subscribes to their
        /// changes; only steps added after this point get the per-item handler.
        /// </summary>
        private void InitializePlayList()
        {
            var allStepModels = DataService.GetMartixSteps();
            _stepsTable = allStepModels;
            _stepsTable.CollectionChanged += _stepsTable_CollectionChanged;

            var sentences = DataService.GetPlaySentenceList();

            _sentencePlayData = sentences;

            DataService.ProjectChangedEvent += DataService_ProjectChangedEvent;
        }

        /// <summary>
        /// Any project change while in Matrix mode rebuilds the play list but leaves the ruler
        /// position as it is.
        /// </summary>
        private void DataService_ProjectChangedEvent(object sender, string function)
        {
            var project = DataService.GetProject();
            if (project.Mode != LcdMode.Matrix)
                return;

            UpdatePlayListAll(false);
        }

        /// <summary>
        /// Added steps are watched for property changes; removals rebuild the play list and ruler,
        /// then unhook the removed steps. Other collection actions are ignored.
        /// </summary>
        private void _stepsTable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems == null)
                    return;

                foreach (MartixStepModel model in e.NewItems)
                {
                    model.PropertyChanged += Item_PropertyChanged;
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems == null)
                    return;

                UpdatePlayListAll(true);

                foreach (MartixStepModel model in e.OldItems)
                {
                    model.PropertyChanged -= Item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only changes to a step's sentence number, element or duration affect the timeline.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MartixStepModel.SentenceIndex) ||
                e.PropertyName == nameof(MartixStepModel.Element) ||
                e.PropertyName == nameof(MartixStepModel.Duration))
            {
                UpdatePlayListAll(false);
            }
        }

        /// <summary>
        /// Order matters: sentence numbers, then durations (which may drop sentences), then the
        /// scroll range, then the visible items.
        /// </summary>
        private void UpdatePlayListAll(bool isUpdateRuler)
        {
            UpdateSentenceIndex();
            UpdateSentenceDuration();
            UpdataScroll();

            if (isUpdateRuler)
            {
                // The start is floored and clamped to the new range: ScrollValue 12.7 with
                // ScrollMaxValue 8.3 gives start 8; an empty range gives 0.
                _startTime = ScrollMaxValue <= 0 ? 0 : Math.Floor(ScrollValue) < Math.Floor(ScrollMaxValue) ? Math.Floor(ScrollValue) : Math.Floor(ScrollMaxValue);
                UpdateRuler();
            }
            UpdatePlayListDisplayItem();
        }

        /// <summary>
        /// Collects each distinct sentence number, in step-table order, that has at least one
        /// playable step.
        /// </summary>
        private void UpdateSentenceIndex()
        {
            var allStepModels = _stepsTable;
            var indexs = new List<int>();

            foreach (var step in allStepModels)
            {
                if (!step.SentenceIndex.HasValue)
                    continue;

                var index = Convert.ToInt32(step.SentenceIndex);
                if (indexs.Contains(index))
                    continue;

                if (step.Element == null && step.Effect != EffectType.Delay && step.Effect != EffectType.All0 && step.Effect != EffectType.All1)
                    continue;

                indexs.Add(index);
            }

            SentenceIndex = indexs;
        }

        public double ScrollMaxValue
        {
            get { return _scrollMaxValue; }
            set
            {
                _scrollMaxValue = value;
                RaisePropertyChanged("ScrollMaxValue");
            }
        }

        public double ScrollMinValue
        {
            get { return _scrollMinValue; }
            set
            {
                _scrollMinValue = value;
                RaisePropertyChanged("ScrollMinValue");
            }
        }

        public double ScrollViewportSize
        {
            get { return _scrollViewportSize; }
            set
            {
                _scrollViewportSize = value;
                RaisePropertyChanged("ScrollViewportSize");
            }
        }

        public double ScrollValue
        {
            get { return _scrollValue; }
            set
            {
                _scrollValue = value; 
                RaisePropertyChanged("ScrollValue");
            }
        }

        public double ScrollLargeChange
        {
            get { return _scrollLargeChange; }
            set
            {
                _scrollLargeChange = value;
                RaisePropertyChanged("ScrollLargeChange");
            }
        }

        public double ScrollSmallChange
        {
            get { return _scrollSmallChange; }
            set
            {
                _scrollSmallChange = value;
                RaisePropertyChanged("ScrollSmallChange");
            }
        }

        /// <summary>
        /// Scroll range in seconds: maximum = total play time - visible seconds, plus 5 s of slack
        /// when the total is longer; a total of 50 with 40 visible gives 15, a total of 30 gives
        /// -10 and ScrollValue 0.
        /// </summary>
        private void UpdataScroll()
        {
            var startTime = _startTime;
            var endTime = _endTime;

            // _endTime comes from the last UpdateSec, so the ruler must already reflect the
            // current panel width.
            var sumDuration = _sentencePlayData.Sum(sentence => sentence.Duration);
            var displayDuration = endTime - startTime;

            var moreValue = sumDuration > displayDuration ? 5 : 0;
            var maxValue = sumDuration - displayDuration + moreValue;
            ScrollMaxValue = maxValue;
            ScrollValue = maxValue <= 0 ? 0 : (ScrollValue > maxValue ? maxValue : ScrollValue);
            ScrollViewportSize = displayDuration;
        }

        /// <summary>
        /// Sets each play-list entry's duration from the step table and removes entries whose
        /// duration is not above zero; returns false if anything throws.
        /// </summary>
        private bool UpdateSentenceDuration()
        {
            try
            {
                var sentenceDurationConfigs = GetUseSentenceTotalTime();

                foreach (var sentence in _sentencePlayData)
                {
                    sentence.Duration = sentenceDurationConfigs[sentence.Index];
                }

                // Iterates over a copy, because removing from the list while enumerating it would
                // throw.
                foreach (var sentence in _sentencePlayData.ToList())
                {
                    if (sentence.Duration > 0)
                        continue;

                    _sentencePlayData.Remove(sentence);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Rebuilds the visible items from the running end time of each sentence: those ending at
        /// or before _startTime are skipped, and the loop stops at the first sentence that starts
        /// after _endTime.
        /// </summary>
        private bool UpdatePlayListDisplayItem()
        {
            try
            {
                var sentences = _sentencePlayData;

                var eachDuration = 0d;
                PlaySentenceList.Clear();
                foreach (var sentence in sentences)
                {
                    if (eachDuration > _endTime)
                        break;

                    eachDuration += sentence.Duration;
                    if (eachDuration <= _startTime)
                        continue;

                    // Only the first visible sentence is trimmed to its part after the start:
                    // durations 3, 4 and 5 with start 5 show the second with 2 s and the third
                    // with 5 s.
                    if (PlaySentenceList.Count <= 0)
                        sentence.DisplayDuration = eachDuration - _startTime;
                    else
                        sentence.DisplayDuration = sentence.Duration;

                    PlaySentenceList.Add(sentence);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sums, for each distinct sentence number in the play list, the Duration of its playable
        /// steps, using the filter StepsPlay uses.
        /// </summary>
        private Dictionary<int, double> GetUseSentenceTotalTime()
        {
            var sentenceToStepModel = new Dictionary<int, double>();
            foreach (var sentence in _sentencePlayData)
            {
                if (sentenceToStepModel.ContainsKey(sentence.Index))
                    continue;

                var stepModels = _stepsTable.ToList().Where(step => step.SentenceIndex == sentence.Index);
                var data = stepModels.Where(item => item.Element != null ||
                                                    item.Effect == EffectType.Delay ||
                                                    item.Effect == EffectType.All0 ||
                                                    item.Effect == EffectType.All1).Sum(step => step.Duration);

                sentenceToStepModel.Add(sentence.Index, data);
            }
            return sentenceToStepModel;
        }

        /// <summary>
        /// Lists every step for each distinct sentence number in the play list, unfiltered;
        /// StepsPlay skips the unplayable ones at play time.
        /// </summary>
        private Dictionary<int, List<MartixStepModel>> GetUseSentenceModel()
        {
            var sentenceToStepModel = new Dictionary<int, List<MartixStepModel>>();
            foreach (var sentence in _sentencePlayData)
            {
                if (sentenceToStepModel.ContainsKey(sentence.Index))
                    continue;

                var stepModels = _stepsTable.ToList().Where(step => step.SentenceIndex == sentence.Index).ToList();
                sentenceToStepModel.Add(sentence.Index, stepModels);
            }
            return sentenceToStepModel;
        }

        #endregion
    }
}
