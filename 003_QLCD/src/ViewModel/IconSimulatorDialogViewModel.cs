/*
 * Runs the icon LCD simulator dialog by copying the project's segment elements into its own
 * Elements collection and switching entries of a COM-by-segment table (ComSegTable) on and off
 * through their IsPlayed flags. Each copy is bound two-way to IsPlayMode, and its Viewboxes not
 * named "SegmentViewBox" are set to zero opacity. In Software mode the Play command starts a
 * background worker that animates a counter pattern. In Hardware mode it polls LCD probe bytes
 * from a USB device, and in NamePipe mode a pipe callback pushes RAM snapshots. Both byte routes
 * go through ConverRamData, which builds a row-to-bit map, and then SetComSegIsPlay. Closing the
 * window cancels the worker and calls Cleanup before raising ClosedWindowEvent.
 */
using Q_LCD.Core.Dependency;
using Q_LCD.Core.Enum;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.BackgroudInfo;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Service;
using Q_LCD.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Quaneno.Qlcd.WCFService;
using Quaneno.Qlcd.WCFService.Model;
using Quaneno.Qlcd.WCFService.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Q_LCD.ViewModel
{
    /// <summary>
    /// Icon类型内建Simulator
    /// 在此需要处理PlayMode的方法
    /// 在PlayMode下，Segment是一个透明框，内容是0.0.7.xaml的PathSegment.
    /// Play的时候需要把自己的模拟数据更新后,再播放.
    /// 同时更新自己的模拟界面
    /// </summary>
    public class IconSimulatorDialogViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Memebrs

        /// <summary>
        /// </summary>
        private bool _isControlButtonVisibility = true;

        /// <summary>
        /// </summary>
        private IconBaseSimulatorModel _iconBaseSimulatoModel;

        /// <summary>
        /// </summary>
        private SimulatorMode _simulatorMode;

        /// <summary>
        /// </summary>
        private bool _isPlayMode = true;

        /// <summary>
        /// </summary>
        private bool _isPlayBtn;

        /// <summary>
        /// </summary>
        private ObservableCollection<FrameworkElement> _elements = new ObservableCollection<FrameworkElement>();

        /// <summary>
        /// </summary>
        private bool _enablePlayBtn = true;

        /// <summary>
        /// </summary>
        private double _dialogWidth = 1860;

        /// <summary>
        /// </summary>
        private double _dialogHeight = 360;

        /// <summary>
        /// </summary>
        private bool? _dialogResult;

        /// <summary>
        /// </summary>
        private BitmapSource _backgroundSource;

        /// <summary>
        /// </summary>
        private double _panelWidth;

        /// <summary>
        /// </summary>
        private double _panelHeight;

        /// <summary>
        /// </summary>
        private RelayCommand _playBtnCommand;

        /// <summary>
        /// </summary>
        private RelayCommand _exitBtnCommand;

        /// <summary>
        /// </summary>
        private RelayCommand<EventArgs> _windowClosedCommand;

        #endregion Memebrs

        #region Constructor

        /// <summary>
        /// </summary>
        /// <param name="dataService"></param>
        public IconSimulatorDialogViewModel(IDataService dataService)
        {
            // Only the model is loaded here, and SimulatorMode keeps the enum's default value
            // unless a chained constructor overwrites it.
            Initialize(dataService);
        }

        /// <summary>
        /// </summary>
        /// <param name="dataService"></param>
        /// <param name="usbService"></param>
        public IconSimulatorDialogViewModel(IDataService dataService, UsbDeviceService usbService)
            : this(dataService)
        {
            // Initialize has already run through the chained constructor, so by this point the
            // table and elements exist.
            SimulatorMode = SimulatorMode.Hardware;
            UsbDeviceService = usbService;
            // A report of isConnected == false sets DialogResult to false, which is the same
            // signal the Exit button gives.
            UsbDeviceService.Ny8LIceConnected += this.UsbDeviceService_Ny8LIceConnected;
        }

        private void UsbDeviceService_Ny8LIceConnected(object sender, bool isConnected)
        {
            if (isConnected == false)
            {
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="dataService"></param>
        /// <param name="namePipeClient"></param>
        public IconSimulatorDialogViewModel(IDataService dataService, NamePipeClient namePipeClient)
        {
            // This constructor does not chain, so Initialize must run first: SetAllIsPlayed below
            // returns without effect while ComSegTable is still null.
            Initialize(dataService);
            SimulatorMode = SimulatorMode.NamePipe;
            // The pipe supplies every update, so Play is disabled and the control buttons hidden.
            EnablePlayBtn = false;
            IsControlButtonVisibility = false;
            // Every segment is lit until the first RAM snapshot arrives, and that snapshot clears
            // them all again.
            this.SetAllIsPlayed(true);
            NamePipeClient = namePipeClient;
            // The 'as' cast yields null for any other service type, and in that case no data
            // handler is attached.
            var callback = NamePipeClient.ClientService as NamePipeCallbackService;
            if (callback != null)
            {
                callback.SendSimulatorDataEvent += ClientService_SendSimulatorDataEvent;
            }

            // A failed Open only shows a message; the constructor goes on to hook the channel
            // events regardless.
            var result = NamePipeClient.Open();
            if (result == false)
            {
                MessageBox.Show("Disconnect!");
            }
            // An explicit cast of null gives null, but a non-null object that is not an
            // IClientChannel throws InvalidCastException here.
            var channel = (IClientChannel)NamePipeClient.ServerService;
            if (channel != null)
            {
                // Faulted and Closed are handled alike: the client is closed and DialogResult set
                // to false.
                channel.Faulted += Server_Faulted;
                channel.Closed += Server_Closed;
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="dataService"></param>
        private void Initialize(IDataService dataService)
        {
            DataService = dataService;
            var model = DataService.GetIconBaseSimulatoModel();
            ObservableCollection<FrameworkElement> oldSource = model.Elements;
            // Elements receives copies made by AddElements, so hiding Viewboxes and binding play
            // mode affect only this dialog's elements.
            AddElements(oldSource, Elements);
            ComSegTable = model.ComSegTable;
            // The background is wrapped in a new WriteableBitmap, and a missing background leaves
            // BackgroundSource null.
            BackgroundSource = model.Background == null ? null : new WriteableBitmap(model.Background);
            PanelHeight = model.PanelHeight;
            PanelWidth = model.PanelWidth;
            IconBaseSimulatoModel = model;
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Server_Faulted(object sender, EventArgs e)
        {
            NamePipeClient.Close();
            this.DialogResult = false;
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Server_Closed(object sender, EventArgs e)
        {
            NamePipeClient.Close();
            this.DialogResult = false;
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientService_SendSimulatorDataEvent(object sender, QLcdSimulatorDataContract e)
        {
            // Every entry is cleared before the new bits are applied, so a null RamData leaves the
            // whole display dark.
            IList<byte> ram = e.RamData;
            this.SetAllIsPlayed(false);
            Dictionary<int, List<Boolean>> playData = this.ConverRamData(ram);
            this.SetComSegIsPlay(ComSegTable, playData);
        }

        /// <summary>
        /// </summary>
        /// <param name="ram"></param>
        /// <returns></returns>
        private Dictionary<int, List<Boolean>> ConverRamData(IList<byte> ram)
        {
            // Builds 12 rows (keys 0 to 11), each from 8 consecutive bytes turned into 64 flags,
            // so the input needs at least 96 bytes; a shorter list throws when a missing index is
            // read.
            if (ram == null)
            {
                return null;
            }
            Dictionary<int, List<Boolean>> convertRamData = new Dictionary<int, List<bool>>();
            //一段12個byte
            for (int i = 0; i < 12; i++)
            {
                //傳送一次顯示八個COM
                List<Boolean> bitList = new List<bool>();
                List<Byte> banksList = new List<byte>();
                // Row i starts at byte i*8. For example, row 2 reads bytes 16 through 23.
                int allAddress = (i * 8);
                for (int j = 0; j < 8; j++)
                {
                    //記錄133個segment的資料
                    var byteAddr = ram[allAddress + j];
                    banksList.Add(byteAddr);
                }
                // BitArray numbers bits least-significant first within each byte. A first byte of
                // 0x05 therefore gives flags true, false, true, then five false.
                IEnumerable<bool> convertBit = new System.Collections.BitArray(banksList.ToArray()).Cast<bool>();
                bitList.AddRange(convertBit);
                convertRamData.Add(i, bitList);
            }
            return convertRamData;
        }

        /// <summary>
        /// </summary>
        /// <param name="table"></param>
        /// <param name="ram"></param>
        private void SetComSegIsPlay(ObservableCollection<IconComSegSentenceModel> table,
                                     Dictionary<int, List<Boolean>> ram)
        {
            // Table row r takes its flags from key r, and sentence entry c from bit c of that row.
            // A null table or map does nothing.
            if (ram == null || table == null)
            {
                return;
            }
            try
            {
                for (int row = 0; row < table.Count; row++)
                {
                    int columnCount = table[row].Sentence.Count;
                    for (int col = 0; col < columnCount; col++)
                    {
                        // A table with more than 12 rows, or a sentence longer than 64 entries,
                        // throws here. The empty catch ends the update silently, and rows already
                        // written keep their new values.
                        bool isPlayed = ram[row][col];
                        table[row].Sentence[col].IsPlayed = isPlayed;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// </summary>
        public override void Cleanup()
        {
            // Clean own resources if needed
            base.Cleanup();
            // Flags are cleared before ComSegTable is nulled, because SetAllIsPlayed needs the
            // table. Afterwards every handler that reads ComSegTable through these helpers does
            // nothing.
            this.SetAllIsPlayed(false);
            DataService = null;
            ComSegTable = null;
            IconBaseSimulatoModel = null;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// </summary>
        private NamePipeClient NamePipeClient { get; set; }

        /// <summary>
        /// </summary>
        private UsbDeviceService UsbDeviceService { get; set; }

        /// <summary>
        /// </summary>
        private IDataService DataService { get; set; }

        /// <summary>
        /// IconComSegModel
        /// </summary>
        private ObservableCollection<IconComSegSentenceModel> ComSegTable { get; set; }

        /// <summary>
        /// </summary>
        public bool IsControlButtonVisibility
        {
            get => _isControlButtonVisibility;
            // This setter and the other property setters raise PropertyChanged on every
            // assignment, even when the value has not changed.
            set
            {
                _isControlButtonVisibility = value;
                RaisePropertyChanged("IsControlButtonVisibility");
            }
        }

        /// <summary>
        /// </summary>
        public Core.Enum.SimulatorMode SimulatorMode
        {
            get => _simulatorMode;
            set
            {
                _simulatorMode = value;
                RaisePropertyChanged("SimulatorMode");
            }
        }

        /// <summary>
        /// </summary>
        public bool IsPlayMode
        {
            get => _isPlayMode;
            set
            {
                _isPlayMode = value;
                RaisePropertyChanged("IsPlayMode");
            }
        }

        /// <summary>
        /// </summary>
        public bool IsPlayBtn
        {
            // IsPlayBtn is true while a display worker is meant to be running. PlayBtnEvent reads
            // it to decide between starting and stopping.
            get => _isPlayBtn;
            set
            {
                _isPlayBtn = value;
                RaisePropertyChanged("IsPlayBtn");
            }
        }

        /// <summary>
        /// </summary>
        public bool EnablePlayBtn
        {
            get => _enablePlayBtn;
            set
            {
                _enablePlayBtn = value;
                RaisePropertyChanged("EnablePlayBtn");
            }
        }

        /// <summary>
        /// </summary>
        public IconBaseSimulatorModel IconBaseSimulatoModel
        {
            get => _iconBaseSimulatoModel;
            set
            {
                _iconBaseSimulatoModel = value;
                RaisePropertyChanged("IconBaseSimulatoModel");
            }
        }

        /// <summary>
        /// </summary>
        public ObservableCollection<FrameworkElement> Elements
        {
            get => _elements;
            set
            {
                _elements = value;
                RaisePropertyChanged("Elements");
            }
        }

        /// <summary>
        /// </summary>
        public double DialogWidth
        {
            get => _dialogWidth;
            set
            {
                _dialogWidth = value;
                RaisePropertyChanged("DialogWidth");
            }
        }

        /// <summary>
        /// </summary>
        public double DialogHeight
        {
            get => _dialogHeight;
            set
            {
                _dialogHeight = value;
                RaisePropertyChanged("DialogHeight");
            }
        }

        /// <summary>
        /// </summary>
        public double PanelWidth
        {
            get => _panelWidth;
            set
            {
                _panelWidth = value;
                RaisePropertyChanged("PanelWidth");
            }
        }

        /// <summary>
        /// </summary>
        public double PanelHeight
        {
            get => _panelHeight;
            set
            {
                _panelHeight = value;
                RaisePropertyChanged("PanelHeight");
            }
        }

        /// <summary>
        /// </summary>
        public BitmapSource BackgroundSource
        {
            get => _backgroundSource;
            set
            {
                _backgroundSource = value;
                RaisePropertyChanged("BackgroundSource");
            }
        }

        /// <summary>
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            // The disconnect, fault, close and Exit paths all signal the dialog's end only by
            // setting this property to false.
            set
            {
                _dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }

        #endregion Properties

        #region Icommands

        #region PlayBtnCommand

        /// <summary>
        /// </summary>
        public ICommand PlayBtnCommand => _playBtnCommand ?? (_playBtnCommand = new RelayCommand(PlayBtnEvent));

        #region Gema_Demo

        /// <summary>
        /// Null when no worker is active. PlayBtnEvent sets it, and the completion handler clears
        /// it.
        /// </summary>
        private BackgroundWorker _disPlayBackgroudWorker;

        /// <summary>
        /// </summary>
        private void PlayBtnEvent()
        {
            // Any running worker is asked to stop first. The empty catch absorbs whatever
            // CancelAsync throws.
            try
            {
                _disPlayBackgroudWorker?.CancelAsync();
            }
            catch (Exception)
            {
            }

            // When already playing, the cancel above is the whole action: Play acts as Stop, and
            // RunWorkerCompleted later resets IsPlayBtn to false.
            if (IsPlayBtn)
            {
                return;
            }

            // Neither branch matches in NamePipe mode, so no worker starts there, yet IsPlayBtn
            // below is still set to true.
            if (SimulatorMode == SimulatorMode.Software)
            {
                //開Background的LCD修改
                _disPlayBackgroudWorker = new BackgroundWorker
                {
                    WorkerReportsProgress = true,
                    WorkerSupportsCancellation = true
                };
                _disPlayBackgroudWorker.DoWork += _disPlayBackgroudWorker_DoWork_GameDemo;
                _disPlayBackgroudWorker.ProgressChanged += _disPlayBackgroudWorker_ProgressChanged_GemaDemo;
                _disPlayBackgroudWorker.RunWorkerCompleted += _disPlayBackgroudWorker_RunWorkerCompleted;
                _disPlayBackgroudWorker.RunWorkerAsync();
            }

            //Hardware Demo.
            if (SimulatorMode == SimulatorMode.Hardware)
            {
                //開Background的LCD修改
                _disPlayBackgroudWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                //以Com 1024為準，計算PC要Delay多久讀取.
                int comCoun = DataService.GetProject().ComCount;
                // Polling delay in milliseconds, scaled so that 1024 COMs give 1000 ms and rounded
                // up. ComCount 4 gives 4/1024*1000 = 3.906, so 4 ms. ComCount 0 gives 0, which
                // DoWork raises to 1.
                int periodTime = (int)Math.Ceiling((comCoun / 1024d) * 1000d);
                HardwareSimulatorInfo hardwareSimulatorInfo =
                    new HardwareSimulatorInfo() { UpdateDataTime = periodTime, DeviceService = UsbDeviceService };

                _disPlayBackgroudWorker.DoWork += DisPlayBackgroudWorker_DoWork;
                _disPlayBackgroudWorker.ProgressChanged += DisPlayBackgroudWorker_ProgressChanged;
                _disPlayBackgroudWorker.RunWorkerCompleted += _disPlayBackgroudWorker_RunWorkerCompleted;
                //把這次的當數參數進去
                _disPlayBackgroudWorker.RunWorkerAsync(hardwareSimulatorInfo);
            }
            // Set after RunWorkerAsync returns, so the flag is true before any completion handler
            // can run on the UI thread.
            IsPlayBtn = true;
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisPlayBackgroudWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. Without the info object or a device service it returns at
            // once, and completion then resets the play state.
            HardwareSimulatorInfo info = e.Argument as HardwareSimulatorInfo;
            if (info == null)
            {
                return;
            }
            UsbDeviceService deviceService = info.DeviceService;
            BackgroundWorker progresser = sender as BackgroundWorker;
            // Any delay of zero or below is raised to 1 ms, so the loop always sleeps at least
            // briefly.
            int updateTime = info.UpdateDataTime <= 0 ? 1 : info.UpdateDataTime;
            if (deviceService == null)
            {
                return;
            }
            //如果要使用強制關閉，要注意將Driver設為Pipe00不可以Pipe01是因為當強制關閉時，Pipe01會不出去，會強制當掉。
            //1024的COM的Delay時間 
            var device = deviceService.Ny8LIceDevice;
            // The device is reset, LCD probing is enabled on the Bank1IRam0 memory size, the
            // device is started, and condition monitoring is switched off. One delay then passes
            // before the first read.
            device.Reset();
            device.EnableLcdProbe(Quaneno.USBClassLibrary.NYDevices.ICE.Command.LcdMemorySize.Bank1IRam0);
            device.Run();
            device.ConditionMonitorControl(false);
            Thread.Sleep(updateTime);
            while (true)
            {
                // Checks run in this order on each pass: a vanished device, then a cancel request,
                // then a read. A cancel cannot stop a device that is already gone.
                try
                {
                    //確認Device還在運作的前提.
                    if (device.DeviceExist == false)
                    {
                        break;
                    }
                    if (progresser != null && progresser.CancellationPending)
                    {
                        if (device.DeviceExist)
                        {
                            device.DisableLcdProbe();
                            device.Reset();
                        }
                        break;
                    }
                    // Any exception inside the loop, including one from this read, ends the
                    // polling through the catch below.
                    byte[] infoData = deviceService.GetNy8LLcdProbeData();
                    if (infoData == null)
                    {
                        // A null read retries at once, without the sleep.
                        continue;
                    }
                    // ReportProgress carries the raw bytes in UserState to the ProgressChanged
                    // handler, and the percentage of 0 is not used.
                    progresser?.ReportProgress(0, infoData);
                    Thread.Sleep(updateTime);
                }
                catch (Exception)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisPlayBackgroudWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A missing UserState or a non-byte array gives null from ConverRamData, and the
            // update is skipped.
            byte[] userState = e.UserState as byte[];
            Dictionary<int, List<Boolean>> playData = this.ConverRamData(userState?.ToList());
            if (playData == null)
            {
                return;
            }
            this.SetComSegIsPlay(ComSegTable, playData);
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _disPlayBackgroudWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Shared by both workers. It clears all segments and resets IsPlayBtn, and nulling the
            // field means the next Play has nothing to cancel.
            var progresser = (sender as BackgroundWorker);
            progresser?.Dispose();
            this.SetAllIsPlayed(false);
            IsPlayBtn = false;
            _disPlayBackgroudWorker = null;
        }

        #endregion Gema_Demo

        #endregion PlayBtnCommand

        #region ExitBtnCommand

        /// <summary>
        /// </summary>
        public ICommand ExitBtnCommand => _exitBtnCommand ?? (_exitBtnCommand = new RelayCommand(ExitBtnEvent));

        /// <summary>
        /// </summary>
        public void ExitBtnEvent()
        {
            // Exit only sets the result. Releasing the worker and the pipe is left to ClosedEvent.
            DialogResult = false;
        }

        #endregion ExitBtnCommand

        #region WindowClosedCommand

        /// <summary>
        /// </summary>
        public ICommand WindowClosedCommand =>
            _windowClosedCommand ?? (_windowClosedCommand = new RelayCommand<EventArgs>(ClosedEvent));

        /// <summary>
        /// </summary>
        /// <param name="e"></param>
        private void ClosedEvent(EventArgs e)
        {
            // Order matters: the pipe is closed and the worker cancelled before Cleanup nulls
            // ComSegTable. Once it is null, late progress or completion callbacks change nothing.
            NamePipeClient?.Close();
            _disPlayBackgroudWorker?.CancelAsync();
            _disPlayBackgroudWorker?.Dispose();
            Cleanup();
            // Raised last, after this view model has released its references.
            ClosedWindowEvent?.Invoke(this, e);
        }

        #endregion WindowClosedCommand

        #endregion Icommands

        #region Method

        /// <summary>
        /// </summary>
        /// <param name="oldSource"></param>
        /// <param name="newSource"></param>
        private void AddElements(ObservableCollection<FrameworkElement> oldSource, ObservableCollection<FrameworkElement> newSource)
        {
            // Copies each element with CopySegmentElement(item, false). It sets opacity 0 on every
            // Viewbox of an IPathSegmentControl (except MatrixSegment) or PathSegmentView not
            // named "SegmentViewBox", and binds IsPlayMode two-way to this view model. A null
            // source throws.
            var segSer = new SegmentService();
            foreach (var item in oldSource)
            {
                FrameworkElement copySegmentElement = segSer.CopySegmentElement(item, false);
                // For a CustomSegment the hiding and binding apply to each child in its
                // CustomItemsControl. The container itself is added unbound, and the rest of the
                // loop body is skipped.
                if (copySegmentElement is CustomSegment)
                {
                     foreach (FrameworkElement subItem in ((copySegmentElement as CustomSegment).CustomItemsControl).Items)
                    {
                        // A child that is both an IPathSegmentControl and a PathSegmentView passes
                        // both tests. Setting the opacity twice does no harm.
                        if (subItem is IPathSegmentControl && !(subItem is MatrixSegment))
                        {
                            var uiChildren = subItem.FindLogicalChildren<Viewbox>();
                            foreach (Viewbox viewbox in uiChildren)
                            {
                                if (viewbox.Name != "SegmentViewBox")
                                {
                                    viewbox.Opacity = 0;
                                }
                            }
                        }

                        if (subItem is PathSegmentView)
                        {
                            var uiChildren = subItem.FindLogicalChildren<Viewbox>();
                            foreach (Viewbox viewbox in uiChildren)
                            {
                                if (viewbox.Name != "SegmentViewBox")
                                {
                                    viewbox.Opacity = 0;
                                }
                            }
                        }

                        //綁定IsPlayMode
                        subItem.SetBinding(SegmentProperty.IsPlayModeProperty, new Binding("IsPlayMode") { Source = this, Mode = BindingMode.TwoWay });
                    }
                    newSource.Add(copySegmentElement);
                    continue;
                }

                // Elements outside both type tests are still bound and added, with their Viewboxes
                // left as they are.
                if (copySegmentElement is IPathSegmentControl && !(copySegmentElement is MatrixSegment))
                {
                    var uiChildren = copySegmentElement.FindLogicalChildren<Viewbox>();
                    foreach (Viewbox viewbox in uiChildren)
                    {
                        if (viewbox.Name != "SegmentViewBox")
                        {
                            viewbox.Opacity = 0;
                        }
                    }
                }

                if (copySegmentElement is PathSegmentView)
                {
                    var uiChildren = copySegmentElement.FindLogicalChildren<Viewbox>();
                    foreach (Viewbox viewbox in uiChildren)
                    {
                        if (viewbox.Name != "SegmentViewBox")
                        {
                            viewbox.Opacity = 0;
                        }
                    }
                }

                //綁定IsPlayMode
                copySegmentElement.SetBinding(SegmentProperty.IsPlayModeProperty, new Binding("IsPlayMode")
                {
                    Source = this,
                    Mode = BindingMode.TwoWay
                });

                newSource.Add(copySegmentElement);
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="isPlayed"></param>
        private void SetAllIsPlayed(bool isPlayed)
        {
            // Reads the table into a local before the null check. Once Cleanup has run, a call
            // here does nothing.
            var comSegTable = ComSegTable;
            if (comSegTable == null)
            {
                return;
            }
            foreach (var comSeg in comSegTable)
            {
                foreach (var step in comSeg.Sentence)
                {
                    step.IsPlayed = isPlayed;
                }
            }
        }

        #region //Game_Dmoe

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _disPlayBackgroudWorker_DoWork_GameDemo(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Demo ticker: each pass reports steps 0 to 6 with 500 ms between them, so a pass
            // lasts 3.5 s. The pass number counter runs from 1 to 1000 and then wraps back to 1.
            // Cancellation is checked before every step.
            BackgroundWorker progresser = sender as BackgroundWorker;
            bool isWork = true;
            int counter = 1;
            while (isWork)
            {
                if (progresser.CancellationPending)
                {
                    break;
                }
                for (int i = 0; i < 7; i++)
                {
                    if (progresser.CancellationPending)
                    {
                        isWork = false;
                        break;
                    }
                    progresser.ReportProgress(counter, i);
                    System.Threading.Thread.Sleep(500);
                }
                counter++;
                // The counter goes 1000, then 1001, which is reset to 1, so the percentage passed
                // on always stays between 1 and 1000.
                if (counter > 1000)
                {
                    counter = 1;
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _disPlayBackgroudWorker_ProgressChanged_GemaDemo(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // ProgressPercentage is the pass number and UserState the step, 0 to 6. Entry 0 of
                // row 1 stays lit throughout, and the empty catch swallows any index the table
                // lacks.
                ComSegTable[1].Sentence[0].IsPlayed = true;
                int count = Convert.ToInt32(e.UserState);
                // On the very first pass, the three digit positions are each set to 0.
                if (e.ProgressPercentage == 1)
                {
                    SetSeventDemoInt(0, 0, 3);
                    SetSeventDemoInt(0, 0, 2);
                    SetSeventDemoInt(0, 3, 1);
                }
                // Even passes light row 1 entry 1, and odd passes light entry 2, each clearing the
                // other.
                if (e.ProgressPercentage % 2 == 0)
                {
                    //Reset and Set Com   
                    ComSegTable[0].Sentence[6].IsPlayed = false;
                    ComSegTable[1].Sentence[2].IsPlayed = false;

                    ComSegTable[1].Sentence[1].IsPlayed = true;
                    //Set New
                    int resetLastCount = (count == 0 || count == 1) ? count : count + 5;
                    // Even passes map steps 0 to 6 onto entries 0, 1, 7, 8, 9, 10, 11 of row 0 and
                    // clear the entry before. For example, step 2 gives 7, clears entry 1 and
                    // lights entry 7. Step 5 gives 10 and also lights entry 11.
                    int lastCount = (resetLastCount == 0 ? 0 : (resetLastCount == 7 ? 1 : resetLastCount - 1));
                    ComSegTable[0].Sentence[lastCount].IsPlayed = false;
                    ComSegTable[0].Sentence[resetLastCount].IsPlayed = true;
                    if (resetLastCount == 10)
                    {
                        ComSegTable[0].Sentence[resetLastCount + 1].IsPlayed = true;
                    }
                }
                else
                {
                    //Reset and Set Com   
                    ComSegTable[0].Sentence[11].IsPlayed = false;
                    ComSegTable[1].Sentence[1].IsPlayed = false;

                    ComSegTable[1].Sentence[2].IsPlayed = true;
                    //Set New                 
                    int lastCount = (count == 0 ? 0 : count - 1);
                    // Odd passes walk entries 0 to 6 of row 0, clearing the previous one. At step
                    // 0 entry 0 is cleared and then lit again.
                    ComSegTable[0].Sentence[lastCount].IsPlayed = false;
                    ComSegTable[0].Sentence[count].IsPlayed = true;
                }
                //Hundred
                if (count == 6)
                {
                    // On the last step the pass number is padded to three digits. For example,
                    // pass 37 gives "037", so first=0, second=3, third=7.
                    string countSrt = string.Format("{0:D3}", e.ProgressPercentage);
                    //設定第3計數
                    int first = Convert.ToInt32(countSrt.Substring(0, 1));
                    int second = Convert.ToInt32(countSrt.Substring(1, 1));
                    int third = Convert.ToInt32(countSrt.Substring(2, 1));
                    // The ones digit goes to row 3 starting at entry 0, the tens digit to row 2
                    // starting at entry 0, and the hundreds digit to row 1 starting at entry 3.
                    SetSeventDemoInt(third, 0, 3);
                    //設定第2計數
                    SetSeventDemoInt(second, 0, 2);
                    //設定第1計數
                    SetSeventDemoInt(first, 3, 1);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void SetSeventDemoInt(int value, int x, int y)
        {
            // Writes entries x to x+6 of row y as a seven-segment digit, with offsets 0 to 6 in
            // the usual a to g order. For example, 1 lights offsets 1 and 2 only. A value outside
            // 0 to 9 changes nothing.
            switch (value)
            {
                // The digit 0 lights offsets 0 to 5 and clears the middle bar at offset 6.
                case 0:
                    for (int i = 0; i < 6; i++)
                    {
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = true;
                    }
                    ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + 6)].IsPlayed = false;
                    return;
                case 1:
                    for (int i = 0; i < 7; i++)
                    {
                        bool isPlayed = i == 1 || i == 2;
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = isPlayed;
                    }
                    return;

                case 2:
                    for (int i = 0; i < 7; i++)
                    {
                        bool isPlayed = i == 0 || i == 1 || i == 3 || i == 4 || i == 6;
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = isPlayed;
                    }
                    return;
                case 3:
                    for (int i = 0; i < 7; i++)
                    {
                        bool isPlayed = i == 0 || i == 1 || i == 2 || i == 3 || i == 6;
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = isPlayed;
                    }
                    return;

                case 4:
                    for (int i = 0; i < 7; i++)
                    {
                        bool isPlayed = i == 1 || i == 2 || i == 5 || i == 6;
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = isPlayed;
                    }
                    return;

                case 5:
                    for (int i = 0; i < 7; i++)
                    {
                        bool isPlayed = i == 0 || i == 2 || i == 3 || i == 5 || i == 6;
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = isPlayed;
                    }
                    return;

                // The digit 6 lights every segment except offset 1, and 9 every segment except
                // offset 4.
                case 6:
                    for (int i = 0; i < 7; i++)
                    {
                        bool isPlayed = i != 1;
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = isPlayed;
                    }
                    return;

                case 7:
                    for (int i = 0; i < 7; i++)
                    {
                        bool isPlayed = i == 0 || i == 1 || i == 2;
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = isPlayed;
                    }
                    return;

                case 8:
                    for (int i = 0; i < 7; i++)
                    {
                        bool isPlayed = true;
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = isPlayed;
                    }
                    return;

                case 9:
                    for (int i = 0; i < 7; i++)
                    {
                        bool isPlayed = i != 4;
                        ComSegTable[Convert.ToInt32(y)].Sentence[Convert.ToInt32(x + i)].IsPlayed = isPlayed;
                    }
                    return;
            }
        }

        #endregion //Game_Dmoe

        #endregion Method

        #region Event

        /// <summary>
        /// </summary>
        public event EventHandler<EventArgs> ClosedWindowEvent;

        #endregion Event
    }
}
