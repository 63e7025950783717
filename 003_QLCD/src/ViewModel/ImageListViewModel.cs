/*
 * Backs a WPF list of bitmap images: it adds blank images, deletes, clears, copies, pastes,
 * duplicates, renames, imports from .lcd or .bmp files and exports to .lcd files, all on the
 * collection shared through IDataService. Each change to that collection follows the same order:
 * change ImageDatas, select the new item where there is one, report the added or removed items to
 * the concrete DataService, then push one UndoRedoCollectionModel onto the shared UndoRedoManager.
 * Selection arrives through SelectionChangedCommand, which keeps the ListBox's live SelectedItems
 * list that most CanExecute checks read, and broadcasts the chosen image over the MVVM Light
 * messenger. Pixel helpers turn .lcd XML into a WriteableBitmap and reduce images to black and
 * white.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Quaneno.Qlcd.Image.FileReaderWriter.Image;
using Quaneno.Qlcd.Image.Enum;
using Q_LCD.Core.Enum;
using Q_LCD.Core.Project;
using Q_LCD.Core.Utilities;
using Q_LCD.Dictionary;
using Q_LCD.Model.Image;
using Q_LCD.Model.Message;
using Q_LCD.Model.Project;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Service;
using Q_LCD.View;
using UiHelpers = Q_LCD.Core.Utilities.UiHelpers;
using PixelFormat = System.Windows.Media.PixelFormat;
using System.Xml.Linq;

namespace Q_LCD.ViewModel
{
    /// <summary>
    /// Commands are bound from the view; each public command is built lazily on first read and
    /// reused after that.
    /// </summary>
    public class ImageListViewModel : ViewModelBase
    {
        private ObservableCollection<ImageDataModel> _imageDatas;
        private LcdProjectModel _lcdProjectModel;
        private ImageDataModel _selectedItem;
        /// <summary>
        /// In-process copy buffer filled by CopyImageClick and read by PasteImageClick; it is
        /// separate from the system clipboard.
        /// </summary>
        private BitmapSource _copySource;

        private RelayCommand _addImageCommand;
        private RelayCommand _delImageCommand;
        private RelayCommand _clearAllImageCommand;
        private RelayCommand<SelectionChangedEventArgs> _selectionChangedCommand;
        private RelayCommand<MouseEventArgs> _mouseMoveCommand;
        private RelayCommand<MouseButtonEventArgs> _mouseDoubleClickCommand;
        private RelayCommand _importImageCommand;
        private RelayCommand _exportImageCommand;
        private RelayCommand _copyImageCommand;
        private RelayCommand _pasteImageCommand;
        private RelayCommand _duplicateImageCommand;

        /// <summary>
        /// Takes the image collection, project, DPI and undo manager from the data service, so this
        /// list and other users of the service share one collection instance. New blank images
        /// start at 32 by 32 pixels. The two events are subscribed only when the service is the
        /// concrete DataService type, so other IDataService implementations never drive imports or
        /// circuit mode here.
        /// </summary>
        public ImageListViewModel(IDataService dataService, IDialogService dialogService)
        {
            DataService = dataService;
            DialogService = dialogService;
            ImageDatas = DataService.GetImageFiles();
            LcdProjectModel = DataService.GetProject();
            DpiX = DataService.GetDpiX();
            DpiY = DataService.GetDpiY();
            UndoRedoManager = DataService.GetUndoRedoManager();
            DefaultWidth = 32;
            DefaultHeight = 32;
            if (DataService is DataService temp)
            {
                temp.IsCircuitModeEvent +=
                    Data_IsCircuitModeEvent;
                temp.ImportImageListEvent +=
                    Data_ImportImageListEvent;
            }
        }

        /// <summary>
        /// Runs imports that the data service requests. Any exception is caught and dropped, so a
        /// failure stops only the remaining work inside ImportImageFiles and is not shown to the
        /// user.
        /// </summary>
        private void Data_ImportImageListEvent(object sender, List<string> paths)
        {
            try
            {
                ImportImageFiles(paths);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
            }
        }

        /// <summary>
        /// Stores the circuit-mode flag, which CanDelete and CanClearAll use to block removal while
        /// it is true.
        /// </summary>
        private void Data_IsCircuitModeEvent(object sender, bool isCircuitMode)
        {
            IsCircuitModel = isCircuitMode;
        }
        private UndoRedoManager UndoRedoManager { get; }
        private double DpiX { get; set; }
        private double DpiY { get; set; }
        private int DefaultWidth { get; set; }
        private int DefaultHeight { get; set; }
        private IDataService DataService { get; set; }
        private IDialogService DialogService { get; set; }

        public ObservableCollection<ImageDataModel> ImageDatas
        {
            get { return _imageDatas; }
            set
            {
                _imageDatas = value;
                RaisePropertyChanged(nameof(ImageDatas));
            }
        }

        public LcdProjectModel LcdProjectModel
        {
            get { return _lcdProjectModel; }
            set
            {
                _lcdProjectModel = value;
                RaisePropertyChanged(nameof(LcdProjectModel));
            }
        }

        public ImageDataModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Holds the ListBox's own SelectedItems collection, not a copy, so its contents follow the
        /// view's selection. It is null until the first SelectionChangedCommand runs.
        /// </summary>
        private IList SelectedItems { get; set; }

        private bool IsCircuitModel { get; set; }

        public ICommand AddImageCommand => _addImageCommand ?? (_addImageCommand = new RelayCommand(AddImageClick));
        public ICommand DelImageCommand => _delImageCommand ?? (_delImageCommand = new RelayCommand(DelImageClick, CanDelete));
        public ICommand ClearAllImageCommand => _clearAllImageCommand ?? (_clearAllImageCommand = new RelayCommand(ClearAllImageClick, CanClearAll));
        public ICommand SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(SelectionChangedEvent));
        public ICommand MouseMoveCommand => _mouseMoveCommand ?? (_mouseMoveCommand = new RelayCommand<MouseEventArgs>(MouseMoveEvent));
        public ICommand MouseDoubleClickCommand => _mouseDoubleClickCommand ?? (_mouseDoubleClickCommand = new RelayCommand<MouseButtonEventArgs>(MouseDoubleClickEvent));
        public ICommand ImportImageCommand => _importImageCommand ?? (_importImageCommand = new RelayCommand(ImportImageClick));
        public ICommand ExportImageCommand => _exportImageCommand ?? (_exportImageCommand = new RelayCommand(ExportImageClick, CanExportImage));
        public ICommand CopyImageCommand => _copyImageCommand ?? (_copyImageCommand = new RelayCommand(CopyImageClick, CanCopyImage));
        public ICommand PasteImageCommand => _pasteImageCommand ?? (_pasteImageCommand = new RelayCommand(PasteImageClick, CanPasteImage));
        public ICommand DuplicateImageCommand => _duplicateImageCommand ?? (_duplicateImageCommand = new RelayCommand(DuplicateClick, CanDuplicate));

        /// <summary>
        /// Duplicating needs exactly one selected image, the same rule as CanCopyImage.
        /// </summary>
        private bool CanDuplicate()
        {
            return SelectedItem != null && SelectedItems.Count == 1;
        }

        /// <summary>
        /// Copy then paste, so duplicating also replaces the copy buffer with the duplicated image.
        /// </summary>
        private void DuplicateClick()
        {
            CopyImageClick();
            PasteImageClick();
        }

        private bool CanPasteImage()
        {
            return _copySource != null;
        }

        /// <summary>
        /// Wraps the buffered bitmap in a new WriteableBitmap, so each paste gets its own pixels
        /// and pasting the same buffer twice yields two independent images. The pasted image gets
        /// the next free name (for example P003), not the source's name, and is added, selected,
        /// reported to the data service and recorded as one undoable Add.
        /// </summary>
        private void PasteImageClick()
        {
            if (_copySource == null)
                return;
            var newSource = new WriteableBitmap(_copySource);
            var project = DataService.GetProject();
            var newName = GetImageNewName(project, ImageDatas);

            var copyData = new ImageDataModel
            {
                Source = newSource,
                Name = newName
            };

            ImageDatas.Add(copyData);
            SelectedItem = copyData;
            (DataService as DataService)?.ImagFiles_CollectionChanged(this,
                new List<ImageDataModel> { copyData }, NotifyCollectionChangedAction.Add);
            UndoRedoManager.Add(new UndoRedoCollectionModel<ImageDataModel>(this, ImageDatas,
                new List<ImageDataModel> { copyData }, NotifyCollectionChangedAction.Add, nameof(PasteImageClick)));
        }

        private bool CanCopyImage()
        {
            return SelectedItem is not null && SelectedItems.Count == 1;
        }

        /// <summary>
        /// Takes a WriteableBitmap snapshot of the selected image, so later edits to the original
        /// do not change what is pasted. Focus is cleared after the copy.
        /// </summary>
        private void CopyImageClick()
        {
            if (SelectedItem == null)
                return;
            var copySource = new WriteableBitmap(SelectedItem.Source as BitmapSource);
            _copySource = copySource;
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// In icon-based mode the size limits are the project's SegCount and ComCount, and the
        /// remembered default size is clamped to them. For example, with SegCount 20 and a default
        /// width of 32 the dialog opens at width 20 with a maximum of 20. In any other mode both
        /// limits are 500 and the defaults are left as they are. Cancelling the dialog changes
        /// nothing except the clamped defaults.
        /// </summary>
        private void AddImageClick()
        {
            var lcdProject = DataService.GetProject();
            var maxWidth = lcdProject.Mode == LcdMode.IconBased ? lcdProject.SegCount : 500;
            var maxHeight = lcdProject.Mode == LcdMode.IconBased ? lcdProject.ComCount : 500;
            DefaultWidth = lcdProject.Mode == LcdMode.IconBased ? (DefaultWidth > lcdProject.SegCount ? lcdProject.SegCount : DefaultWidth) :
                DefaultWidth;
            DefaultHeight = lcdProject.Mode == LcdMode.IconBased ? (DefaultHeight > lcdProject.ComCount ? lcdProject.ComCount : DefaultHeight) :
                DefaultHeight;
            var newName = GetImageNewName(lcdProject, ImageDatas);
            var imageSettingViewModel = new ImageSettingViewModel(DataService, DialogService, newName)
            {
                HeightPixels = DefaultHeight,
                WidthPixels = DefaultWidth,
                MaxHeight = maxHeight,
                MaxWidth = maxWidth,
            };

            if (DialogService.ShowDialog<ImageSettingWindow>(this, imageSettingViewModel, true) != true)
                return;

            // heightPixels receives the dialog's WidthPixels and is passed as the bitmap's pixel
            // width, while widthPixels carries HeightPixels as its height. The new bitmap is
            // therefore WidthPixels by HeightPixels, transparent Bgra32 at the shared DPI.
            var heightPixels = imageSettingViewModel.WidthPixels;
            var widthPixels = imageSettingViewModel.HeightPixels;
            ImageDataModel dataModel = new ImageDataModel
            {
                Name = imageSettingViewModel.Name,
                Source = new WriteableBitmap(heightPixels,
                    widthPixels,
                    DpiX, DpiY,
                    System.Windows.Media.PixelFormats.Bgra32,
                    null
                    )
            };
            ImageDatas.Add(dataModel);
            SelectedItem = dataModel;
            // The size just chosen becomes the default for the next added image.
            DefaultWidth = heightPixels;
            DefaultHeight = widthPixels;
            (DataService as DataService)?.ImagFiles_CollectionChanged(this,
                new List<ImageDataModel> { dataModel }, NotifyCollectionChangedAction.Add);
            UndoRedoManager.Add(new UndoRedoCollectionModel<ImageDataModel>(this, ImageDatas,
                new List<ImageDataModel> { dataModel }, NotifyCollectionChangedAction.Add, nameof(AddImageClick)));
        }

        /// <summary>
        /// Deleting is blocked in circuit mode and needs a current SelectedItem. DelImageClick
        /// itself removes everything in SelectedItems.
        /// </summary>
        private bool CanDelete() => !IsCircuitModel && SelectedItem != null;

        private void DelImageClick()
        {
            // The selection is copied to a list first, because removing items from the bound
            // collection changes the ListBox's live selection while the loop runs. The same list
            // later goes to the data service and the undo record.
            var selectedItems = SelectedItems.OfType<ImageDataModel>().ToList();
            foreach (var item in selectedItems)
            {
                ImageDatas.Remove(item);
            }
            // ImageDatas is raised explicitly after the removals, then the whole batch is reported
            // and recorded as a single undoable Remove.
            RaisePropertyChanged(nameof(ImageDatas));
            (DataService as DataService)?.ImagFiles_CollectionChanged(this,
                selectedItems, NotifyCollectionChangedAction.Remove);
            UndoRedoManager.Add(new UndoRedoCollectionModel<ImageDataModel>(this, ImageDatas,
                selectedItems, NotifyCollectionChangedAction.Remove, nameof(DelImageClick)));
        }

        private bool CanClearAll()
        {
            return !IsCircuitModel && ImageDatas.Count > 0;
        }

        /// <summary>
        /// Removes items one by one from a snapshot, not by clearing, so each removal raises an
        /// ordinary Remove change. The whole set is reported and recorded as one undoable Remove,
        /// so one undo restores every image.
        /// </summary>
        private void ClearAllImageClick()
        {
            var items = ImageDatas.ToList();
            foreach (var item in items)
            {
                ImageDatas.Remove(item);
            }
            (DataService as DataService)?.ImagFiles_CollectionChanged(this,
                items.ToList(), NotifyCollectionChangedAction.Remove);
            UndoRedoManager.Add(new UndoRedoCollectionModel<ImageDataModel>(this, ImageDatas,
                items, NotifyCollectionChangedAction.Remove, nameof(ClearAllImageClick)));
        }

        /// <summary>
        /// Picks the image to announce. If the event added items, it uses the first added one; if
        /// it only removed items, it uses the last item still selected; otherwise it uses null. The
        /// chosen image is scrolled into view and the ListBox's SelectedItems is kept for the
        /// CanExecute checks.
        /// </summary>
        private void SelectionChangedEvent(SelectionChangedEventArgs e)
        {
            ImageDataModel model = null;
            try
            {
                if (!(e.Source is ListBox listBox)) return;
                var items = listBox.SelectedItems;
                if (e.AddedItems.Count == 0)
                {
                    if (items.Count > 0)
                    {
                        model = items[items.Count - 1] as ImageDataModel;
                    }
                }
                else
                {
                    model = e.AddedItems[0] as ImageDataModel;
                }

                if (model != null)
                    listBox.ScrollIntoView(model);
                this.SelectedItems = listBox.SelectedItems;
            }
            catch
            {
                // Any failure above announces no selection, but the message is still sent.
                model = null;
            }
            // Sent on every selection change under the token "SelectionImageChange", with a null
            // image when nothing is selected.
            var selectMessage = new SelectImageMessage(model);
            Messenger.Default.Send(new NotificationMessage<SelectImageMessage>(this, selectMessage,
        "SelectionImageChange"));
        }

        /// <summary>
        /// Starts a drag only while the left button is down and the pointer is over the item that
        /// is already the ListBox's SelectedItem, so pressing on an unselected item selects it
        /// rather than dragging. The payload is the ImageDataModel itself with a Link effect, and
        /// DoDragDrop blocks until the drop ends.
        /// </summary>
        private void MouseMoveEvent(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (!(e.Source is ListBox listBox)) return;
            // Find the data behind the ListBoxItem
            var point = e.GetPosition(listBox);
            if (!(UiHelpers.TryFindFromPoint<ListBoxItem>(listBox, point) is ListBoxItem item)) return;
            if (!object.Equals(listBox.SelectedItem, item.Content)) return;
            // Initialize the drag & drop operation
            DragDrop.DoDragDrop(listBox, item.Content, DragDropEffects.Link);
        }

        /// <summary>
        /// Double-clicking an image opens the settings dialog with width and height hidden, so only
        /// the name can change. The new name is written straight to the model when the dialog
        /// returns true, and no undo record is added for it.
        /// </summary>
        private void MouseDoubleClickEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (!(e.Source is ListBox listBox)) return;
            // Find the data behind the ListBoxItem
            var point = e.GetPosition(listBox);
            var item = UiHelpers.TryFindFromPoint<ListBoxItem>(listBox, point);
            if (!(item?.Content is ImageDataModel imageDataModel)) return;
            ImageSettingViewModel imageSettingViewModel = new ImageSettingViewModel(DataService, DialogService,
                imageDataModel.Name)
            {
                IsHeightVisibility = false,
                IsWidthVisibility = false
            };
            if (DialogService.ShowDialog<ImageSettingWindow>(this, imageSettingViewModel, true) != true)
                return;

            imageDataModel.Name = imageSettingViewModel.Name;
        }

        /// <summary>
        /// Lets the user pick several .lcd files and has the data service sort them by icon type.
        /// </summary>
        private void ImportImageClick()
        {
            var openFileMessage = new OpenFileMessage("Q-LCD Icon File (*.lcd)|*.lcd", true);
            DialogService.OpenFileDialog(this, openFileMessage, "Import");
            if (openFileMessage.IsCancel && openFileMessage.FilePath == null) return;
            var fileInfo = openFileMessage.FilePath.ToList();
            var sortDic = ((DataService)DataService).ParserLcdFile(fileInfo);
            var haveUserIcon = sortDic.ContainsKey(LcdIconFileType.UserIcon);
            var haveSysIcon = sortDic.ContainsKey(LcdIconFileType.SystemIcon);
            var haveUnknow = sortDic.ContainsKey(LcdIconFileType.Unknow);
            var message = string.Empty;
            // The prompt is built only when system icons are present, and it also lists any user
            // or unknown files. Entries are separated by "\n\r".
            if (haveSysIcon)
            {
                var sysIconPaths = sortDic[LcdIconFileType.SystemIcon];
                message = "Following files are system icon:\n\r";
                message = sysIconPaths.Aggregate(message, (current, file) => current + ("  " + file + "\n\r"));
                if (haveUserIcon || haveUnknow)
                {
                    message += "and following files are user icon:\n\r";
                    if (haveUserIcon)
                        message = sortDic[LcdIconFileType.UserIcon].Aggregate(message,
                            (current, file) => current + ("  " + file + "\n\r"));
                    if (haveUnknow)
                        message = sortDic[LcdIconFileType.Unknow].Aggregate(message,
                            (current, file) => current + ("  " + file + "\n\r"));
                }
                message += "Continue to import?";
            }

            // Answering No cancels the whole import, user icons included. Answering Yes hands the
            // system icons to the data service, and the rest are imported below. With no system
            // icons, the user icons are imported without asking.
            if (!string.IsNullOrEmpty(message))
            {
                if (DialogService.ShowQuestionYesAndNoMessage(this, message, "Q-LCD") ==
                    MessageBoxResult.No)
                    return;
                var sysIcons = sortDic[LcdIconFileType.SystemIcon]?.ToList();
                if (sysIcons != null)
                    ((DataService)DataService).SendImportIcon(this, sysIcons);
            }
            var iconPath = new List<string>();
            if (haveUserIcon)
                iconPath.AddRange(sortDic[LcdIconFileType.UserIcon]);
            if (haveUnknow)
                iconPath.AddRange(sortDic[LcdIconFileType.Unknow]);
            ImportImageFiles(iconPath);
        }

        /// <summary>
        /// Imports each path on its own and in order; the extension is compared in lower case. A
        /// .lcd path is parsed as XML. A .bmp path opens the import dialog at 64 by 12, and
        /// cancelling that dialog skips the file silently. Any other extension, or a .lcd that
        /// fails to parse, leaves dataModel null and shows error message 8 with the path. Each
        /// imported image becomes its own undo step.
        /// </summary>
        private void ImportImageFiles(List<string> paths)
        {

            foreach (var path in paths)
            {
                try
                {
                    var ext = Path.GetExtension(path)?.ToLower();
                    ImageDataModel dataModel = null;
                    switch (ext)
                    {
                        case ".lcd":
                            dataModel = ReadImageDataElement(path);
                            break;
                        case ".bmp":
                            var tempSize = new Size(64, 12);
                            var importImageViewModel = new ImportImageViewModel(path)
                            {
                                IsSupportSelectRec = false,
                                ImportImageHeight = tempSize.Height,
                                ImportImageWidth = tempSize.Width
                            };
                            importImageViewModel.ReSizeSetting(tempSize);
                            if (DialogService.ShowDialog<Q_LCD.View.ImportImage>(this, importImageViewModel, true) != true)
                                continue;
                            var project = DataService.GetProject();
                            var newName = GetImageNewName(project, ImageDatas);
                            dataModel = new ImageDataModel
                            {
                                Name = newName,
                                FilePath = (string)path,
                                Source = new WriteableBitmap(importImageViewModel.ImportImageSource)
                            };
                            break;
                    }

                    if (dataModel == null)
                    {
                        DialogService.ShowErrorMessage(this, string.Format(MessageDictionary.GetMessage(8), path), "Q-LCD");
                        continue;
                    }
                    ImageDatas.Add(dataModel);
                    SelectedItem = dataModel;
                    (DataService as DataService)?.ImagFiles_CollectionChanged(this,
                        new List<ImageDataModel> { dataModel }, NotifyCollectionChangedAction.Add);
                    UndoRedoManager.Add(new UndoRedoCollectionModel<ImageDataModel>(this, ImageDatas,
                        new List<ImageDataModel> { dataModel }, NotifyCollectionChangedAction.Add, nameof(ImportImageClick)));
                }

                catch (Exception ex)
                {
                    // An exception aborts only the current file; the loop goes on with the next
                    // path.
                    var text = ex.Message;
                }
            }
        }

        /// <summary>
        /// Reads a file whose root element is named Image, with DTD processing ignored and no XML
        /// resolver. The image gets a fresh generated name, not one taken from the file, and keeps
        /// the path. A missing root, a failed bitmap build or any exception returns null, which the
        /// caller reports as an error.
        /// </summary>
        private ImageDataModel ReadImageDataElement(string path)
        {
            try
            {
                XElement element;
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (var reader = XmlReader.Create(path, settings))
                    element = XDocument.Load(reader).Element("Image");
                if (element == null)
                    return null;
                var wb = GetWriteableBitmap(element);
                if (wb == null) return null;
                var project = DataService.GetProject();

                var newName = GetImageNewName(project, ImageDatas);
                var imageData = new ImageDataModel
                {
                    Source = wb,
                    Name = newName,
                    FilePath = path
                };
                return imageData;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the first free name from a prefix, "P" in icon-based mode and "S" otherwise, plus
        /// a number padded to three digits. The search starts at 1 and stops at the first unused
        /// name, so gaps are reused. For example, with P001 and P003 present it returns P002. The
        /// comparison is exact and case-sensitive, and numbers above 999 simply grow to four
        /// digits.
        /// </summary>
        private string GetImageNewName(LcdProjectModel project, ObservableCollection<ImageDataModel> imageDatas)
        {
            var head = project.Mode == LcdMode.IconBased ? "P" : "S";
            var init = true;
            var num = 1;
            string name = null;
            while (init)
            {
                name = $"{head}{num:D3}";
                if (imageDatas.Any(imageData => imageData.Name == name))
                {
                    num++;
                    continue;
                }

                init = false;
            }

            return name;
        }

        /// <summary>
        /// Size, format and DPI come from attributes of the element. A missing Width or Height
        /// converts to 0, so the WriteableBitmap constructor throws and null is returned. Every
        /// failure inside, including bad hex or a pixel count that does not match, also returns
        /// null.
        /// </summary>
        private WriteableBitmap GetWriteableBitmap(XElement imageDatElement)
        {
            try
            {
                var element = imageDatElement;
                var width = Convert.ToInt32(element.Attribute("Width")?.Value);
                var height = Convert.ToInt32(element.Attribute("Height")?.Value);
                var format = GetPixelFormats(element.Attribute("Format")?.Value);
                var dpiX = Convert.ToDouble(element.Attribute("DpiX")?.Value);
                var dpiY = Convert.ToDouble(element.Attribute("DpiY")?.Value);
                var wb = new WriteableBitmap(width, height, dpiX, dpiY, format, null);
                var dataElement = element.Element("Data");
                if (dataElement != null)
                {
                    // Data holds hex bytes joined by '-', for example "FF-00-1A" gives the bytes
                    // 255, 0 and 26. When IsCompress is "true", the bytes go through
                    // GzipHelp.Decompress before use.
                    string[] data = dataElement.Value.Split('-');
                    var bytes = new byte[data.Length];
                    for (var i = 0; i < data.Length; i++)
                    {
                        bytes[i] = Convert.ToByte(data[i], 16);
                    }

                    var isCompress = dataElement.Attribute("IsCompress");
                    if (isCompress != null && Convert.ToBoolean(isCompress.Value))
                        bytes = GzipHelp.Decompress(bytes);
                    // For Bgra32 this gives 4 bytes per pixel, so a 32-pixel-wide image has a
                    // stride of 128 and a full 32 by 32 write needs 4096 bytes.
                    var byteOfLine = (wb.Format.BitsPerPixel) / 8;
                    var stride = wb.PixelWidth * byteOfLine;
                    wb.WritePixels(new Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight), bytes, stride, 0);
                }

                return wb;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns Bgra32 for any input, including null.
        /// </summary>
        private PixelFormat GetPixelFormats(string format)
        {
            return format == "Bgra32" ? System.Windows.Media.PixelFormats.Bgra32 : System.Windows.Media.PixelFormats.Bgra32;
        }

        /// <summary>
        /// Exporting needs SelectedItems to be set and non-empty; there is no CanExport check on
        /// SelectedItem.
        /// </summary>
        private bool CanExportImage() => SelectedItems != null && SelectedItems.Count > 0;

        /// <summary>
        /// Writes every selected image into the chosen folder as its name plus ".lcd". The XML
        /// comes from LcdProjectWriter.ImageDataElement with the fixed tool version info, and an
        /// existing file with the same name is overwritten by XDocument.Save.
        /// </summary>
        private void ExportImageClick()
        {
            var imageDataModels = SelectedItems.OfType<ImageDataModel>().ToList();
            var folderBrowserMessage = new FolderBrowserMessage();
            DialogService.FolderBrowserDialog(this, folderBrowserMessage, "Q-LCD");
            if (folderBrowserMessage.IsCancel) return;
            var version = new ToolVersionInfo
            {
                Product = "Q-LCD",
                Major = "1",
                Minor = "13",
                Build = "0",
                Revision = "112",
                NyBuild = "220630",
                NyRevision = "00"
            };
            foreach (var dataModel in imageDataModels)
            {
                var name = dataModel.Name + ".lcd";
                var filePath = folderBrowserMessage.SelectedPath + @"\" + name;
                var ext = Path.GetExtension(filePath)?.ToLower();
                switch (ext)
                {
                    case ".lcd":
                        var newElement = LcdProjectWriter.ImageDataElement(dataModel.Source, version);
                        var newXml = new XDocument(newElement);
                        newXml.Save(filePath);
                        break;
                    case ".bmp":
                        new ImageFileWriter(ConvertToBlackWhiteFormat(dataModel.Source), filePath, ImageType.CBitmap)
                            .Write();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the pixels as 4-byte B, G, R, A groups. Any pixel that is not exactly opaque black
        /// (A 255, R, G and B 0) becomes opaque white, so a transparent black pixel also turns
        /// white. The array is rebuilt as a Bgra32 bitmap and then converted to the 1-bit
        /// BlackWhite format.
        /// </summary>
        private BitmapSource ConvertToBlackWhiteFormat(BitmapSource source)
        {

            var sourceSource = source;
            var imageArray = GetImageArray(sourceSource);
            for (var i = 0; i < imageArray.Length; i += 4)
            {
                var nowColor = new Color();
                nowColor.B = imageArray[i];
                nowColor.G = imageArray[i + 1];
                nowColor.R = imageArray[i + 2];
                nowColor.A = imageArray[i + 3];
                if (nowColor != Brushes.Black.Color)
                {
                    imageArray[i] = Colors.White.B;
                    imageArray[i + 1] = Colors.White.G;
                    imageArray[i + 2] = Colors.White.R;
                    imageArray[i + 3] = Colors.White.A;
                }
            }

            var bitsPerPixel = sourceSource.Format.BitsPerPixel;
            // The stride is taken from the source format, for example 4 bytes per pixel times the
            // width for Bgra32, and must match the Bgra32 layout of the rebuilt array.
            var stride = sourceSource.PixelWidth * bitsPerPixel / 8;
            var newWriteableBitmap = BitmapSource.Create(
                    sourceSource.PixelWidth, sourceSource.PixelHeight,
                    sourceSource.DpiX, sourceSource.DpiY,
                    System.Windows.Media.PixelFormats.Bgra32, null,
                imageArray.ToArray(), stride);
            var conv = new FormatConvertedBitmap();
            conv.BeginInit();
            conv.Source = newWriteableBitmap;
            conv.DestinationFormat = System.Windows.Media.PixelFormats.BlackWhite;
            conv.EndInit();
            return conv;
        }

        /// <summary>
        /// Mirrors the image left to right, then packs every run of 8 pixels into one byte, where a
        /// black pixel is 1 in the first list and 0 in the second. It writes both as
        /// assembler-style text: two routines, each a series of LDA immediate and STA pairs ending
        /// in RTS.
        /// </summary>
        private void Encode(string filepath, ImageDataModel data)
        {
            if (data == null)
                return;
            var wb = data.Source;
            // Here stride is the bytes per pixel (4 for Bgra32), so the inner loop steps over 8
            // consecutive pixels.
            var stride = (wb.Format.BitsPerPixel) / 8;
            var newSource = new TransformedBitmap();
            newSource.BeginInit();
            newSource.Source = wb;
            var scaleTransform = new ScaleTransform
            {
                ScaleX = -1.0d
            };
            newSource.Transform = scaleTransform;
            newSource.EndInit();
            var imageArray = GetImageArray(newSource);
            var checkList = new List<byte>();
            var checkList1 = new List<byte>();


            for (var i = 0; i < imageArray.Length;)
            {

                var list = new List<string>();
                var list1 = new List<string>();
                for (var j = 0; j < stride * 8; j += stride)
                {
                    var nowColor = new Color
                    {
                        B = imageArray[i + j],
                        G = imageArray[i + j + 1],
                        R = imageArray[i + j + 2],
                        A = imageArray[i + j + 3]
                    };
                    // Insert(0) reverses the order, so the first of the 8 pixels becomes bit 0.
                    // For example, if only the first pixel is black the string is "00000001", so
                    // check is 1 and check1 is 0xFE.
                    list.Insert(0, nowColor == Brushes.Black.Color ? "1" : "0");
                    list1.Insert(0, nowColor == Brushes.Black.Color ? "0" : "1");
                }


                var check = Convert.ToByte(string.Concat(list), 2);
                checkList.Add(check);


                var check1 = Convert.ToByte(string.Concat(list1), 2);
                checkList1.Add(check1);

                i += stride * 8;
            }

            var outList = new List<string>();
            outList.Add("PIC_test:");
            outList.Add("CWDT");
            outList.Add(string.Empty);
            for (var i = 0; i < checkList.Count; i++)
            {
                // Each byte is stored at consecutive addresses starting at hex 200 (512), so byte
                // 3 goes to $203. Values are written in hex without padding, for example "LDA
                // #$1".
                outList.Add(string.Format($"LDA #${checkList[i]:X}"));
                outList.Add(string.Format($"STA ${512 + i:X}"));
                outList.Add(string.Empty);
            }
            outList.Add("RTS");
            outList.Add(string.Empty);
            outList.Add(string.Empty);
            outList.Add(";反向資料");
            outList.Add("PIC_test1:");
            outList.Add("CWDT");
            outList.Add(string.Empty);
            for (var i = 0; i < checkList1.Count; i++)
            {
                outList.Add(string.Format($"LDA #${checkList1[i]:X}"));
                outList.Add(string.Format($"STA ${512 + i:X}"));
                outList.Add(string.Empty);
            }
            outList.Add("RTS");
            File.WriteAllLines(filepath, outList);

        }

        /// <summary>
        /// Copies all pixels into one row-packed array of PixelHeight times stride bytes. For
        /// example, a 32 by 32 Bgra32 image has a stride of 128 and gives 4096 bytes.
        /// </summary>
        private byte[] GetImageArray(BitmapSource bitmapSource)
        {
            var newSource = bitmapSource;
            var bitsPerPixel = newSource.Format.BitsPerPixel;
            var stride = newSource.PixelWidth * bitsPerPixel / 8;
            var imageArray = new byte[newSource.PixelHeight * stride];
            newSource.CopyPixels(imageArray, stride, 0);
            return imageArray;
        }


    }
}
