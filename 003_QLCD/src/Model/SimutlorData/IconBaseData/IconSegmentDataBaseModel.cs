/*
 * Builds the list of icon controls shown in the icon pool. The constructor fixes the storage
 * folder under the local application-data directory, adds the built-in segment controls, then
 * reads every .ldb and .lcd file in that folder, turns each into a CustomSegment and adds it.
 * Every element passes through Add, which disables hit testing, paints its paths black, attaches a
 * step model to its image segments and swaps in a path style. Del removes a user control from
 * Items and deletes its file only when the file lies directly in the storage folder.
 */
using Q_LCD.Core.Utilities;
using Q_LCD.Model.Image;
using Q_LCD.Model.LdbFile;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor;
using Q_LCD.Service;
using Q_LCD.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Q_LCD.Model.SimutlorData.IconBaseData
{
    /// <summary>
    /// 图标仿真池Model
    /// 
    /// 1.获取预设置图(库控件)和用户创建图标LDB文件路径
    /// 2.载入预设置控件到列表
    /// 3.扫描用户目录，载入用户文件到列表
    /// </summary>
    public class IconSegmentDataBaseModel : GalaSoft.MvvmLight.ObservableObject
    {
        /// <summary>
        /// Backs Items and is created here, so Add can already append to it while the constructor
        /// runs.
        /// </summary>
        private ObservableCollection<FrameworkElement> _items = new ObservableCollection<FrameworkElement>();

        /// <summary>
        /// Ldb存储目录
        /// </summary>
        public string LdbDirPath { get; private set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public IconSegmentDataBaseModel()
        {
            //默认ldb储存的目录
            LdbDirPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Quaneno\\Q-LCD\\IconDataBase";
            //加入指定的图标
            DefaultSegment();
            //加入图标
            var datesOne = GetCustomsInfo();
            // Runs after DefaultSegment, so the built-in controls always come before user files in
            // Items.
            var customsOne = LdbConverToFrameworkElement(datesOne);
            AddCustoms(customsOne);
        }
        /// <summary>
        /// 将得到的文件加入到图标元素列表
        /// </summary>
        /// <param name="customs"></param>
        private void AddCustoms(List<CustomSegment> customs)
        {
            // Each control is added separately. If Add throws, for example from SetImageColor, the
            // exception is dropped, that control stays out of Items, and the remaining controls
            // are still added.
            foreach (var item in customs)
            {
                try
                {
                    this.Add(item);
                }
                catch (Exception ex)
                {
                    var exp = ex.Message;
                }
            }
        }
        /// <summary>
        /// Info转换成UI控件
        /// </summary>
        /// <param name="customsInfo"></param>
        /// <returns></returns>
        public List<CustomSegment> LdbConverToFrameworkElement(Dictionary<string, LdbFileInfo> customsInfo)
        {
            // The dictionary keys (file paths) are not used; only the LdbFileInfo values are
            // converted, in the dictionary's enumeration order.
            var datas = customsInfo;
            var segmentViews = new List<CustomSegment>();
            foreach (var item in datas)
            {
                // A file whose conversion throws is simply left out of the returned list.
                try
                {
                    var value = item.Value;
                    var segment = DataConvertToCustomSegment(value);
                    segmentViews.Add(segment);
                }
                catch (Exception ex)
                {
                    var exp = ex.Message;
                }
            }
            return segmentViews;
        }
        /// <summary>
        /// Info信息转CustomSegment控件
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public CustomSegment DataConvertToCustomSegment(LdbFileInfo info)
        {
            // The control takes the file's name, and its model carries the panel size and the
            // LdbFileInfo itself, which Del later reads for FilePath.
            SegmentService segmentService = new SegmentService();
            var iit = new CustomSegment { Name = info.Name };
            var model = new CustomSegmentModel
            {
                CustomUiElementName = info.Name,
                PanelSource = new PanelSourceModel
                {
                    Width = info.PanelWidth,
                    Height = info.PanelHeight
                },
                Info = info
            };
            iit.DataContext = model;
            //加入图片
            var imageDatas =
                info.ImageDatas.Select(imageData => new ImageDataModel
                { Source = imageData.Source, Name = imageData.Name }).ToList();

            //加入仿真池
            List<IIconSimutlorData> showdata = info.SegmentSource as List<IIconSimutlorData>;
            var container = iit.CustomItemsControl;
            foreach (IIconSimutlorData item in showdata)
            {
                FrameworkElement ui = null;
                // The first two checks are separate ifs and the later ones still run after a
                // match, so when a data object matches several types, the last assignment wins.
                // The AbstractIconSegmentData branch applies only to items that are not
                // PathSegmentData.
                if (item is ImageSegmentData)
                {
                    ui = segmentService.ConverToImageSegment(item, imageDatas, null);
                }
                if (item is UserSegmentData)
                {
                    ui = segmentService.ConvertToUserSegment(item, null);
                }
                if (item is PathSegmentData)
                {
                    ui = segmentService.ConverToSinglePathSegment(item, null);
                }
                else if (item is AbstractIconSegmentData)
                {
                    ui = segmentService.ConvertToPathSegment(item, null);
                }
                // Items that match no type, or whose converter returns null, are not shown.
                if (ui != null)
                {
                    container.Items.Add(ui);
                }
            }
            return iit;
        }
        /// <summary>
        /// 扫描加载用户创建的ldb文件，得到基本图标列表
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, LdbFileInfo> GetCustomsInfo()
        {
            // Keyed by the full file path returned by Directory.GetFiles.
            Dictionary<string, LdbFileInfo> iconDatas = new Dictionary<string, LdbFileInfo>();

            string customFolder = LdbDirPath;

            // A missing folder yields an empty dictionary, so no user icons are loaded and no
            // error is raised.
            if (!System.IO.Directory.Exists(customFolder))
            {
                return iconDatas;
            }


            List<string> fileCustomPath = new List<string>();
            //文件名
            fileCustomPath.AddRange(System.IO.Directory.GetFiles(customFolder, "*.ldb"));
            //文件名
            fileCustomPath.AddRange(System.IO.Directory.GetFiles(customFolder, "*.lcd"));


            foreach (string customFile in fileCustomPath)
            {
                // A new reader is made for each file. A null result is skipped, and anything
                // Reader throws leaves this method, because the loop has no try.
                Q_LCD.Core.LdbFile.LdbFileReader reader = new Q_LCD.Core.LdbFile.LdbFileReader();

                var fileinof = reader.Reader(customFile);

                if (fileinof != null)
                {
                    iconDatas.Add(customFile, fileinof);
                }
            }
            return iconDatas;
        }

        /// <summary>
        /// 元素列表集合
        /// </summary>
        public ObservableCollection<FrameworkElement> Items
        {
            get { return _items; }
            set
            {
                // Replacing the whole collection notifies bindings; changes to the collection's
                // contents are reported by the ObservableCollection itself.
                _items = value;
                this.RaisePropertyChanged("Items");

            }
        }
        /// <summary>
        /// 加入图标到列表
        /// </summary>
        /// <param name="element"></param>
        public void Add(FrameworkElement element)
        {
            //不可点击
            element.IsHitTestVisible = false;
            //初始化文件之前色彩进行设置

            SetPathColor(element, Brushes.Black);
            // Paths are filled black before the image segments get their step model and before the
            // style dictionary is replaced. Only the style swap is guarded, so an exception from
            // the first two steps reaches the caller before the element is added.
            SetImageColor(element);

            try
            {
                ChangeSegmentControlResource(element);
            }
            catch (Exception ex)
            {
                var exp = ex.Message;
            }
            // The element is appended even if the style swap failed.
            Items.Add(element);
        }
        /// <summary>
        /// 删除InCrementDateBase元素，从ObservableCollection和文件删除
        /// </summary>
        /// <param name="element"></param>
        public void Del(FrameworkElement element)
        {
            // Controls without a CustomSegmentModel, such as the built-in ones, return here and
            // are not removed from Items at all.
            var datacontent = element.DataContext as CustomSegmentModel;
            if (datacontent == null)
            {
                return;
            }

            Items.Remove(element);

            try
            {
                string path = LdbDirPath;
                string filePath = datacontent.Info.FilePath;
                // The file's directory is compared with LdbDirPath as exact strings. A file stored
                // elsewhere stays on disk, although its control was already removed from Items.
                if (System.IO.Path.GetDirectoryName(filePath) != path)
                {
                    return;
                }

                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                var exp = ex.Message;
            }
        }

        /// <summary>
        /// 加入指定的分段图标；
        /// </summary>
        private void DefaultSegment()
        {
            // Each built-in control gets its own model with the given width and height; the call
            // order at the end decides their order in Items.
            var sixSegment = new SixSegment { IsHitTestVisible = false };
            var sixModel = new MuiltPathSegmentModel(6, typeof(SixSegment))
            { Width = 14.5, Height = 24.5 };
            sixSegment.DataContext = sixModel;


            var sixDotSegment = new SixDotSegment { IsHitTestVisible = false };
            var sixDotModel = new MuiltPathSegmentModel(7, typeof(SixDotSegment))
            { Width = 19.5, Height = 24.5 };
            sixDotSegment.DataContext = sixDotModel;


            var sevenSegment = new SevenSegment { IsHitTestVisible = false };
            var sevenModel = new MuiltPathSegmentModel(7, typeof(SevenSegment))
            { Width = 14.5, Height = 24.5 };
            sevenSegment.DataContext = sevenModel;


            var sevenDotSegment = new SevenDotSegment { IsHitTestVisible = false };
            var sevenDotModel = new MuiltPathSegmentModel(8, typeof(SevenDotSegment))
            { Width = 19.5, Height = 24.5 };
            sevenDotSegment.DataContext = sevenDotModel;



            var fourteenSegment = new FourteenSegment { IsHitTestVisible = false };
            var fourteenModel = new MuiltPathSegmentModel(14, typeof(FourteenSegment))
            { Width = 16, Height = 25 };
            fourteenSegment.DataContext = fourteenModel;


            var fourteenDotSegment = new FourteenDotSegment { IsHitTestVisible = false };
            var fourteenDotModel = new MuiltPathSegmentModel(15, typeof(FourteenDotSegment))
            { Width = 18, Height = 25 };
            fourteenDotSegment.DataContext = fourteenDotModel;


            var fiveSegmentBattery = new FiveSegmentBattery { IsHitTestVisible = false };
            var fiveBatteryModel = new MuiltPathSegmentModel(5, typeof(FiveSegmentBattery))
            { Width = 24, Height = 15 };
            fiveSegmentBattery.DataContext = fiveBatteryModel;


            var threeSegmentSound = new ThreeSegmentSound { IsHitTestVisible = false };
            var threeSoundModel = new MuiltPathSegmentModel(3, typeof(ThreeSegmentSound))
            { Width = 20, Height = 20 };
            threeSegmentSound.DataContext = threeSoundModel;

            // The matrix control uses a model with a 5-by-5 grid on a 24-by-24 size.
            var matrixSement = new MatrixSegment { IsHitTestVisible = false };
            MatrixSegmentModel matrixModel = new MatrixSegmentModel
            {
                Width = 24,
                Height = 24,
                RowCount = 5,
                ColumnCount = 5
            };
            matrixSement.DataContext = matrixModel;


            this.Add(sixSegment);
            this.Add(sixDotSegment);
            this.Add(sevenSegment);
            this.Add(sevenDotSegment);
            this.Add(fourteenSegment);
            this.Add(fourteenDotSegment);
            this.Add(fiveSegmentBattery);
            this.Add(threeSegmentSound);
            this.Add(matrixSement);
        }

        /// <summary>
        /// 设置图标颜色,设置Path的填充属性
        /// </summary>
        /// <param name="element"></param>
        /// <param name="color"></param>
        private void SetPathColor(FrameworkElement element, Brush color)
        {
            // Every Path that UiHelpers.FindLogicalChildren returns is filled with the given
            // brush, except one named "BackGroudPath".
            var paths = UiHelpers.FindLogicalChildren<System.Windows.Shapes.Path>(element);
            foreach (Path path in paths)
            {
                if (path.Name == "BackGroudPath")
                {
                    continue;
                }
                path.Fill = color;
            }
        }

        public bool IsUse
        {
            get;
            set;
        }
        /// <summary>
        /// 图标仿真池，设置图像可见与显示
        /// </summary>
        /// <param name="element"></param>
        private void SetImageColor(FrameworkElement element)
        {
            // Each ImageSegment gets a fresh step model marked used and played. If its DataContext
            // is not an ImageSegmentModel, the as cast yields null and the assignment throws to
            // Add's caller.
            var imageSegments = UiHelpers.FindLogicalChildren<ImageSegment>(element);

            foreach (var img in imageSegments)
            {
                var element2 = img;
                (element2.DataContext as ImageSegmentModel).ComSegModel
                    = new IconComSegStepModel { IsUsed = true, IsPlayed = true };
            }
        }
        /// <summary>
        /// 设置控件编辑时样式
        /// </summary>
        /// <param name="element"></param>
        private void ChangeSegmentControlResource(FrameworkElement element)
        {
            // A CustomSegment has the style applied to each child that implements
            // IPathSegmentControl; any other element gets it only if it implements the interface
            // itself. The dictionary is loaded again for each matching control.
            if (element is CustomSegment)
            {
                foreach (FrameworkElement item in (element as CustomSegment).CustomItemsControl.Items)
                {
                    if (item is IPathSegmentControl)
                    {
                        ResourceDictionary rd = Application.LoadComponent(new Uri("/Q-LCD;component/Styles/SegmentPathStyleAllFill.xaml", UriKind.Relative)) as ResourceDictionary;
                        // Clearing the merged dictionaries first means repeated calls leave
                        // exactly one style dictionary instead of adding more.
                        item.Resources.MergedDictionaries.Clear();
                        item.Resources.MergedDictionaries.Add(rd);
                    }
                }
            }
            else
            {
                if (element is IPathSegmentControl)
                {
                    ResourceDictionary rd = Application.LoadComponent(new Uri("/Q-LCD;component/Styles/SegmentPathStyleAllFill.xaml", UriKind.Relative)) as ResourceDictionary;
                    element.Resources.MergedDictionaries.Clear();
                    element.Resources.MergedDictionaries.Add(rd);
                }
            }
        }
        /// <summary>
        /// 设置viewbox控件的可见性
        /// </summary>
        /// <param name="element"></param>
        /// <param name="mode"></param>
        private void SetViewBoxVisibility(FrameworkElement element, Visibility mode)
        {
            var viewboxs = UiHelpers.FindLogicalChildren<System.Windows.Controls.Viewbox>(element);
            foreach (Viewbox viewbox in viewboxs)
            {
                // Viewboxes with no name, and the one named "SegmentViewBox", keep their
                // visibility; every other named Viewbox gets the given mode.
                if (viewbox.Name == string.Empty || viewbox.Name == "SegmentViewBox")
                {
                    continue;
                }
                viewbox.Visibility = mode;
            }

        }
    }
}
