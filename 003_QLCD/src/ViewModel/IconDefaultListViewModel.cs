/*
 * Manages the icon list shown in a list box: the built-in and custom icon elements held by the
 * icon database model, plus the commands to add, delete, import, export and drag them. Selection
 * changes from the list box are stored in SelectedItems, which gates delete and export, and are
 * broadcast through the messenger. Import runs from the Import command or from the data service's
 * import event, and both end in ImportIconFiles, which saves, converts and adds each file. Add,
 * delete and import each push one undo record holding the affected elements on the shared undo
 * manager.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Q_LCD.Core.Enum;
using Q_LCD.Core.LdbFile;
using Q_LCD.Core.Utilities;
using Q_LCD.Dictionary;
using Q_LCD.Model.LdbFile;
using Q_LCD.Model.Message;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Service;
using Q_LCD.View;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Q_LCD.ViewModel
{
    public class IconDefaultListViewModel : ViewModelBase
    {
        private FrameworkElement _selectedItem;
        private ObservableCollection<FrameworkElement> _items = new ObservableCollection<FrameworkElement>();
        private DataService DataService { get; set; }
        private DialogService DialogService { get; set; }

        private IconSegmentDataBaseModel SegmentDataBaseModel { get; set; }
        private UndoRedoManager UndoRedoManager { get; }

        private RelayCommand<MouseEventArgs> _mouseMoveCommand;
        private RelayCommand _addIconCommand;
        private RelayCommand _delIconCommand;
        private RelayCommand _importIconCommand;
        private RelayCommand _exportIconCommand;
        private RelayCommand<SelectionChangedEventArgs> _selectionChangedCommand;

        /// <summary>
        /// Items is set to the collection held by the icon database model rather than a copy, so
        /// the view binds to the model's own list.
        /// </summary>
        public IconDefaultListViewModel(IDataService dataService, IDialogService dialogService)
        {
            DialogService = dialogService as DialogService;
            DataService = dataService as DataService;
            var segmentDataBaseModel = DataService?.GetIconDataBase();
            SegmentDataBaseModel = segmentDataBaseModel;
            Items = segmentDataBaseModel?.Items;
            UndoRedoManager = DataService?.GetUndoRedoManager();
            // Paths raised by the data service's import event go through the same ImportIconFiles
            // step as the Import command.
            DataService.ImportIconListEvent += DataService_ImportIconListEvent;
        }


        private void DataService_ImportIconListEvent(object sender, List<String> paths)
        {
            // Any exception from the import is caught and kept in a local, so it never propagates
            // back to the event's raiser.
            try
            {
                ImportIconFiles(paths);
            }
            catch (Exception exception)
            {
                var error = exception.Message;
            }
        }

        public ObservableCollection<FrameworkElement> Items
        {
            set
            {
                _items = value;
                RaisePropertyChanged("Items");
            }
            get { return _items; }
        }

        public FrameworkElement SelectedItem
        {
            set
            {
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
            get { return _selectedItem; }
        }

        /// <summary>
        /// Holds the list box's live SelectedItems list from the last selection change; it stays
        /// null until then, which keeps delete and export disabled.
        /// </summary>
        private IList SelectedItems { get; set; }

        public ICommand MouseMoveCommand
        {
            get { return _mouseMoveCommand ?? (_mouseMoveCommand = new RelayCommand<MouseEventArgs>(MouseMoveEvent)); }
        }

        public ICommand DelIconCommand
        {
            get { return _delIconCommand ?? (_delIconCommand = new RelayCommand(DeleteEvent, CanDelete)); }
        }

        public ICommand AddIconCommand
        {
            get { return _addIconCommand ?? (_addIconCommand = new RelayCommand(AddIconClick)); }
        }

        public ICommand ImportIconCommand
        {
            get { return _importIconCommand ?? (_importIconCommand = new RelayCommand(ImportIconClick)); }
        }

        public ICommand ExportIconCommand
        {
            get { return _exportIconCommand ?? (_exportIconCommand = new RelayCommand(ExportIconClick, CanExport)); }
        }

        public ICommand SelectionChangedCommand
        {
            get
            {
                return _selectionChangedCommand ??
                       (_selectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(SelectionChangedEvent));
            }
        }

        private void ImportIconClick()
        {
            var message = new OpenFileMessage("Q-LCD Icon File (*.lcd)|*.lcd", true);
            DialogService.OpenFileDialog(this, message, "Import");
            if (message.IsCancel && message.FilePath == null) return;

            var list = message.FilePath.ToList();
            // ParserLcdFile groups the chosen paths by icon file type. For example, picking a.lcd
            // (user icon) and b.lcd (system icon) yields both groups and a question naming both
            // files; on Yes, a goes to image import and b to ImportIconFiles.
            var loadFileType = DataService.ParserLcdFile(list);

            var containUserIcon = loadFileType.ContainsKey(LcdIconFileType.UserIcon);
            var containSystemIcon = loadFileType.ContainsKey(LcdIconFileType.SystemIcon);
            var containUnknwon = loadFileType.ContainsKey(LcdIconFileType.Unknow);
            var errorString = string.Empty;
            // A question is built only when user icon files are present; with only system or
            // unknown files, the dialog is skipped and they are imported directly.
            if (containUserIcon)
            {
                var userFiles = loadFileType[LcdIconFileType.UserIcon];
                errorString = "Following files are user icon:\n\r";
                errorString = userFiles.Aggregate(errorString, (current, file) => current + "  " + file + "\n\r");
                if ((containSystemIcon || containUnknwon))
                {
                    errorString += "and following files are system icon:\n\r";
                    if (containSystemIcon)
                    {
                        var systemFiles = loadFileType[LcdIconFileType.SystemIcon];
                        errorString = systemFiles.Aggregate(errorString, (current, file) => current + "  " + file + "\n\r");
                    }
                    if (containUnknwon)
                    {
                        var unknownFiles = loadFileType[LcdIconFileType.Unknow];
                        errorString = unknownFiles.Aggregate(errorString, (current, file) => current + "  " + file + "\n\r");
                    }
                }
                errorString += "Continue to import?";
            }
            // Answering No stops the whole import, including the system and unknown files.
            if (!string.IsNullOrEmpty(errorString))
            {
                if (DialogService.ShowQuestionYesAndNoMessage(this, errorString, "Q-LCD") == MessageBoxResult.No) return;
                var toImageList = (loadFileType[LcdIconFileType.UserIcon]?.ToList());
                if (toImageList != null)
                    DataService.SendImportImage(this, toImageList);
            }

            // System and unknown type files both take the icon import path.
            var importList = new List<string>();
            if (containSystemIcon) { importList.AddRange(loadFileType[LcdIconFileType.SystemIcon]); }
            if (containUnknwon) { importList.AddRange(loadFileType[LcdIconFileType.Unknow]); }
            ImportIconFiles(importList);
        }

        private void ImportIconFiles(List<string> files)
        {
            var ldbFileInfoDictionary = new Dictionary<string, LdbFileInfo>();

            var segmentService = new SegmentService();
            foreach (var file in files)
            {
                try
                {
                    // Missing files are skipped without a message, while unreadable ones show
                    // message 8 with the file name and are skipped.
                    if (!File.Exists(file)) continue;
                    var reader = new LdbFileReader();
                    var ldbFileInfo = reader.Reader(file);
                    if (ldbFileInfo == null)
                    {
                        DialogService.ShowErrorMessage(this, string.Format(MessageDictionary.GetMessage(8), file), "Q-LCD");
                        continue;
                    }
                    // Each imported icon gets a fresh custom name; if it matches a name already
                    // given in this loop, the code waits 100 ms and asks once more before using
                    // it.
                    var newName = segmentService.GetNewCustomName();
                    if (ldbFileInfoDictionary.Values.Any(info => info.Name == newName))
                    {
                        Thread.Sleep(100);
                        newName = segmentService.GetNewCustomName();
                    }
                    ldbFileInfo.Name = newName;
                    segmentService.SaveToLdbFile(ldbFileInfo);
                    // Entries are keyed by FilePath, so a second entry with the same path throws
                    // on Add and is reported through the catch below like a read failure.
                    ldbFileInfoDictionary.Add(ldbFileInfo.FilePath, ldbFileInfo);
                }
                catch (Exception e)
                {
                    var s = e.Message;
                    DialogService.ShowErrorMessage(this, string.Format(MessageDictionary.GetMessage(8), file), "Q-LCD");
                }
            }
            // After all files are saved, the collected entries are converted to elements in one
            // call and added to the database one by one. Each becomes the selected item, so the
            // last one added stays selected.
            var customSegments = SegmentDataBaseModel.LdbConverToFrameworkElement(ldbFileInfoDictionary);
            var addItems = new List<FrameworkElement>();
            foreach (var customSegment in customSegments)
            {
                try
                {
                    SegmentDataBaseModel.Add(customSegment);
                    SelectedItem = customSegment;
                    addItems.Add(customSegment);
                }
                catch (Exception e)
                {
                    var err = e.Message;
                }
            }
            // One undo record covers all icons added in this import; nothing is recorded when none
            // were added.
            if (addItems.Count > 0)
                UndoRedoManager.Add(new UndoRedoIconListCollection(this, Items, addItems, NotifyCollectionChangedAction.Add,
                    "ImportIconFiles"));
        }

        private bool CanExport()
        {
            // Export and delete are enabled only when the current selection holds at least one
            // custom segment; a selection of built-in icons alone keeps them disabled.
            return SelectedItems != null && SelectedItems.OfType<FrameworkElement>().ToList().Any(e => e is CustomSegment);
        }
        private void ExportIconClick()
        {
            if (SelectedItems == null) return;

            var message = new FolderBrowserMessage();
            DialogService.FolderBrowserDialog(this, message, "Q-LCD");
            if (message.IsCancel) return;

            var list = SelectedItems.OfType<FrameworkElement>().ToList();
            var segmentService = new SegmentService();
            // Only custom segments are exported. A segment with unsaved edits is first saved with
            // no path, then written to the chosen folder as a newly named .lcd file, with a 100 ms
            // pause before each name.
            foreach (var item in list)
            {
                if (item is CustomSegment)
                {
                    var customSegment = item as CustomSegment;
                    var customSegmentModel = customSegment.DataContext as CustomSegmentModel;
                    if (customSegmentModel == null) continue;
                    if (customSegmentModel.IsDirty)
                    {
                        SaveCustom(customSegment);
                    }
                    Thread.Sleep(100);
                    var name = segmentService.GetNewCustomName();
                    SaveCustom(customSegment, message.SelectedPath + @"\" + name + ".lcd");
                }
            }
        }

        private void SelectionChangedEvent(SelectionChangedEventArgs e)
        {
            FrameworkElement item = null;
            try
            {
                var listBox = e.Source as ListBox;
                if (listBox != null)
                {
                    var items = listBox.SelectedItems;
                    // The reported item is the first newly selected one; when the change only
                    // removed items, it falls back to the last item still selected, or null when
                    // nothing remains.
                    if (e.AddedItems.Count == 0)
                    {
                        if (items.Count > 0)
                        {
                            item = items[items.Count - 1] as FrameworkElement;
                        }
                    }
                    else
                    {
                        item = e.AddedItems[0] as FrameworkElement;
                    }

                    if (item != null)
                    {
                        listBox.ScrollIntoView(item);
                    }

                    // The live selection list is stored for the delete and export commands.
                    SelectedItems = listBox.SelectedItems;
                }
            }
            catch
            {
                // On any failure the message still goes out, with a null source.
                item = null;
            }

            // Listeners receive the chosen element under the SelectionIconChange token.
            var iconSegmentMessage = new SelectIconSegmentMessage { Source = item };
            Messenger.Default.Send(new NotificationMessage<SelectIconSegmentMessage>(this, iconSegmentMessage, "SelectionIconChange"));
        }

        private void AddIconClick()
        {
            // New icons start as a 200 by 200 panel marked dirty, so a drag or export saves them
            // first.
            var width = 200d;
            var height = 200d;
            var panelSourceModel = new PanelSourceModel
            {
                Width = width,
                Height = height,
            };
            var customSegmentModel = new CustomSegmentModel
            {
                PanelSource = panelSourceModel,
                IsDirty = true
            };
            var customSegment = new CustomSegment
            {
                DataContext = customSegmentModel
            };
            // The element goes straight into Items, then an undo record with this single element
            // is pushed.
            Items.Add(customSegment);
            SelectedItem = customSegment;

            UndoRedoManager.Add(new UndoRedoIconListCollection(this, Items, new List<FrameworkElement>() { customSegment },
                NotifyCollectionChangedAction.Add, "AddIconClick"));
        }

        private void MouseMoveEvent(MouseEventArgs e)
        {
            // A drag starts only while the left button is down and the pointer is over the list
            // box item that is already selected; the Equals check skips any item other than the
            // selection.
            if (e.LeftButton != MouseButtonState.Pressed) return;
            var listbox = e.Source as ListBox;
            if (listbox == null) return;
            var point = e.GetPosition(listbox);
            var item = UiHelpers.TryFindFromPoint<ListBoxItem>(listbox, point);
            if (item == null) return;
            if (!Equals(listbox.SelectedItem, item.Content)) return;
            var obj = listbox.SelectedItem;
            if (obj is CustomSegment)
            {
                var customSegment = obj as CustomSegment;
                var customSegmentModel = customSegment.DataContext as CustomSegmentModel;
                // Unsaved custom icons are saved before the drag begins. DoDragDrop then passes
                // the item's content with the Link effect and returns only when the drag ends.
                if (customSegmentModel != null && customSegmentModel.IsDirty)
                {
                    SaveCustom(customSegment);
                }
            }
            DragDrop.DoDragDrop(listbox, item.Content, DragDropEffects.Link);
        }

        public void SaveCustom(CustomSegment custom, string path = null)
        {
            try
            {
                // Save errors are caught and kept in a local, so callers such as export and drag
                // carry on regardless; a null DataService skips the save.
                DataService?.SaveCustom(custom, path);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
            }
        }

        private bool CanDelete()
        {
            return SelectedItems != null && SelectedItems.OfType<FrameworkElement>().ToList().Any(e => e is CustomSegment);
        }
        private void DeleteEvent()
        {
            if (SelectedItems == null) return;

            var list = SelectedItems.OfType<FrameworkElement>().ToList();
            var removeItems = new List<FrameworkElement>();
            // Only custom segments are removed from the database; built-in icons in the selection
            // stay, and the undo record lists just the removed ones.
            foreach (var item in list)
            {
                if (item is CustomSegment)
                {
                    var customSegment = item as CustomSegment;
                    SegmentDataBaseModel.Del(customSegment);
                    removeItems.Add(customSegment);
                }
            }

            UndoRedoManager.Add(new UndoRedoIconListCollection(this, Items, removeItems, NotifyCollectionChangedAction.Remove,
                "DeleteEvent"));
        }
    }
}
