/*
 * Binds the main window to the project lifecycle, undo/redo, the simulators and the assembly
 * build, working through the injected data, dialog and USB device services. Most commands are
 * created lazily and call private handlers. When a project is already open (IsButtonEnable), these
 * handlers first offer to save, then create, open or save the project through the data service and
 * keep a recent-file list of at most six entries in memory and in user settings. The simulator
 * paths either download a bin file to the device on a BackgroundWorker behind a modal progress
 * window, or open a non-modal IconSimulatorDialog on either a generated matrix data service or the
 * current one, and disable the menu until that window closes. The build path turns the play list
 * and matrix steps into an Ny8LMatrixConfig, converting each distinct image and mirror pair into
 * inverted, bit-reversed black-and-white rows, and writes the encoder's source and header text to
 * .s and .h files.
 */
namespace Q_LCD.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Dictionary;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;

    using Model.Image;
    using Model.Message;
    using Model.Project;
    using Model.SentenceData;
    using Model.SentenceData.EffectSetting;
    using Model.SimutlorData;
    using Model.SimutlorData.IconBaseData;
    using Model.UndoRedo;
    using Q_LCD.View;

    using Quaneno.Qlcd.Image.Encoder.MatrixEncoder;
    using Quaneno.Qlcd.Image.Enum;
    using Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L;
    using Quaneno.Qlcd.Image.Model.EncodeConfig.Ny8L;
    using Quaneno.Qlcd.Image.Model.EncodeData;
    using Quaneno.Qlcd.Image.Model.Image;
    using Quaneno.Qlcd.Image.Model.Sentence.Ny8L;
    using Quaneno.Tools;
    using Quaneno.Qlcd.Image.FileReaderWriter.Image;

    using Q_LCD.Model.MatrixPlayListModel;
    using Q_LCD.Model.SegmentModel;
    using System.IO;
    using Quaneno.USBClassLibrary;
    using Q_LCD.Service;

    using Expts = Quaneno.Qlcd.Image.Model.Image;

    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// Use the <strong>mvvminpcm</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// You can also use Blend to data bind with the tool's support.
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// The recent programs max number.
        /// </summary>
        private const int RecentProjectsMaxCount = 6;

        /// <summary>
        /// The project model.
        /// </summary>
        private LcdProjectModel _projectModel;

        /// <summary>
        /// The tab control select index.
        /// </summary>
        private int _tabControlSelectIndex;

        /// <summary>
        /// Select tab index.
        /// </summary>
        private int _tabControlListSelectIndex;

        /// <summary>
        /// 生成資訊紀錄清單 UI 分頁元件。
        /// 它負責顯示和互動的資訊記錄的列表。
        /// </summary>
        private TabItem _tabControlSelectItem;

        /// <summary>
        /// The driver connected.
        /// </summary>
        private bool _driverConnected;

        /// <summary>
        /// Is the motion button enable.
        /// </summary>
        private bool _isButtonEnable;

        /// <summary>
        /// The IsEngineerMode.
        /// </summary>
        private bool _isEngineerMode;

        /// <summary>
        /// The win left.
        /// </summary>
        private double _winLeft;

        /// <summary>
        /// The win top.
        /// </summary>
        private double _winTop;

        /// <summary>
        /// The IsSimulatorPlaying.
        /// </summary>
        private bool _isSimulatorPlaying;

        /// <summary>
        /// The isSegmentEditDisplay.
        /// </summary>
        private bool _isSegmentEditDisplay;

        /// <summary>
        /// The exit command.
        /// </summary>
        private RelayCommand _exitCommand;

        /// <summary>
        /// The program history command.
        /// </summary>
        private RelayCommand _historyCommand;

        /// <summary>
        /// The q-lcd About dialog command.
        /// </summary>
        private RelayCommand _aboutCommand;

        /// <summary>
        /// The TabItem program command.
        /// </summary>
        private RelayCommand _newProjectCommad;

        /// <summary>
        /// The open program command.
        /// </summary>
        private RelayCommand _openProjectCommand;

        /// <summary>
        /// The save command.
        /// </summary>
        private RelayCommand _saveCommand;

        /// <summary>
        /// The save as command.
        /// </summary>
        private RelayCommand _saveAsCommand;

        /// <summary>
        /// The simulator mode command.
        /// </summary>
        private RelayCommand _simulatorModeCommand;

        /// <summary>
        /// The recent program command.
        /// </summary>
        private RelayCommand<MenuItem> _recentFileCommand;

        /// <summary>
        /// The build command.
        /// </summary>
        private RelayCommand _buildNy8LCommand;

        /// <summary>
        /// The auto update command.
        /// </summary>
        private RelayCommand _checkForUpdatesCommand;

        /// <summary>
        /// The IsEngineerMode command.
        /// </summary>
        private RelayCommand _engineerModeCommand;

        /// <summary>
        /// The start command.
        /// </summary>
        private RelayCommand _softwareSimulatorCommand;

        /// <summary>
        /// The external simulator command.
        /// </summary>
        private RelayCommand _namePipeSimulatorCommand;

        /// <summary>
        /// The re do button command.
        /// </summary>
        private RelayCommand _redoBtnCommand;

        /// <summary>
        /// The un do button command.
        /// </summary>
        private RelayCommand _undoBtnCommand;

        /// <summary>
        /// The copy button command.
        /// </summary>
        private RelayCommand _copyButtonCommand;

        /// <summary>
        /// The paste button command.
        /// </summary>
        private RelayCommand _pasteButtonCommand;

        /// <summary>
        /// The list tab control selected command.
        /// </summary>
        private RelayCommand<SelectionChangedEventArgs> _listTabControlSelectedCommand;

        /// <summary>
        /// The key Ctrl + Z.
        /// </summary>
        private RelayCommand _keyCtrlZCommand;

        /// <summary>
        /// The key Ctrl + Y.
        /// </summary>
        private RelayCommand _keyCtrlYCommand;

        /// <summary>
        ///  Q-LCD 視窗標題
        /// </summary>
        private string _title = string.Empty;
        /// <summary>
        ///  最近使用的專案的集合
        /// </summary>
        private ObservableCollection<MenuItem> _recentProjects = new ObservableCollection<MenuItem>();
        /// <summary>
        /// 表示模擬器是否可以啟用
        /// </summary>
        private bool _isSimulatorEnable = true;/// <summary>
                                               /// 是否是app 啟動初始化
                                               /// </summary>
        private bool _isAppInitialize = true;
        /// <summary>
        /// 啟動時，視窗高度
        /// </summary>
        double _winWidth = 1300;

        /// <summary>
        /// 啟動時，視窗寬度
        /// </summary>
        private double _winHeight = 668;
        /// <summary>
        /// 圖片編輯畫面是否顯示
        /// </summary>
        private bool _isImageEditDisplay = true;
        /// <summary>
        /// 最近一次儲存是否失敗
        /// </summary>
        private bool _saveFailed;
        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel" /> class.
        /// </summary>
        /// <param name="dataService">The data service.</param>
        /// <param name="dialogService"></param>
        /// <param name="usbDeviceService"></param>
        public MainViewModel(IDataService dataService, IDialogService dialogService, UsbDeviceService usbDeviceService)
        {
            // Services are stored first because every later step in the constructor and every
            // command handler reads them.
            this.DataService = dataService;

            this.DialogService = dialogService;
            this.UsbDeviceService = usbDeviceService;
            // The ICE connection handler is attached before Ny8LIceUpdateStatus runs, so a
            // connection event raised by that status refresh already reaches DriverConnected.
            UsbDeviceService.Ny8LIceConnected += this.UsbDeviceService_Ny8LIceConnected;

            this.UsbDeviceService.Ny8LIceUpdateStatus();

            // When the service reports an error the callback returns early and Title keeps its
            // empty default; otherwise the Title setter raises a change for the window caption.
            this.DataService.GetTitleData(
                (item, error) =>
                {
                    if (error != null)
                    {
                        return;
                    }

                    this.Title = item.Title;
                });

            ((DataService)dataService).IsSimulatorPlayingEvent += this.Service_IsSimulatorPlayingEvent;
            ((DataService)dataService).IsCircuitModeEvent += this.Service_IsCircuitModeEvent;

            // ProjectModel and UndoRedoManager come from the data service, so this view model and
            // anything else using the same service share one project and one undo history. The
            // recent list is then loaded from user settings and keeps only paths whose files still
            // exist.
            this.ProjectModel = this.DataService.GetProject();
            this.UndoRedoManager = this.DataService.GetUndoRedoManager();
            this.InitializeRecentProjects();

            // Captures the synchronization context of the thread that builds the view model.
            this.SynchronizationContext = SynchronizationContext.Current;
        }
        /// <summary>
        /// 如果再編號監聽中觸發循環事件紀錄
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isCircuitMode"></param>
        private void Service_IsCircuitModeEvent(object sender, bool isCircuitMode)
        {
            // Circuit mode reported by the data service blocks every undo and redo path in this
            // class: the button predicates and the Ctrl+Z and Ctrl+Y handlers all test this flag.
            this.IsCircuitModel = isCircuitMode;
        }
        /// <summary>
        /// 如果模擬器播放事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isPlaying"></param>
        private void Service_IsSimulatorPlayingEvent(object sender, bool isPlaying)
        {
            // Mirrors the service's playing state; the IsSimulatorPlaying setter has no equality
            // guard and notifies on every call, even when the value repeats.
            this.IsSimulatorPlaying = isPlaying;
        }

        /// <summary>
        /// 初始化視窗大小大小
        /// </summary>
        private void InitializeWinSize()
        {
            // Sizes the window to the primary screen's full-screen client area minus 50 units in
            // each direction and places it near the top-left corner; for a 1920 x 1040 area this
            // gives 1870 x 990 at left 25, top 10.
            this.WinWidth = SystemParameters.FullPrimaryScreenWidth - 50;
            this.WinHeight = SystemParameters.FullPrimaryScreenHeight - 50;

            this.WinTop = Convert.ToDouble(10);
            this.WinLeft = Convert.ToDouble(25);
        }

        /// <summary>
        /// 取得或設定是否循環事件紀錄。
        /// </summary>
        private bool IsCircuitModel { get; set; }

        /// <summary>
        /// 取得重複上一次結果管理器。
        /// </summary>
        private UndoRedoManager UndoRedoManager { get; }

        /// <summary>
        /// 取得或設定同步環境。
        /// </summary>
        private SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Gets or sets the data service.
        /// </summary>
        public IDataService DataService { get; set; }

        /// <summary>
        /// 取得或設定對話方塊服務。
        /// </summary>
        private IDialogService DialogService { get; set; }

        /// <summary>
        /// Gets or sets the usb device service.
        /// </summary>
        private UsbDeviceService UsbDeviceService { get; set; }

        /// <summary>
        /// Gets or sets the process ViewModel;
        /// </summary>
        private ProcessWindowViewModel ProcessWindowViewModel { get; set; }

        /// <summary>
        /// Gets or sets the background worker.
        /// </summary>
        private BackgroundWorker DownLoadBackgroundWorker { get; set; }

        /// <summary>
        /// Gets or sets the image icon Simulator DialogViewModel.
        /// </summary>
        private IconSimulatorDialogViewModel IconSimulatorDialogViewModel { get; set; }

        /// <summary>
        /// Gets or sets the download result.
        /// </summary>
        private DeviceResult DownloadResult { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get
            {
                return this._title;
            }

            set
            {
                // Equal values return early so no PropertyChanged is raised. Title, the four
                // window geometry properties, RecentProjects, DriverConnected and
                // IsSimulatorEnable use this guard, while the remaining properties notify on every
                // assignment.
                if (this._title == value)
                {
                    return;
                }

                this._title = value;
                this.RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the win width.
        /// </summary>
        public double WinWidth
        {
            get
            {
                return this._winWidth;
            }

            set
            {
                if (this._winWidth == value)
                {
                    return;
                }

                this._winWidth = value;
                this.RaisePropertyChanged("WinWidth");
            }
        }

        /// <summary>
        /// Gets or sets the win height.
        /// </summary>
        public double WinHeight
        {
            get
            {
                return this._winHeight;
            }

            set
            {
                if (this._winHeight == value)
                {
                    return;
                }

                this._winHeight = value;
                this.RaisePropertyChanged("WinHeight");
            }
        }

        /// <summary>
        /// Gets or sets the win left.
        /// </summary>
        public double WinLeft
        {
            get
            {
                return this._winLeft;
            }

            set
            {
                if (this._winLeft == value)
                {
                    return;
                }

                this._winLeft = value;
                this.RaisePropertyChanged("WinLeft");
            }
        }

        /// <summary>
        /// Gets or sets the win top.
        /// </summary>
        public double WinTop
        {
            get
            {
                return this._winTop;
            }

            set
            {
                if (this._winTop == value)
                {
                    return;
                }

                this._winTop = value;
                this.RaisePropertyChanged("WinTop");
            }
        }

        /// <summary>
        /// Gets or sets the program model.
        /// </summary>
        public LcdProjectModel ProjectModel
        {
            get
            {
                return this._projectModel;
            }

            set
            {
                // ProjectModel has no equality guard, so assigning the same instance again still
                // refreshes every binding on it.
                this._projectModel = value;
                this.RaisePropertyChanged("ProjectModel");
            }
        }

        /// <summary>
        ///  Gets or sets the recent programs.
        /// </summary>
        public ObservableCollection<MenuItem> RecentProjects
        {
            get
            {
                return this._recentProjects;
            }

            set
            {
                // The comparison is by reference: assigning a different collection that holds the
                // same items still notifies.
                if (this._recentProjects == value)
                {
                    return;
                }

                this._recentProjects = value;
                this.RaisePropertyChanged("RecentProjects");
            }
        }

        /// <summary>
        /// Gets or sets the connection state.
        /// </summary>
        public bool DriverConnected
        {
            get
            {
                return this._driverConnected;
            }

            set
            {
                // UsbDeviceService_Ny8LIceConnected writes this value whenever the device service
                // reports a connection change.
                if (this._driverConnected == value)
                {
                    return;
                }

                this._driverConnected = value;
                this.RaisePropertyChanged("DriverConnected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is simulator enable.
        /// </summary>
        public bool IsSimulatorEnable
        {
            get
            {
                return this._isSimulatorEnable;
            }

            set
            {
                // IsSimulatorEnable goes false while a simulator window opened by this class is on
                // screen, and returns to true when that window's ClosedWindowEvent fires or when
                // SelectSimulatorMode reaches its catch.
                if (this._isSimulatorEnable == value)
                {
                    return;
                }

                this._isSimulatorEnable = value;
                this.RaisePropertyChanged("IsSimulatorEnable");
            }
        }

        /// <summary>
        /// 获取或设置一个是否模拟器播放。
        /// </summary>
        public bool IsSimulatorPlaying
        {
            get
            {
                return this._isSimulatorPlaying;
            }

            set
            {
                this._isSimulatorPlaying = value;
                this.RaisePropertyChanged("IsSimulatorPlaying");
            }
        }

        /// <summary>
        /// 获取或设置TabControl的索引。
        /// </summary>
        public int TabControlSelectIndex
        {
            get
            {
                return this._tabControlSelectIndex;
            }

            set
            {
                // Selects the main editing tab; NewProject, OpenProjectFile and
                // ListTabControlSelectedEvent all write it.
                this._tabControlSelectIndex = value;
                this.RaisePropertyChanged("TabControlSelectIndex");
            }
        }

        /// <summary>
        /// 取得或設定選擇索引。
        /// </summary>
        public int TabControlListSelectIndex
        {
            get
            {
                return this._tabControlListSelectIndex;
            }

            set
            {
                // NewProject and OpenProjectFile both set the list tab to index 1 once the project
                // is ready.
                this._tabControlListSelectIndex = value;
                this.RaisePropertyChanged("TabControlListSelectIndex");
            }
        }

        /// <summary>
        /// 取得或設定選擇的項目。
        /// </summary>
        public TabItem TabControlSelectItem
        {
            get
            {
                return this._tabControlSelectItem;
            }

            set
            {
                this._tabControlSelectItem = value;
                this.RaisePropertyChanged("TabControlSelectItem");
            }
        }

        /// <summary>
        /// 获取或设置指示应用程序初始化。
        /// </summary>
        public bool IsAppInitialize
        {
            get
            {
                return _isAppInitialize;
            }

            set
            {
                // Starts true and is set false once a project is created or opened; nothing in
                // this class sets it back to true.
                this._isAppInitialize = value;
                this.RaisePropertyChanged("IsAppInitialize");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether motion button is enable.
        /// </summary>
        public bool IsButtonEnable
        {
            get
            {
                return this._isButtonEnable;
            }

            set
            {
                // Becomes true after NewProject or a successful OpenProjectFile; from then on
                // NewProject, OpenProject, ExecuteRecentFile and ClosingMethod first ask whether
                // to save the current project.
                this._isButtonEnable = value;
                this.RaisePropertyChanged("IsButtonEnable");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsEngineerMode button is enable.
        /// </summary>
        public bool IsEngineerMode
        {
            get
            {
                return this._isEngineerMode;
            }

            set
            {
                // Set true only after the login dialog returns true in EngineerModeMethod; nothing
                // in this class clears it again.
                this._isEngineerMode = value;
                this.RaisePropertyChanged("IsEngineerMode");
            }
        }

        /// <summary>
        /// 获取或设置是否显示编辑图片。
        /// </summary>
        public bool IsImageEditDisplay
        {
            get
            {
                return this._isImageEditDisplay;
            }

            set
            {
                // IsImageEditDisplay and IsSegmentEditDisplay are switched together by
                // ListTabControlSelectedEvent, so at most one of the two editors is shown.
                this._isImageEditDisplay = value;
                this.RaisePropertyChanged("IsImageEditDisplay");
            }
        }

        /// <summary>
        /// 获取或设置是否要编辑部分显示。
        /// </summary>
        public bool IsSegmentEditDisplay
        {
            get
            {
                return this._isSegmentEditDisplay;
            }

            set
            {
                this._isSegmentEditDisplay = value;
                this.RaisePropertyChanged("IsSegmentEditDisplay");
            }
        }

        /// <summary>
        /// Gets the program exit command.
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                // Each command is built on its first read and cached in its backing field, so
                // bindings that read the property again get the same instance.
                return this._exitCommand ?? (this._exitCommand = new RelayCommand(this.ExitMethod));
            }
        }

        /// <summary>
        /// 取得程式歷史紀錄指令。
        /// </summary>
        public ICommand HistoryCommand
        {
            get
            {
                // The history and about dialogs are delegated entirely to the dialog service with
                // this view model as owner.
                return this._historyCommand ?? (this._historyCommand = new RelayCommand(this.HistoryDialog));
            }
        }

        /// <summary>
        /// 取得Q-LCD關於視窗的命令。
        /// </summary>
        public ICommand AboutCommand
        {
            get
            {
                return this._aboutCommand ?? (this._aboutCommand = new RelayCommand(this.AboutDialog));
            }
        }

        /// <summary>
        ///     取得檢查更新指令。
        /// </summary>
        public ICommand CheckForUpdatesCommand
        {
            get
            {
                return this._checkForUpdatesCommand ?? (this._checkForUpdatesCommand = new RelayCommand(this.CheckForUpdates));
            }
        }

        /// <summary>
        /// 取得新專案命令。
        /// </summary>
        public ICommand NewProjectCommad
        {
            get
            {
                return this._newProjectCommad ?? (this._newProjectCommad = new RelayCommand(this.NewProject));
            }
        }

        /// <summary>
        /// 取得開啟專案指令。
        /// </summary>
        public ICommand OpenProjectCommand
        {
            get
            {
                return this._openProjectCommand ?? (this._openProjectCommand = new RelayCommand(this.OpenProject));
            }
        }

        /// <summary>
        /// 取得儲存指令。
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return this._saveCommand ?? (this._saveCommand = new RelayCommand(this.SaveProject));
            }
        }

        /// <summary>
        /// 取得另存新檔指令。
        /// </summary>
        public ICommand SaveAsCommand
        {
            get
            {
                return this._saveAsCommand ?? (this._saveAsCommand = new RelayCommand(this.SaveAsProject));
            }
        }

        /// <summary>
        /// 取得模擬器模式指令。
        /// </summary>
        public ICommand SimulatorModeCommand
        {
            get
            {
                return this._simulatorModeCommand ?? (this._simulatorModeCommand = new RelayCommand(this.SelectSimulatorMode));
            }
        }

        /// <summary>
        /// 取得關閉命令。
        /// </summary>
        public ICommand ClosingCommand
        {
            get
            {
                // Unlike the other commands, ClosingCommand creates a new RelayCommand on every
                // read and keeps no cached instance.
                return new RelayCommand(this.ClosingMethod);
            }
        }

        /// <summary>
        /// 最近檔案的指令。
        /// </summary>
        public ICommand RecentFileCommand
        {
            get
            {
                // The command receives the clicked MenuItem, whose Header holds the project path
                // written by AddRecentProject or InitializeRecentProjects.
                return this._recentFileCommand ?? (this._recentFileCommand = new RelayCommand<MenuItem>(this.ExecuteRecentFile));
            }
        }

        /// <summary>
        /// 取得 Ny8L 編譯器指令。
        /// </summary>
        public ICommand BuildNy8LCommand
        {
            get
            {
                return this._buildNy8LCommand ?? (this._buildNy8LCommand = new RelayCommand(this.BuildNy8LClick));
            }
        }

        /// <summary>
        /// 取得工程師模式指令。
        /// </summary>
        public ICommand EngineerModeCommand
        {
            get
            {
                return this._engineerModeCommand ?? (this._engineerModeCommand = new RelayCommand(this.EngineerModeMethod));
            }
        }

        /// <summary>
        /// 取得軟體模擬器指令。
        /// </summary>
        public ICommand SoftwareSimulatorCommand
        {
            get
            {
                return this._softwareSimulatorCommand ?? (this._softwareSimulatorCommand = new RelayCommand(this.SoftwareSimulator));
            }
        }

        /// <summary>
        /// Gets the command that opens the simulator driven by the external simulator's pipe.
        /// </summary>
        public ICommand NamePipeSimulatorCommand
        {
            get
            {
                return this._namePipeSimulatorCommand ?? (this._namePipeSimulatorCommand = new RelayCommand(this.NamePipeSimulator));
            }
        }

        /// <summary>
        ///  取得清單TabControl選擇命令。
        /// </summary>
        public ICommand ListTabControlSelectedCommand
        {
            get
            {
                return this._listTabControlSelectedCommand ?? (this._listTabControlSelectedCommand = new RelayCommand<SelectionChangedEventArgs>(this.ListTabControlSelectedEvent));
            }
        }

        /// <summary>
        ///  選擇標籤
        /// </summary>
        /// <param name="e">The e.</param>
        private void ListTabControlSelectedEvent(SelectionChangedEventArgs e)
        {
            //getting items from tabcontrol source
            var source = e.Source as TabControl;
            // SelectionChanged is a bubbling routed event, so it can also arrive from a selector
            // nested inside a tab; only events whose source is a TabControl with a TabItem
            // selected go on.
            if (source == null) return;

            if (!(source.SelectedItem is TabItem selectedTab)) return;

            // The IconList tab shows the segment editor and moves the main tab from index 0 to 1,
            // keeping any other index. The ImageList tab does the reverse, moving index 1 to 0. A
            // tab with any other name hides both editors and leaves the index alone.
            if (selectedTab.Name == "IconList")
            {
                this.IsImageEditDisplay = false;
                this.IsSegmentEditDisplay = true;
                this.TabControlSelectIndex = TabControlSelectIndex == 0 ? 1 : TabControlSelectIndex;
            }
            else if (selectedTab.Name == "ImageList")
            {
                this.IsSegmentEditDisplay = false;
                this.IsImageEditDisplay = true;
                this.TabControlSelectIndex = TabControlSelectIndex == 1 ? 0 : TabControlSelectIndex;
            }
            else
            {
                this.IsSegmentEditDisplay = false;
                this.IsImageEditDisplay = false;
            }
        }
        /// <summary>
        /// 取得複製按鈕指令。
        /// </summary>
        public ICommand CopyButtonCommand
        {
            get
            {
                // Copy and paste are not carried out here: the request goes to the data service
                // with this view model as sender and a tag string, and this class keeps no
                // clipboard state of its own.
                return this._copyButtonCommand ?? (this._copyButtonCommand = new RelayCommand(this.CopyClick));
            }
        }

        /// <summary>
        /// 複製按鈕點擊方法。
        /// </summary>
        private void CopyClick()
        {
            ((DataService)this.DataService)?.SendCopyInfo(this, "CopyClick");
        }

        /// <summary>
        /// Gets the paste button command.
        /// </summary>
        public ICommand PasteButtonCommand
        {
            get
            {
                return this._pasteButtonCommand ?? (this._pasteButtonCommand = new RelayCommand(this.PasteClick));
            }
        }

        /// <summary>
        /// 貼上按鈕點擊方法。
        /// </summary>
        private void PasteClick()
        {
            (this.DataService as DataService)?.SendPasteInfo(this, "PasteClick");
        }

        /// <summary>
        /// 取得復原按鈕命令。
        /// </summary>
        public ICommand UndoBtnCommand
        {
            get
            {
                // Undo is bracketed by SendUndoing and SendUndoed, so listeners see the manager
                // before and after the change. The CanExecute predicate keeps the button disabled
                // unless the manager exists, reports CanUndo, and circuit mode is off.
                return this._undoBtnCommand ?? (this._undoBtnCommand = new RelayCommand(() =>
                {
                    ((DataService)this.DataService)?.SendUndoing(this, this.UndoRedoManager);
                    this.UndoRedoManager.Undo();
                    ((DataService)this.DataService)?.SendUndoed(this, this.UndoRedoManager);
                }, () =>
                {
                    return this.UndoRedoManager?.CanUndo == true && this.IsCircuitModel == false;
                }));
            }
        }

        /// <summary>
        /// 取得復原按鈕指令。
        /// </summary>
        public ICommand RedoBtnCommand
        {
            get
            {
                // Redo mirrors undo: SendRedoing, then Redo, then SendRedoed, and the button is
                // enabled only when CanRedo is true and circuit mode is off.
                return this._redoBtnCommand ?? (this._redoBtnCommand = new RelayCommand(
                    () =>
                    {
                        ((DataService)this.DataService)?.SendRedoing(this, this.UndoRedoManager);
                        this.UndoRedoManager.Redo();
                        ((DataService)this.DataService)?.SendRedoed(this, this.UndoRedoManager);
                    }, () =>
                    {
                        return this.UndoRedoManager?.CanRedo == true && this.IsCircuitModel == false;
                    }));
            }
        }

        /// <summary>
        /// 取得 Ctrl + z 鍵。
        /// </summary>
        public ICommand KeyCtrlZCommand
        {
            get
            {
                return this._keyCtrlZCommand ?? (this._keyCtrlZCommand = new RelayCommand(() =>
                {
                    // The keyboard commands have no CanExecute predicate, so the same two
                    // conditions the Undo button uses are tested inside the handler, and the key
                    // press does nothing when either one fails.
                    if (this.UndoRedoManager?.CanUndo != true)
                    {
                        return;
                    }

                    if (this.IsCircuitModel)
                    {
                        return;
                    }

                    ((DataService)this.DataService)?.SendUndoing(this, this.UndoRedoManager);
                    this.UndoRedoManager.Undo();
                    ((DataService)this.DataService)?.SendUndoed(this, this.UndoRedoManager);
                }));
            }
        }

        /// <summary>
        /// 取得 Ctrl + Y 鍵。
        /// </summary>
        public ICommand KeyCtrlYCommand
        {
            get
            {
                return this._keyCtrlYCommand ?? (this._keyCtrlYCommand = new RelayCommand(() =>
                {
                    // Ctrl+Y applies the same two guards as the Redo button before sending the
                    // redo notifications.
                    if (this.UndoRedoManager?.CanRedo != true)
                    {
                        return;
                    }

                    if (this.IsCircuitModel)
                    {
                        return;
                    }

                    ((DataService)this.DataService)?.SendRedoing(this, this.UndoRedoManager);
                    this.UndoRedoManager.Redo();
                    ((DataService)this.DataService)?.SendRedoed(this, this.UndoRedoManager);
                }));
            }
        }

        /// <summary>
        /// 軟體模擬器
        /// </summary>
        private void SoftwareSimulator()
        {
            // Runs a built-in demo instead of the current project: the embedded resource bytes are
            // written to a file beside the executable, loaded into a separate DataService, and
            // shown in a modal simulator dialog. The main project and its service are not touched.
            var tempFile = Q_LCD.Properties.Resources.IconGameDemo;
            var curApp = System.Windows.Application.Current.Dispatcher;
            var tempFilePath = AppDomain.CurrentDomain.BaseDirectory + @"/IconGameDemo";

            // WriteAllBytes replaces any copy of the demo file that an earlier run left at the
            // same path.
            File.WriteAllBytes(tempFilePath, tempFile);

            //開啟demo，設定到dataservice。
            var demoDataService = new DataService();
            demoDataService.OpenProjectFile(tempFilePath);

            //初始化
            var viewModel = new IconSimulatorDialogViewModel(demoDataService);
            // ShowDialog blocks until the simulator window closes, which is why the temporary file
            // can be deleted immediately afterwards.
            this.DialogService.ShowDialog<IconSimulatorDialog>(this, viewModel, isSettingOwner: true);

            //刪除
            try
            {
                // A failed delete is absorbed and leaves the file in place; the next run
                // overwrites it.
                File.Delete(tempFilePath);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
        }

        /// <summary>
        /// Opens the simulator on the current project, its segments lit by the RAM image that the
        /// external simulator sends over the pipe; the menu item stays disabled while it is open.
        /// </summary>
        private void NamePipeSimulator()
        {
            // Disables the menu item before the window opens because the window is non-modal and
            // this flag is what prevents a second instance. Matrix projects get a freshly
            // generated data service sized by ComCount and SegCount; every other mode, or a null
            // project, uses the main data service.
            this.IsSimulatorEnable = false;
            var project = this.DataService.GetProject();
            var dataService = project != null && project.Mode == Q_LCD.Core.Enum.LcdMode.Matrix
                ? MartixSimulatorAutogen(project.ComCount, project.SegCount)
                : this.DataService;
            // The dialog view model is handed a new pipe client, which the window uses to receive
            // segment state from the external simulator.
            var viewModel = new IconSimulatorDialogViewModel(dataService, new Quaneno.Qlcd.WCFService.NamePipeClient());
            this.IconSimulatorDialogViewModel = viewModel;
            // Clearing IconSimulatorDialogViewModel on close stops NewProject and OpenProjectFile
            // from calling ExitBtnEvent on a window that is already gone.
            viewModel.ClosedWindowEvent += (o, e) =>
            {
                this.IsSimulatorEnable = true;
                this.IconSimulatorDialogViewModel = null;
            };
            this.DialogService.Show<IconSimulatorDialog>(this, viewModel);
        }

        /// <summary>
        /// Nys the L ice device connected.
        /// </summary>
        /// <param name="sender">The send.</param>
        /// <param name="isConnected">is ice connected.</param>
        private void UsbDeviceService_Ny8LIceConnected(object sender, bool isConnected)
        {
            // Copies the reported connection state into DriverConnected so bindings on the
            // connection indicator update.
            this.DriverConnected = isConnected;
        }

        /// <summary>
        /// 工程師模式
        /// </summary>
        private void EngineerModeMethod()
        {
            // Only a dialog result of true turns engineer mode on; false, or null from a login
            // window closed without a result, leaves the flag as it was.
            LoginViewModel viewModel = new LoginViewModel();

            bool? dialogResult = this.DialogService.ShowDialog<LoginWindow>(this, viewModel, isSettingOwner: true);
            if (dialogResult != true)
            {
                return;
            }

            this.IsEngineerMode = true;
        }

        /// <summary>
        /// 退出按鈕方法。
        /// </summary>
        private void ExitMethod()
        {
            // Asks the WPF application to shut down; this method makes no save check of its own.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// 歷史命令。
        /// </summary>
        private void HistoryDialog()
        {
            // The dialog service builds and shows the history window with this view model as
            // owner.
            this.DialogService.ShowHistoryDialog(this);
        }

        /// <summary>
        /// 關於命令。
        /// </summary>
        private void AboutDialog()
        {
            // The about window is likewise built by the dialog service.
            this.DialogService.ShowAboutDialog(this);
        }

        /// <summary>
        /// 檢查更新方法。
        /// </summary>
        private void CheckForUpdates()
        {
            // The application name passed to the updater is the product label joined with this
            // version text, so editing the constant changes what the updater is told.
            const string Version = "1.13 [Build: 220630.00]";

            var ApName = "Q-LCD " + Version;

            // When no update tool is registered the command does nothing. Otherwise the tool is
            // started with CheckForUpdates set, and WaitForExit blocks the calling thread, the UI
            // thread when run as a command, until the tool exits.
            IToolInfo toolInfo = ToolInfoManager.GetInfo(ToolId.AutoUpdate);
            if (toolInfo == null)
            {
                return;
            }

            var parameter = new AutoUpdateInvokeParameter(ApName, null) { CheckForUpdates = true };

            toolInfo.Invoke(parameter);
            toolInfo.WaitForExit();
        }

        /// <summary>
        /// 新專案法。
        /// </summary>
        private void NewProject()
        {
            // With a project already loaded the user may save, discard or cancel; cancelling, or a
            // save that fails, stops here. Before any project is loaded no prompt appears.
            if (this.IsButtonEnable && !this.IsChangeProject(MessageBoxButton.YesNoCancel))
            {
                return;
            }

            // Any open simulator window is shut through its exit handler before the project data
            // is reset.
            this.IconSimulatorDialogViewModel?.ExitBtnEvent();

            // The existing project object is reset in place rather than replaced. The com
            // direction becomes up-to-down and the seg direction left-to-right, which gives no
            // flip in GetScaleTransform, and the mode becomes icon based. ComCount and SegCount
            // fall back to 12 and 64 only when they are zero, so a new project keeps the previous
            // counts otherwise.
            var project = this.DataService.GetProject();
            project.ClientName = string.Empty;
            project.FilePath = string.Empty;
            project.ComDirection = Q_LCD.Core.Enum.DirectionType.UpToDown;
            project.SegDirection = Q_LCD.Core.Enum.DirectionType.LeftToRight;
            project.Mode = Q_LCD.Core.Enum.LcdMode.IconBased;
            if (project.ComCount == 0) project.ComCount = 12;
            if (project.SegCount == 0) project.SegCount = 64;
            // ClearAllData empties the service's data, the tabs move to main index 0 and list
            // index 1, and the undo history is cleared so nothing can undo back into the previous
            // project.
            this.DataService.ClearAllData();
            this.IsAppInitialize = false;
            this.IsButtonEnable = true;
            this.TabControlSelectIndex = 0;
            this.TabControlListSelectIndex = 1;
            this.UndoRedoManager.ClearAll();

            // SendProjectChanged is reached only when the service is the concrete DataService, the
            // same type the dirty check casts to.
            var dataService = this.DataService as DataService;
            ((DataService)this.DataService)?.IconDataBaseDirtyCheck();
            if (dataService == null) return;
            dataService.SendProjectChanged(this, "NewProject");
        }

        /// <summary>
        /// 打開方案方法。
        /// </summary>
        private void OpenProject()
        {
            try
            {
                // Applies the same save-or-cancel gate as NewProject before showing the open
                // dialog.
                if (this.IsButtonEnable && !this.IsChangeProject(MessageBoxButton.YesNoCancel))
                {
                    return;
                }

                // Single-file open dialog limited to .lcdprj; on cancel the current project is
                // left as it is.
                var openMessage = new OpenFileMessage("Project File (*.lcdprj)|*.lcdprj", false);
                this.DialogService.OpenFileDialog(this, openMessage, null);
                if (openMessage.IsCancel)
                {
                    return;
                }

                // Only the first returned path is used.
                var projectPath = openMessage.FilePath[0];

                // OpenProjectFile reports its own failures with an error box; any other exception
                // raised in this method is absorbed by the empty catch below.
                this.OpenProjectFile(projectPath);
            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// 開啟程式檔案，成功回傳true
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="isAppOpen">專案是否在app運行時開啟，用來初始化viewmodel的屬性視窗</param>
        public bool OpenProjectFile(string filePath, bool isAppOpen = false)
        {
            try
            {
                // Any open simulator is shut first, then the service loads the file. The path
                // joins the recent list only after the load succeeds, because an exception from
                // the service jumps straight to the catch.
                this.IconSimulatorDialogViewModel?.ExitBtnEvent();
                this.DataService.OpenProjectFile(filePath);
                this.AddRecentProject(filePath);
                this.IsAppInitialize = false;
                this.IsButtonEnable = true;

                var project = this.DataService.GetProject();
                // Raising Mode by hand refreshes mode-dependent bindings even when the loaded
                // project has the same mode value as before.
                project.RaisePropertyChanged("Mode");
                if (!isAppOpen)
                {
                    // Picks the main tab by mode: icon based opens index 2, a mode whose numeric
                    // value is 0 opens index 3, and every other mode opens index 0. Callers that
                    // pass isAppOpen skip this and keep the current tab.
                    this.TabControlSelectIndex = (project.Mode == Q_LCD.Core.Enum.LcdMode.IconBased ? 2 : (int)project.Mode == 0 ? 3 : 0);
                }
                this.TabControlListSelectIndex = 1;

                var dataService = this.DataService as DataService;
                // Listeners hear about the new project before the dirty state is rechecked, and
                // true is returned only after all of these steps ran.
                dataService?.SendProjectChanged(this, "OpenProject");
                ((DataService)this.DataService)?.IconDataBaseDirtyCheck();

                return true;
            }
            catch (Exception)
            {
                // Any failure, in the service load or in a later step, shows the dictionary
                // message formatted with the product name and returns false.
                var message = string.Format(MessageDictionary.GetMessage(4), "Q-LCD");
                this.DialogService.ShowErrorMessage(this, message, "Q-LCD");
                return false;
            }
        }

        /// <summary>
        /// 儲存方案方法。
        /// </summary>
        private void SaveProject()
        {
            // A project that has never been saved has no FilePath, so Save falls through to Save
            // As and its dialog.
            LcdProjectModel project = this.DataService.GetProject();
            if (string.IsNullOrEmpty(project.FilePath))
            {
                this.SaveAsProject();
                return;
            }

            try
            {
                // Saving to the known path moves it into the recent list and rechecks the dirty
                // state.
                this.DataService.SaveProjectFile(project.FilePath);
                this.AddRecentProject(project.FilePath);
                ((DataService)this.DataService)?.IconDataBaseDirtyCheck();

            }
            catch (Exception ex)
            {
                // The flag is set only here and in SaveAsProject, and IsChangeProject clears it
                // before saving, so it records just the most recent attempt.
                this._saveFailed = true;
                this.DialogService.ShowErrorMessage(this, ex.Message, "Q-LCD");
            }
        }

        /// <summary>
        /// 另存專案方法。
        /// </summary>
        private void SaveAsProject()
        {
            // The dialog suggests Default.lcdprj with the .lcdprj filter. On cancel nothing is
            // saved and _saveFailed stays false, so IsChangeProject treats a cancelled Save As as
            // a completed save.
            var saveMessage = new SaveFileMessage("Default.lcdprj", "Project File (*.lcdprj)|*.lcdprj", string.Empty);
            this.DialogService.SaveFileDialog(this, saveMessage, null);
            if (saveMessage.IsCancel)
            {
                return;
            }

            var path = saveMessage.FilePath[0];

            try
            {
                // A successful save adds the chosen path to the recent list and rechecks the dirty
                // state.
                this.DataService.SaveProjectFile(path);
                this.AddRecentProject(path);
                ((DataService)this.DataService)?.IconDataBaseDirtyCheck();
            }
            catch (Exception ex)
            {
                this._saveFailed = true;
                this.DialogService.ShowErrorMessage(this, ex.Message, "Q-LCD");
            }
        }

        /// <summary>
        /// 選擇模擬器模式。
        /// </summary>
        private void SelectSimulatorMode()
        {
            try
            {
                // Lets the user pick a .bin file to download; the method returns early only when
                // the dialog reports cancel and also gives no path.
                var openMessage = new OpenFileMessage("Bin File (*.bin)|*.bin", false);
                this.DialogService.OpenFileDialog(this, openMessage, null);
                if (openMessage.IsCancel && openMessage.FilePath == null)
                {
                    return;
                }

                // Removing before adding means that when an earlier run left this handler
                // attached, one subscription from this view model remains rather than two.
                this.UsbDeviceService.Ny8LIceDevice.ProgressValueChanged -= this.Ny8LIceDevice_ProgressValueChanged;
                this.UsbDeviceService.Ny8LIceDevice.ProgressValueChanged += this.Ny8LIceDevice_ProgressValueChanged;
                // The worker downloads the chosen file while the progress window is shown modally.
                // ShowDialog returns once RunWorkerCompleted closes that window, so the lines
                // after it run with DownloadResult already set.
                var viewModel = new ProcessWindowViewModel(true, false) { DisplayString = "Downloading ... " };
                this.ProcessWindowViewModel = viewModel;
                this.DownLoadBackgroundWorker = new BackgroundWorker() { WorkerReportsProgress = true };
                this.DownLoadBackgroundWorker.DoWork += this.DownLoadBackgroundWorker_DoWork;
                this.DownLoadBackgroundWorker.RunWorkerCompleted += this.DownLoadBackgroundWorker_RunWorkerCompleted;
                this.DownLoadBackgroundWorker.RunWorkerAsync(openMessage.FilePath[0]);
                this.DialogService.ShowDialog<ProcessWindow>(this, viewModel, isSettingOwner: true);
                // After the dialog the window model, the worker and the progress subscription are
                // released, so later progress reports are dropped.
                this.ProcessWindowViewModel = null;
                this.DownLoadBackgroundWorker = null;
                this.UsbDeviceService.Ny8LIceDevice.ProgressValueChanged -= this.Ny8LIceDevice_ProgressValueChanged;

                // A missing result, from a worker error or a result that is not a DeviceResult,
                // shows a fixed error text; an unsuccessful result shows its Messages, or an empty
                // string when they are null. DownloadResult is reset on both branches so the next
                // run starts clean.
                if (this.DownloadResult?.Success != true)
                {
                    var mesage = this.DownloadResult == null ? "Download fault!" : DownloadResult.Messages ?? "";
                    this.DialogService.ShowErrorMessage(this, mesage, "Q-LCD");
                    this.DownloadResult = null;
                    return;
                }

                this.DownloadResult = null;

                // A successful download still opens no simulator when the device now reports
                // Undetected.
                if (this.UsbDeviceService.Ny8LIceDevice.Status == DeviceStatus.Undetected)
                {
                    return;
                }

                // From here the flow matches NamePipeSimulator, except that the dialog view model
                // receives the USB device service instead of a pipe client.
                this.IsSimulatorEnable = false;
                var project = this.DataService.GetProject();
                var dataService = (IDataService)this.DataService;
                if (project != null && project.Mode == Q_LCD.Core.Enum.LcdMode.Matrix)
                {
                    var com = project.ComCount;
                    var seg = project.SegCount;
                    dataService = MartixSimulatorAutogen(com, seg);
                }

                var dwviewModel = new IconSimulatorDialogViewModel(dataService, UsbDeviceService);
                this.IconSimulatorDialogViewModel = dwviewModel;
                dwviewModel.ClosedWindowEvent += (o, e) =>
                {
                    this.IsSimulatorEnable = true;
                    this.IconSimulatorDialogViewModel = null;
                };
                this.DialogService.Show<IconSimulatorDialog>(this, dwviewModel);
            }
            catch (System.Exception e)
            {
                // Any exception resets the download result and re-enables the simulator menu, and
                // no message is shown.
                DownloadResult = null;
                this.IsSimulatorEnable = true;
            }
        }

        /// <summary>
        /// Motrixs the simulator autogen.
        /// </summary>
        /// <returns></returns>
        public DataService MartixSimulatorAutogen(int com, int seg)
        {
            // Builds a separate DataService whose simulator model is a full com by seg matrix, so
            // a matrix project can be simulated without icon layouts. Each cell is 15 units
            // square: 12 coms and 64 segs give a 960 x 180 panel and a 956 x 176 matrix control, 4
            // units smaller in each direction.
            var seN = seg;
            var coN = com;
            var dataService = new DataService();
            IconBaseSimulatorModel data = dataService.GetIconBaseSimulatoModel();
            // Initialize takes seg first and com second, the reverse of this method's parameter
            // order.
            data.Initialize(seN, coN);

            var talbe = data.ComSegTable;
            data.PanelWidth = seN * 15;
            data.PanelHeight = coN * 15;
            MatrixSegmentModel pad = new MatrixSegmentModel()
            {
                RowCount = coN,
                ColumnCount = seN,
                Width = data.PanelWidth - 4,
                Height = data.PanelHeight - 4
            };

            // The pad becomes the view's DataContext before the loop. Each path model is keyed by
            // row and column and linked to the step at ComSegTable[column].Sentence[row], so the
            // table is indexed by seg column first and com row second; every linked step is marked
            // used.
            MatrixSegment view = new MatrixSegment() { DataContext = pad };
            foreach (var tr in pad.PathModels)
            {
                int r = tr.Key.Item1;
                int c = tr.Key.Item2;
                PathSegmentModel path = tr.Value;
                IconComSegStepModel step = talbe[c].Sentence[r];
                step.IsUsed = true;
                path.ComSegModel = step;

            }
            // The matrix control is the one element this method adds to the simulator model.
            data.Elements.Add(view);


            return dataService;

        }
        /// <summary>
        /// Handles the RunWorkerCompleted event of the backgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs" /> instance containing the event data.</param>
        private void DownLoadBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork ends; a thrown error yields a null result, which
            // SelectSimulatorMode reports as a failed download. Closing the progress view model
            // ends the modal ShowDialog there.
            this.DownLoadBackgroundWorker.Dispose();
            var result = e.Error == null ? e.Result as DeviceResult : null;
            this.DownloadResult = result;
            this.ProcessWindowViewModel.Close();
        }

        /// <summary>
        /// Handles the DoWork event of the backgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        private void DownLoadBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Both cultures are forced to en-US on the worker thread, so culture-dependent
            // formatting or text inside the download call does not follow the user's locale.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

            // The path chosen in the open dialog arrives as the worker argument, and the device
            // result goes back through e.Result.
            var result = this.UsbDeviceService.Ny8LDownLoadResult(e.Argument.ToString());

            e.Result = result;
        }

        /// <summary>
        ///  Handles the ProgressValueChanged event of the ice device control.
        /// </summary>
        /// <param name="e"> The <see cref="ProgressEventArgs" /> instance containing the event data</param>
        private void Ny8LIceDevice_ProgressValueChanged(ProgressEventArgs e)
        {
            double value;
            // Progress only moves forward: with the bar at 40 a report of 35 is ignored and a
            // report of 55 sets 55. Reports that arrive while no progress window is open are
            // dropped.
            value = Convert.ToDouble(e.ProgressPercentage);

            if (this.ProcessWindowViewModel == null)
            {
                return;
            }

            if (value < this.ProcessWindowViewModel.Percentage)
            {
                return;
            }

            this.ProcessWindowViewModel.Percentage = value;
        }

        /// <summary>
        /// 關閉方法的程式。
        /// </summary>
        private void ClosingMethod()
        {
            // Without a new or opened project there is nothing to save, so the closing path does
            // nothing.
            if (!this.IsButtonEnable)
            {
                return;
            }

            //uncheck dirtybit
            ((DataService)this.DataService)?.IconDataBaseDirtyCheck();
            //關閉cd操作顯示設定模擬器
            this.IconSimulatorDialogViewModel?.ExitBtnEvent();

            // Offers Yes and No only; Yes saves through SaveProject, including the Save As dialog
            // for a project that has never been saved.
            this.IsChangeProject(MessageBoxButton.YesNo);
        }

        /// <summary>
        /// 如果專案改變詢問使用者否
        /// </summary>
        private bool IsChangeProject(MessageBoxButton button)
        {
            // Shows the dictionary warning with the given buttons. Yes clears _saveFailed, saves,
            // and returns true unless a save catch set the flag again. No returns true so the
            // caller goes on without saving, while Cancel and None return false and stop the
            // caller.
            var warningMsg = MessageDictionary.GetMessage(3);
            var result = this.DialogService.ShowMessageBox(this, warningMsg, "Q-LCD", button, MessageBoxImage.Warning);

            switch (result)
            {
                case MessageBoxResult.Yes:
                    {
                        this._saveFailed = false;
                        this.SaveProject();
                        return !this._saveFailed;
                    }
                case MessageBoxResult.No:
                    return true;
                case MessageBoxResult.Cancel:
                case MessageBoxResult.None:
                    break;
            }
            return false;
        }

        /// <summary>
        /// 執行最近文件。
        /// </summary>
        /// <param name="e"> The e.</param>
        private void ExecuteRecentFile(MenuItem e)
        {
            try
            {
                if (this.IsButtonEnable && !this.IsChangeProject(MessageBoxButton.YesNoCancel))
                {
                    return;
                }

                // The menu header is the stored path; an empty header ends the command after the
                // save prompt has already been answered.
                var projectPath = e.Header.ToString();
                if (string.IsNullOrEmpty(projectPath))
                {
                    return;
                }

                // A file that has vanished since start-up fails inside OpenProjectFile, which
                // shows the error box; the entry stays in the menu.
                this.OpenProjectFile(projectPath);
            }
            catch (System.Exception ex) { var message = ex.Message; }
        }

        /// <summary>
        ///  Q-LCD 單片機編譯器
        /// </summary>
        private void BuildNy8LClick()
        {
            try
            {
                // Saves first so the project has a path. If the project was never saved and Save
                // As is cancelled, FilePath stays empty, Path.ChangeExtension returns the empty
                // string, and the build stops at the next check.
                this.SaveProject();
                var model = this.DataService.GetProject();

                // An empty path means the user declined to choose a target, and the build ends
                // without a message.
                var filePath = this.GetAsmFilePath(model.FilePath, this.DialogService);
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // A false build result also ends without a message; the success message is shown
                // only when both the .s and .h files were written, and exceptions outside
                // BuildCCompiler show a different dictionary message.
                if (!this.BuildCCompiler(filePath))
                {
                    return;
                }


                this.DialogService.ShowInformationMessage(this, MessageDictionary.GetMessage(1), "Q-LCD");
            }
            catch (Exception ex)
            {
                this.DialogService.ShowInformationMessage(this, MessageDictionary.GetMessage(2), "Q-LCD");
            }
        }

        /// <summary>
        ///  Q-LCD 單片機編譯器
        /// </summary>
        /// <param name="filePath"> The file path.</param>
        /// <returns>
        /// The <see cref="bool" />.
        /// </returns>
        internal bool BuildCCompiler(string filePath)
        {
            try
            {
                // Any exception, including a result that is not Ny8LMartixAsmData, is caught below
                // and makes the method return false.
                if (string.IsNullOrEmpty(filePath))
                {
                    return false;
                }

                // Steps, play list and project are read from the data service at the moment of the
                // build, after the save above.
                var steps = this.DataService.GetMartixSteps().ToList();
                var playSentence = this.DataService.GetPlaySentenceList();
                var images = this.DataService.GetImageFiles().ToList();
                var project = this.DataService.GetProject();

                // GetNy8LMatrixConfig does all the conversion; the encoder only receives the
                // finished configuration.
                var config = this.GetNy8LMatrixConfig(project, playSentence, steps);

                var encoder = new Ny8LMatrixEncoder();
                var model = encoder.EncodeToAsm(config) as Ny8LMartixAsmData;

                // The header shares the base name of the source path, so demo.s is paired with
                // demo.h in the same folder.
                var h = Path.ChangeExtension(filePath, ".h");

                File.WriteAllLines(filePath, model.SourceString);
                File.WriteAllLines(h, model.HeaderString);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 取得組合語言程式檔路徑。
        /// </summary>
        /// <param name="projectPath"> The project path.</param>
        /// <param name="service"> The service.</param>
        /// <returns>The file path <see cref="string" />.</returns>
        private string GetAsmFilePath(string projectPath, IDialogService service)
        {
            // Swaps the project extension for .s, so demo.lcdprj becomes demo.s in the same
            // folder. A path that does not exist yet is used as is; an existing file makes the
            // user confirm or change the target in a save dialog opened on that folder, and
            // cancelling returns the empty string.
            var result = Path.ChangeExtension(projectPath, ".s");

            if (!File.Exists(result))
            {
                return result;
            }

            var fileName = Path.GetFileName(result);
            var directory = Path.GetDirectoryName(result);

            var saveMessage = new SaveFileMessage(fileName, "Source File (*.s)|*.s", directory);
            service.SaveFileDialog(this, saveMessage, null);
            if (saveMessage.IsCancel)
            {
                return string.Empty;
            }

            result = saveMessage.FilePath[0];

            return result;
        }

        /// <summary>
        /// 建立 Ny8l 配置設定
        /// </summary>
        /// <param name="projectModel"> The project ModelI.</param>
        /// <param name="playSetnences"> The play Setnences.</param>
        /// <param name="stepModels"> The step ModelsT.</param>
        /// <returns>The config<see cref="Ny8LMatrixConfig" />.</returns>
        private Ny8LMatrixConfig GetNy8LMatrixConfig(LcdProjectModel projectModel, List<MatrixPlaySentence> playSetnences, List<MartixStepModel> stepModels)
        {
            // Collects each sentence the play list refers to once per index, holding that
            // sentence's filtered steps in Order.
            var playlist = playSetnences;
            var project = projectModel;
            var steps = stepModels;

            //圖片資料。
            var images = new Dictionary<int, List<MartixStepModel>>();

            foreach (MatrixPlaySentence element in playlist)
            {
                var index = element.Index;

                if (!images.ContainsKey(index))
                {
                    // Repeated indices in the play list skip this lookup, so a sentence's steps
                    // are gathered once however often it is played.
                    var datas = this.GetSenteceData(index, steps);
                    images.Add(index, datas);
                }
            }

            // 對字典的鍵值進行排序
            var sortedDic = from entry in images orderby entry.Key ascending select entry;

            // Distinct pairs of mirror flag and image are gathered in ascending sentence index and
            // step order. Tuple equality compares both items, so an image used both mirrored and
            // plain yields two entries, and steps without an image add none.
            List<Tuple<bool, ImageDataModel>> imagesModel = new List<Tuple<bool, ImageDataModel>>();

            foreach (var entry in sortedDic)
            {
                var datas = entry.Value;

                foreach (var data in datas)
                {
                    var image = data.Element;

                    //null 圖片     
                    if (image != null)
                    {
                        var model = Tuple.Create(data.Mirror, image);

                        if (!imagesModel.Contains(model))
                        {
                            imagesModel.Add(model);
                        }
                    }
                }
            }

            // The project's com and seg directions decide how every image is flipped before
            // encoding and are also passed to the encoder below.
            var comDirection = project.ComDirection;
            var segDirection = project.SegDirection;

            //除了null的每一個一張的圖片
            var imagesSource = this.ConvetImageSourceData(imagesModel, comDirection, segDirection);

            //詳細各句資訊
            var sentenceDic = new List<Ny8LSentence>();
            // Builds one Ny8LSentence per collected index. Each step gets its encoded effect and
            // the ImageSourceData whose pair matches the step; Picture stays null when the step
            // has no image, as Delay, All0 and All1 steps may.
            foreach (var item in images)
            {
                var index = item.Key;
                var stepsdatas = item.Value;

                List<Ny8LStep> steps2 = new List<Ny8LStep>();

                //步動畫紀錄的資料。
                foreach (var stepsdata in stepsdatas)
                {
                    var img = stepsdata.Element;
                    var effect = this.GetEncodeEffect(stepsdata);
                    ImageSourceData imgSource = null;
                    foreach (var source in imagesSource)
                    {
                        // Matching compares the mirror flag and then the image with ==, whereas
                        // the pairs were collected with Equals; the loop keeps the last matching
                        // source.
                        if (source.Value.Item1 == stepsdata.Mirror && source.Value.Item2 == img)
                        {
                            imgSource = source.Key;
                        }
                    }

                    // A step whose effect type has no encoder mapping carries a null
                    // EffectSetting.
                    var step = new Ny8LStep
                    {
                        EffectSetting = effect,
                        Picture = imgSource
                    };

                    steps2.Add(step);
                }

                var sentence = new Ny8LSentence()
                {
                    Index = index,
                    Steps = steps2
                };

                sentenceDic.Add(sentence);
            }

            //詳細播放列表。
            var playList = new List<Ny8LSentence>();

            //開始撥放列表的字串。
            foreach (var matrixPlaySentence in playlist)
            {
                // The play list may repeat an index, and each occurrence appends the same
                // Ny8LSentence object again. With play indices 2, 1, 2 the PlayList is [s2, s1,
                // s2], while Sentence below is [s1, s2].
                var id = matrixPlaySentence.Index;

                foreach (var item in sentenceDic)
                {
                    if (item.Index == id)
                    {
                        playList.Add(item);
                        break;
                    }
                }
            }

            //動畫。
            var sentences = sentenceDic.OrderBy(data => data.Index).ToList();

            //檔案名稱
            var names = imagesSource.Select(image => image.Key).OrderBy(image => image.Name).ToList();

            // ComIndex and SegIndex take the project's counts, and ImageSorce lists each converted
            // image once, ordered by name, with mirrored copies carrying the _MIRROR suffix.
            var comDirection2 = this.ConvertComSegDirection(comDirection);
            var segDirection2 = this.ConvertComSegDirection(segDirection);

            //共同及段落的方向。
            var config = new Ny8LMatrixConfig()
            {
                ComDirection = comDirection2,
                SegDirection = segDirection2,
                ComIndex = project.ComCount,
                SegIndex = project.SegCount,
                PlayList = playList,
                Sentence = sentences,
                ImageSorce = names,
            };

            return config;
        }

        /// <summary>
        /// 得到效果的設置。
        /// </summary>
        /// <param name="model"> The model.</param>
        /// <returns>回傳編碼效果。</returns>
        private Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L.AbstractEffect GetEncodeEffect(MartixStepModel model)
        {
            // Maps the step's effect type to an encoder effect; a type with no case returns null
            // before any common field is set. Twinkle, Marquee and Flowing read their extra value
            // from EffectSetting cast with as, so a missing or mismatched setting throws, and
            // BuildCCompiler then returns false.
            AbstractEffect result = null;

            switch (model.Effect)
            {
                case Core.Enum.EffectType.Delay:
                    {
                        result = new DelayEffect();
                        break;
                    }
                case Core.Enum.EffectType.Static:
                    {
                        result = new StaticEffect();
                        break;
                    }
                case Core.Enum.EffectType.All0:
                    {
                        result = new All0Effect();
                        break;
                    }
                case Core.Enum.EffectType.All1:
                    {
                        result = new All1Effect();
                        break;
                    }
                case Core.Enum.EffectType.Twinkle:
                    {
                        var setting = model.EffectSetting as TwinkleEffectSetting;
                        var frequency = setting.Frequency;

                        result = new TwinkleEffect()
                        {
                            Frequency = frequency,
                        };
                        break;
                    }
                case Core.Enum.EffectType.Marquee:
                    {
                        var setting = model.EffectSetting as MarqueeEffectSetting;
                        var direction = this.ConvertDirection(setting.MarqueeMode);

                        result = new MarqueeEffect()
                        {
                            MarqueeDirection = direction,
                        };
                        break;
                    }
                case Core.Enum.EffectType.Flowing:
                    {
                        var setting = model.EffectSetting as FlowingEffectSetting;
                        var direction = this.ConvertDirection(setting.FlowingMode);

                        result = new FlowingEffect()
                        {
                            FlowingDirection = direction,
                        };
                        break;
                    }
            }

            if (result == null)
            {
                return null;
            }

            // Every effect built here receives the step's invert and mirror flags, its start X and
            // Y, and its duration.
            result.Invert = model.Invert;
            result.Mirror = model.Mirror;
            result.X = model.StartX;
            result.Y = model.StartY;
            result.Duration = model.Duration;

            return result;
        }

        /// <summary>
        /// 轉換方向。
        /// </summary>
        /// <param name="type"> The type.</param>
        /// <returns>The direction <see cref="DirectionType" />.</returns>
        private DirectionType ConvertDirection(Core.Enum.MarqueeType type)
        {
            // Values other than the three named ones, including LeftToRight, come back as
            // LeftToRight.
            switch (type)
            {
                case Core.Enum.MarqueeType.RightToLeft:
                    {
                        return DirectionType.RightToLeft;
                    }
                case Core.Enum.MarqueeType.DownToUp:
                    {
                        return DirectionType.DownToUp;
                    }
                case Core.Enum.MarqueeType.UpToDown:
                    {
                        return DirectionType.UpToDown;
                    }
            }

            return DirectionType.LeftToRight;
        }

        /// <summary>
        /// 轉換方向。
        /// </summary>
        /// <param name="type"> The type.</param>
        /// <returns>The direction <see cref="DirectionType" />.</returns>
        private DirectionType ConvertDirection(Core.Enum.FlowingType type)
        {
            // Flowing directions map the same way, with LeftToRight as the fallback.
            switch (type)
            {
                case Core.Enum.FlowingType.RightToLeft:
                    {
                        return DirectionType.RightToLeft;
                    }
                case Core.Enum.FlowingType.DownToUp:
                    {
                        return DirectionType.DownToUp;
                    }
                case Core.Enum.FlowingType.UpToDown:
                    {
                        return DirectionType.UpToDown;
                    }
            }

            return DirectionType.LeftToRight;
        }

        /// <summary>
        /// 轉換com seg的方向
        /// </summary>
        /// <param name="type"> The type.</param>
        /// <returns> The direction<see cref="DirectionType" />.
        /// </returns>
        private DirectionType ConvertComSegDirection(Core.Enum.DirectionType type)
        {
            // Converts the project's com or seg direction to the encoder's enum, falling back to
            // LeftToRight as well.
            switch (type)
            {
                case Core.Enum.DirectionType.RightToLeft:
                    {
                        return DirectionType.RightToLeft;
                    }
                case Core.Enum.DirectionType.DownToUp:
                    {
                        return DirectionType.DownToUp;
                    }
                case Core.Enum.DirectionType.UpToDown:
                    {
                        return DirectionType.UpToDown;
                    }
            }

            return DirectionType.LeftToRight;
        }

        // 取得每一個 playsentece 的唯一的 steps
        /// <summary>
        /// Gets the senteceua data.
        /// </summary>
        /// <param name="index"> The index.</param>
        /// <param name="steps"> The steps.</param>
        /// <returns> The unique steps.</returns>
        private List<MartixStepModel> GetSenteceData(int index, IEnumerable<MartixStepModel> steps)
        {
            // Keeps the steps of one sentence and drops any step that needs a picture but has
            // none; only Delay, All0 and All1 may keep a null Element. The removal loop walks a
            // copy so the list can shrink during it, and the result is sorted by Order.
            var result = steps
                .Where(data => data.SentenceIndex == index)
                .ToList();

            // 去除 null 的資料
            foreach (var data in result.ToList())
            {
                if (data.Effect != Core.Enum.EffectType.Delay
                    && data.Effect != Core.Enum.EffectType.All0
                    && data.Effect != Core.Enum.EffectType.All1
                    && data.Element == null)
                {
                    result.Remove(data);
                }
            }

            // 排序
            return result.OrderBy(data => data.Order).ToList();
        }

        // 轉換成圖檔。
        /// <summary>
        /// Convets the image.
        /// </summary>
        /// <param name="imagesModel"> The images Model.</param>
        /// <param name="com"> The com.</param>
        /// <param name="seg"> The seg.</param>
        /// <returns>The images source.</returns>
        private Dictionary<ImageSourceData, Tuple<bool, ImageDataModel>> ConvetImageSourceData(List<Tuple<bool, ImageDataModel>> imagesModel, Core.Enum.DirectionType com, Core.Enum.DirectionType seg)
        {
            // Each pair becomes one ImageSourceData: the bitmap is flipped for the com and seg
            // directions, mirrored horizontally when the pair asks for it, reduced to pure black
            // and white, packed one bit per pixel and inverted. The pair is kept as the value so
            // GetNy8LMatrixConfig can find the source that belongs to a step.
            Dictionary<ImageSourceData, Tuple<bool, ImageDataModel>> result = new Dictionary<Expts.ImageSourceData, System.Tuple<bool, ImageDataModel>>();

            foreach (var item in imagesModel)
            {
                var mirror = item.Item1;
                var model = item.Item2;
                var name = model.Name;

                var source = model.Source;
                var directionImage = this.GetDirectionBitmap(source, com, seg);
                if (mirror)
                {
                    directionImage = this.GetMirrorBitmap(directionImage);
                    // The suffix keeps the mirrored copy's name distinct from the plain copy's,
                    // since both can be in the list.
                    name += "_MIRROR";
                }
                
                // The reader exposes the flipped bitmap's raw bytes and original format, which
                // ConvertToBlackWhite needs.
                ImageFileReader reader = new ImageFileReader(directionImage);
                var pImage = this.ConvertToBlackWhite(reader);
                var height = pImage.PixelHeight;
                var width = pImage.PixelWidth;
                var pixels = this.GetBlackWhitePixels(pImage);
                // The inversion uses the pixel width to locate the padding bits at the end of each
                // packed row.
                var pixelsNegation = this.InvertPixels(pixels, width);

                var imgDataSource = new ImageSourceData(name, width, height, pixelsNegation);

                result.Add(imgDataSource, item);
            }
            return result;
        }

        /// <summary>
        /// 取得方向映像。
        /// </summary>
        /// <param name="source"> The source.</param>
        /// <param name="com"> The com.</param>
        /// <param name="seg"> The seg.</param>
        /// <returns>The <see cref="BitmapSource" />.</returns>
        private BitmapSource GetDirectionBitmap(BitmapSource source, Core.Enum.DirectionType com, Core.Enum.DirectionType seg)
        {
            // 翻轉方向
            var transform = this.GetScaleTransform(com, seg);

            // A TransformedBitmap applies the flip between BeginInit and EndInit, and wrapping it
            // in a WriteableBitmap hands a concrete bitmap to the later pixel reads.
            TransformedBitmap result = new TransformedBitmap();
            result.BeginInit();
            {
                result.Source = source;
                result.Transform = transform;
            }

            result.EndInit();

            return new WriteableBitmap(result);
        }

        /// <summary>
        /// 取得縮放配置。
        /// </summary>
        /// <param name="com"> The com.</param>
        /// <param name="seg"> The seg.</param>
        /// <returns>The <see
        /// cref="ScaleTransform" />.</returns>
        private ScaleTransform GetScaleTransform(Core.Enum.DirectionType com, Core.Enum.DirectionType seg)
        {
            // The com direction sets the vertical flip: LeftToRight or DownToUp give ScaleY -1,
            // while RightToLeft or UpToDown keep 1. The seg direction sets the horizontal flip:
            // RightToLeft or DownToUp give ScaleX -1, while LeftToRight or UpToDown keep 1. The
            // new-project default of com UpToDown and seg LeftToRight therefore flips nothing.
            ScaleTransform result = new ScaleTransform();

            switch (com)
            {
                case Core.Enum.DirectionType.LeftToRight:
                case Core.Enum.DirectionType.DownToUp:
                    {
                        result.ScaleY = -1;
                        break;
                    }
                case Core.Enum.DirectionType.RightToLeft:
                case Core.Enum.DirectionType.UpToDown:
                    {
                        result.ScaleY = 1;
                        break;
                    }
            }

            switch (seg)
            {
                case Core.Enum.DirectionType.RightToLeft:
                case Core.Enum.DirectionType.DownToUp:
                    {
                        result.ScaleX = -1;
                        break;
                    }
                case Core.Enum.DirectionType.LeftToRight:
                case Core.Enum.DirectionType.UpToDown:
                    {
                        result.ScaleX = 1;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// 取得鏡射映像。
        /// </summary>
        /// <param name="source"> The source.</param>
        /// <returns>The source<see
        /// cref="BitmapSource" />. </returns>
        private BitmapSource GetMirrorBitmap(BitmapSource source)
        {
            // ScaleX -1 flips left to right only, and it is applied after the direction flip from
            // GetDirectionBitmap.
            TransformedBitmap result = new TransformedBitmap();
            result.BeginInit();
            {
                result.Source = source;

                ScaleTransform transform = new ScaleTransform() { ScaleX = -1 };

                result.Transform = transform;
            }

            result.EndInit();

            return new WriteableBitmap(result);
        }

        /// <summary>
        /// 轉換為黑白。
        /// </summary>
        /// <param name="imageReader"> The image File.</param>
        /// <returns>The image format.<see cref="BitmapSource" />.</returns>
        private BitmapSource ConvertToBlackWhite(ImageFileReader imageReader)
        {
            // Every pixel that is not exactly opaque black, alpha 255 with red, green and blue 0,
            // is painted opaque white, so grey or semi-transparent black also becomes white. The
            // loop steps by bytes per pixel and reads four consecutive bytes as blue, green, red
            // and alpha.
            var bytes = imageReader.Pixels.ToArray();

            var bitPerByte = imageReader.BitMapSource.Format.BitsPerPixel / 8;
            var height = imageReader.BitMapSource.PixelHeight;
            var width = imageReader.BitMapSource.PixelWidth;
            var dpiX = imageReader.BitMapSource.DpiX;
            var dpiY = imageReader.BitMapSource.DpiY;

            for (var i = 0; i < bytes.Length; i += bitPerByte)
            {
                var color = new System.Windows.Media.Color()
                {
                    B = bytes[i],
                    G = bytes[i + 1],
                    R = bytes[i + 2],
                    A = bytes[i + 3],
                };

                // 判定黑色就不動，留下黑色，其他顏色都設定會白色。
                if (color != System.Windows.Media.Brushes.Black.Color)
                {
                    bytes[i] = byte.MaxValue;
                    bytes[i + 1] = byte.MaxValue;
                    bytes[i + 2] = byte.MaxValue;
                    bytes[i + 3] = byte.MaxValue;
                }
            }

            // The edited bytes are rebuilt with the reader's original format and a stride of bytes
            // per pixel times width, then converted to the 1-bit BlackWhite format.
            var result = BitmapSource.Create(width, height, dpiX, dpiY, imageReader.OriginalFormat, null, bytes, bitPerByte * width);
            var conventedResult = new FormatConvertedBitmap(result, PixelFormats.BlackWhite, null, 0);

            return conventedResult;
        }

        /// <summary>
        /// 取得黑白像素。
        /// </summary>
        /// <param name="bitmapSource"> The bitmap source.</param>
        /// <returns>A Byte[].</returns>
        private byte[] GetBlackWhitePixels(BitmapSource bitmapSource)
        {
            // Blackwhite format
            if (bitmapSource.Format != PixelFormats.BlackWhite)
            {
                // Any other format returns null; ConvertToBlackWhite always delivers BlackWhite,
                // so this caller receives data.
                return null;
            }

            // Rows are packed one bit per pixel and rounded up to whole bytes: a 10-pixel row
            // takes 2 bytes, so a 30-row image needs 60 bytes.
            var rowBytes = (int)Math.Ceiling((double)bitmapSource.PixelWidth / 8);
            var pixels = new byte[bitmapSource.PixelHeight * rowBytes];
            bitmapSource.CopyPixels(pixels, rowBytes, 0);

            return pixels;
        }

        /// <summary>
        /// Inverts the PixelValues.
        /// </summary>
        /// <param name="datas"> The datas.</param>
        /// <param name="width"> The width.</param>
        /// <returns>A Byte[].</returns>
        private byte[] InvertPixels(byte[] datas, int width)
        {
            var datas1 = datas;
            var datas1new = new Byte[datas1.Length];

            // Every byte is inverted and then bit-reversed. In the last byte of a row only width %
            // 8 bits are pixels, so those bits are shifted down, inverted and shifted back, and
            // the padding comes out 0 rather than 1. For width 10, needToEmpty is 6 and a last
            // byte of 0x80 becomes 0x40, then 0x02 after reversal, while a full byte of 0xF0
            // becomes 0x0F, then 0xF0.
            var lastBitNeedToEmpty = width % 8;
            var needToEmpty = 8 - lastBitNeedToEmpty;
            var bytePerRow = (int)Math.Ceiling((double)width / 8);
            for (int i = 0, l = datas1.Length; i < l; i++)
            {
                // A byte ends its row when its one-based position is a multiple of the bytes per
                // row; with 2 bytes per row these are bytes 1, 3, 5 and so on, counting from zero.
                var isLastByteInRow = (i+1) % bytePerRow == 0;


                var s1 = Convert.ToInt32(datas1[i]);

                int s2;

                // When the width is a multiple of 8 there are no padding bits, and every byte
                // takes the plain branch.
                if ((lastBitNeedToEmpty != 0) & isLastByteInRow)
                {
                    s2 = ~(s1 >> needToEmpty) << needToEmpty & 0xFF;
                }
                else
                {
                    s2 = ~s1 & 0xFF;
                }

                int num2 = this.BitReverse(s2);
                datas1new[i] = Convert.ToByte(num2);
            }

            return datas1new;
        }

        /// <summary>
        /// 位反轉。
        /// </summary>
        /// <param name="value"> The value.</param>
        /// <returns>The value<see cref="int" />.</returns>
        private int BitReverse(int value)
        {
            // Reverses the low eight bits, moving bit 0 to bit 7 and so on: 0x01 becomes 0x80 and
            // 0x40 becomes 0x02, and higher input bits are ignored.
            int result = 0x00;
            for (int i = 0; i < 8; i++)
            {
                result = (result << 1) | ((value >> i) & 0x01);
            }
            return result;
        }


        /// <summary>
        /// 新增最近專案。
        /// </summary>
        /// <param name="filePath"> The file path.</param>
        private void AddRecentProject(string filePath)
        {
            // The menu and the stored settings are updated separately. A path not yet in the menu
            // goes to the front; at six entries the last one is dropped first, so the menu never
            // grows past six. A path already listed keeps its position.
            var isExsits = this.RecentProjects.Any(item => item.Header.ToString() == filePath);

            // The settings collection is created on first use when none was stored.
            var systemPaths = Q_LCD.Properties.Settings.Default.RecentProjects ?? (Q_LCD.Properties.Settings.Default.RecentProjects = new System.Collections.Specialized.StringCollection());

            if (!isExsits)
            {
                var item = new MenuItem() { Header = filePath };
                if (this._recentProjects.Count >= RecentProjectsMaxCount)
                {
                    this._recentProjects.RemoveAt(this._recentProjects.Count - 1);
                }

                this._recentProjects.Insert(0, item);
            }

            // A path already stored leaves the settings unchanged and unsaved; otherwise it is
            // inserted at the front, the tail is trimmed to six entries, and the settings are
            // saved.
            if (systemPaths.Contains(filePath))
            {
                return;
            }

            systemPaths.Insert(0, filePath);
            if (systemPaths.Count > RecentProjectsMaxCount)
            {
                while (systemPaths.Count > RecentProjectsMaxCount)
                {
                    systemPaths.RemoveAt(systemPaths.Count - 1);
                }
            }

            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Initializes the recent files.
        /// </summary>
        private void InitializeRecentProjects()
        {
            // Upgrade runs before the stored list is read; with no stored list the menu stays
            // empty.
            Properties.Settings.Default.Upgrade();
            if (Properties.Settings.Default.RecentProjects == null)
            {
                return;
            }

            List<string> needRemovePath = new List<string>();
            // Paths whose files still exist become menu items in stored order. Missing paths are
            // collected and removed after the loop, since removing them while enumerating the
            // collection would throw.
            foreach (string path in Properties.Settings.Default.RecentProjects)
            {
                if (File.Exists(path))
                {
                    var item = new MenuItem() { Header = path };
                    this._recentProjects.Add(item);
                }
                else
                {
                    needRemovePath.Add(path);
                }
            }

            // The settings are saved only when at least one missing path was removed.
            if (needRemovePath.Count <= 0)
            {
                return;
            }

            foreach (var item in needRemovePath)
            {
                Properties.Settings.Default.RecentProjects.Remove(item);
            }

            Properties.Settings.Default.Save();
            return;
        }
    }
}
