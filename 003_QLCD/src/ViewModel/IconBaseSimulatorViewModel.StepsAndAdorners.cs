/*
 * Keeps the icon simulator's com/seg steps, background image, clipboard, grid-cell selection,
 * resize adorners, undo entries and icon count in step with the elements placed on the canvas.
 * Most methods walk the same four element kinds in the same order: IPathSegmentControl (per child
 * Path), ImageSegment, PathSegmentView, and CustomSegment, whose CustomItemsControl items are
 * checked as the first three kinds. A step is linked to a segment model by reference through its
 * ComSegModel, and that link drives UsedElementName, deletion and counting. Edits are pushed to
 * UndoRedoManager with (property, old, new) tuples or dedicated undo objects, so each user action
 * can be reversed as one entry.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Component;
using Q_LCD.Core.Dependency;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.Message;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Model.UndoRedo.Info;
using Q_LCD.Service;
using Q_LCD.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;


namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        /// <summary>
        /// Rebuilds the step's UsedElementName from scratch, so calling it again never duplicates
        /// names; a null step leaves everything untouched. Each element goes to the first matching
        /// type branch. Items inside a CustomSegment get the parent's name plus "_" as a prefix.
        /// For example, a custom segment "C1" holding an image segment "Img" linked to this step
        /// yields "C1_Img".
        /// </summary>
        internal void SetUseElementList(ObservableCollection<FrameworkElement> elements, IconComSegStepModel model)
        {
            if (model == null) return;
            model.UsedElementName.Clear();

            foreach (var element in elements)
            {
                if (element is IPathSegmentControl)
                {
                    SetStepIPathSegmentControlName(null, element,model);
                }
                else if (element is ImageSegment)
                {
                    SetStepImageControlName(null, element, model);
                }
                else if (element is PathSegmentView)
                {
                    SetStepPathControlName(null, element, model);
                }
                else if (element is CustomSegment)
                {
                    // If the DataContext is not an AbstractSegmentModel, the null name
                    // concatenates as empty, so the prefix becomes just "_".
                    var customName = (element.DataContext as AbstractSegmentModel)?.Name + "_";
                    foreach (var item in (element as CustomSegment).CustomItemsControl.Items)
                    {
                        if (item is IPathSegmentControl)
                        {
                            SetStepIPathSegmentControlName(customName, item as FrameworkElement, model);
                        }
                        else if (item is ImageSegment)
                        {
                            SetStepImageControlName(customName, item as FrameworkElement, model);
                        }
                        else if (item is PathSegmentView)
                        {
                            SetStepPathControlName(customName, item as FrameworkElement, model);
                        }
                    }
                }
            }
            // Raised once after all names are added, so listeners see the finished list and not
            // each single addition.
            model.PropertyNameChanged("UsedElementName");
        }

        /// <summary>
        /// Adds one name for every child Path whose PathSegmentModel points to this step, as prefix
        /// + segment name + "_" + path name. A null prefix concatenates as empty, so segment
        /// "Digit1" with path "a" gives "Digit1_a".
        /// </summary>
        private void SetStepIPathSegmentControlName(string elementName, FrameworkElement element, IconComSegStepModel model)
        {
            // Sorting by Name keeps the added names in a stable order regardless of visual tree
            // order.
            var paths = UiHelpers.FindVisualChildren<Path>(element).OrderBy(children => children.Name);
            foreach (var path in paths)
            {
                var elemenetName = (element.DataContext as AbstractSegmentModel)?.Name;

                var pathModel = path.DataContext as PathSegmentModel;
                if (pathModel != null && pathModel.ComSegModel == model)
                {
                    var pathElementName = elementName + elemenetName + "_" + path.Name;
                    model.UsedElementName.Add(pathElementName);
                }
            }
        }

        /// <summary>
        /// Adds prefix + model name when the image's model points to this step. SetUseElementList
        /// returns early on a null step, so a missing ImageSegmentModel (null ComSegModel through
        /// ?.) never matches here.
        /// </summary>
        private void SetStepImageControlName(string elementName, FrameworkElement element, IconComSegStepModel model)
        {
            var imageSegmentModel = element.DataContext as ImageSegmentModel;
            if (imageSegmentModel?.ComSegModel == model)
            {
                var name = imageSegmentModel?.Name;
                var imeageElemntName = elementName + name;
                model?.UsedElementName.Add(imeageElemntName);
            }
        }

        /// <summary>
        /// Same rule as for images, applied to a PathSegmentView whose DataContext is a
        /// PathSegmentModel: prefix + model name is added only when its ComSegModel is this step.
        /// </summary>
        private void SetStepPathControlName(string elementName, FrameworkElement element, IconComSegStepModel model)
        {
            var pathSegmentModel = element.DataContext as PathSegmentModel;
            if (pathSegmentModel?.ComSegModel == model)
            {
                var name = pathSegmentModel?.Name;
                var pathElementName = elementName + name;
                model?.UsedElementName.Add(pathElementName);
            }
        }


        /// <summary>
        /// Replaces the simulator background with the first chosen bmp or jpg file, wrapped in a
        /// WriteableBitmap, and records the old and new bitmap as one undo entry. DialogService
        /// fills the result fields of openFileMessage, which are read afterwards.
        /// </summary>
        private void ImportBackgroudEvent()
        {
            OpenFileMessage openFileMessage = new OpenFileMessage("Image File (*.bmp;*.jpg)|*.bmp;*.jpg", false);
                DialogService.OpenFileDialog(this, openFileMessage, null);

            // Only a cancelled dialog with no path list stops here; otherwise FilePath[0] is read
            // below.
            if (openFileMessage.IsCancel && openFileMessage.FilePath == null) return;

            // Any exception while reading or assigning is caught. If it happens before the
            // assignment, the background stays as it was and no undo entry is added.
            try
            {
                var old = IconBaseSimulatoModel.Background;
                var newValue = new Quaneno.Qlcd.Image.FileReaderWriter.Image.ImageFileReader(openFileMessage.FilePath[0]).BitMapSource;
                IconBaseSimulatoModel.Background = new WriteableBitmap(newValue);
                var propertys = new List<Tuple<string, object, object>>()
                {
                    Tuple.Create<string,object,object>("Background",old,IconBaseSimulatoModel.Background),
                };
                AddUndoMuiltData(IconBaseSimulatoModel, propertys, "ImportBackgroudEvent");
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Mirrors the guard in ClearBackgroundEvent: clearing is only offered when a background
        /// exists.
        /// </summary>
        private bool CanClearBackground()
        {
            return IconBaseSimulatoModel.Background != null;
        }

        private void ClearBackgroundEvent()
        {
            if (IconBaseSimulatoModel.Background == null)
                return;

            // The removed bitmap is kept so the undo entry can restore it; the new value recorded
            // is null.
            var temp = IconBaseSimulatoModel.Background;
            IconBaseSimulatoModel.Background = null;
            var propertys = new List<Tuple<string, object, object>>()
                {
                    Tuple.Create<string,object,object>("Background",temp,null),
                };
            AddUndoMuiltData(IconBaseSimulatoModel, propertys, "ClearBackgroundEvent");
        }

        /// <summary>
        /// Stores what CopySegmentElement returns for the selected element in _copyElement. Nothing
        /// is added to the canvas until PasteBtnEvent runs.
        /// </summary>
        private void CopyBtnEvent()
        {
            if (_selectImage == null) return;
            SegmentService segmentService = new SegmentService();
            var copy = segmentService.CopySegmentElement(_selectImage, true);
            _copyElement = copy;
        }

        /// <summary>
        /// Each paste passes _copyElement through CopySegmentElement again rather than adding
        /// _copyElement itself, so repeated pastes add separate element objects. The new element
        /// gets a name from GetNewIconName and is placed at Left 0, Top 0.
        /// </summary>
        private void PasteBtnEvent()
        {
            if (_copyElement == null) return;

            SegmentService segmentService = new SegmentService();
            var copy = segmentService.CopySegmentElement(_copyElement, true);
            var elementName = GetNewIconName(copy);
            var model = copy.DataContext as AbstractSegmentModel;
            // When the copy has no AbstractSegmentModel, nothing is added, no undo entry is made
            // and the count is not touched.
            if (model == null) return;

            model.Name = elementName;
            model.Left = 0;
            model.Top = 0;
            Elements.Add(copy);

            // The undo entry is registered after the element is in Elements, and the count is
            // refreshed last so IconCount includes the pasted element.
            UndoRedoManager.Add(new UndoRedoAddIconElement(this, Elements, new List<FrameworkElement>() { copy },"PasteBtnEvent"));

            UpdateIconCount();
        }

        /// <summary>
        /// Mirrors the DataGrid's cell selection onto the step models. Removed cells are deselected
        /// before added cells are selected, so a step that appears in both lists ends up selected.
        /// In circuit mode the same two passes also update the pin com/seg selection, in the same
        /// order.
        /// </summary>
        private void SelectedCellsChangeEvent(SelectedCellsChangedEventArgs e)
        {
            var newSelectCells = e.AddedCells;
            var oldSelectCells = e.RemovedCells;

            foreach (DataGridCellInfo c in oldSelectCells)
            {
                SetDataGridCellSelected(c, false);
            }

            foreach (DataGridCellInfo c in newSelectCells)
            {
                SetDataGridCellSelected(c, true);
            }

            if (IsCircuitMode)
            {
                foreach (DataGridCellInfo c in oldSelectCells)
                {
                    SetPinIsComSegCellSelected(c, false);
                }
                foreach (DataGridCellInfo c in newSelectCells)
                {
                    SetPinIsComSegCellSelected(c, true); 
                }
            }

        }

        /// <summary>
        /// The cell's row item is the sentence, and the column's display index picks the step
        /// inside Sentence. A column with no matching step raises an exception, which is caught so
        /// the remaining cells are still handled.
        /// </summary>
        private void SetDataGridCellSelected(DataGridCellInfo cell, bool isSeleced)
        {
            var sentenceModel = (cell.Item as IconComSegSentenceModel);
            if (sentenceModel == null)
                return;

            try
            {
                sentenceModel.Sentence[cell.Column.DisplayIndex].IsSelected = isSeleced;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Outside circuit mode, unlinks every segment model from each selected cell's step and
        /// empties that step's UsedElementName. All unlinked models across all cells go into one
        /// combined undo entry, each recording OldValue = step and NewValue = null.
        /// </summary>
        private void ContextMenuDeleteEvent(DataGrid dataGrid)
        {
            if (IsCircuitMode) return;
            var cells = dataGrid.SelectedCells;
            if (cells.Count == 0) return;

            List<SegmentModelDataInfo> undos = new List<SegmentModelDataInfo>();

            foreach (var cell in cells)
            {
                // ContainerFromItem gives null for rows that have no generated container, and
                // those cells are skipped.
                DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromItem(cell.Item) as DataGridRow;
                if (row == null) continue;
                var columnIndex = cell.Column.DisplayIndex;
                var rowIndex = row.GetIndex();

                var sentenceModel = (row.DataContext as IconComSegSentenceModel);
                var step = sentenceModel?.Sentence[columnIndex];
                if (step == null) continue;

                // Collects models from every top-level element, including the children of custom
                // segments, through ClearElementHaveStepModel.
                List<ISegmentDataModel> oldValues = new List<ISegmentDataModel>();
                foreach (var element in Elements)
                {
                    oldValues.AddRange(ClearElementHaveStepModel(element, step));
                }
                undos.AddRange(oldValues.Select(data => new SegmentModelDataInfo()
                {
                    Model = data,
                    NewValue = null,
                    OldValue = step
                }));

                step.UsedElementName.Clear();
                step.PropertyNameChanged("UsedElementName");

            }
            // An undo entry is only added when at least one model was unlinked. Cells whose steps
            // had no links still get their names cleared, but nothing is recorded for them.
            if (undos.Count > 0)
                UndoRedoManager.Add(new UndoRedoMuiltiComSegData(this, undos, this,"ContextMenuDeleteEvent"));

            // Clearing SelectedCells deselects the grid once the deletion is done.
            cells.Clear();
        }
        /// <summary>
        /// Walks an element in the same way as SetUseElementList, but sets each matching model's
        /// ComSegModel to null and returns those models so the caller can build undo data. It
        /// returns an empty list when nothing points to the step.
        /// </summary>
        private List<ISegmentDataModel> ClearElementHaveStepModel(FrameworkElement element, IconComSegStepModel model)
        {
            List<ISegmentDataModel> undos = new List<ISegmentDataModel>();
            if (element is IPathSegmentControl)
            {
                var paths = UiHelpers.FindVisualChildren<Path>(element).OrderBy(children => children.Name);
                foreach (var path in paths)
                {
                    var pathModel = path.DataContext as PathSegmentModel;
                    if (pathModel != null && pathModel.ComSegModel == model)
                    {
                        pathModel.ComSegModel = null;
                        undos.Add(pathModel);
                    }
                }
            }
            else if (element is ImageSegment)
            {
                var imageSegmentModel = element.DataContext as ImageSegmentModel;
                if (imageSegmentModel == null || imageSegmentModel.ComSegModel != model) return undos;

                imageSegmentModel.ComSegModel = null;
                undos.Add(imageSegmentModel);
            }
            else if (element is PathSegmentView)
            {
                var pathSegmentModel = element.DataContext as PathSegmentModel;
                if (pathSegmentModel == null || pathSegmentModel.ComSegModel != model) return undos;

                pathSegmentModel.ComSegModel = null;
                undos.Add(pathSegmentModel);
            }
            else if (element is CustomSegment)
            {
                foreach (var item in (element as CustomSegment).CustomItemsControl.Items)
                {
                    if (item is IPathSegmentControl)
                    {
                        var paths = UiHelpers.FindVisualChildren<Path>(item as FrameworkElement).OrderBy(children => children.Name);
                        foreach (var path in paths)
                        {
                            var pathModel = path.DataContext as PathSegmentModel;
                            if (pathModel != null && pathModel.ComSegModel == model)
                            {
                                pathModel.ComSegModel = null;
                                undos.Add(pathModel);
                            }
                        }
                    }
                    else if (item is ImageSegment)
                    {
                        var imageSegmentModel = (item as FrameworkElement).DataContext as ImageSegmentModel;
                        if (imageSegmentModel != null && imageSegmentModel.ComSegModel == model)
                        {
                            imageSegmentModel.ComSegModel = null;
                            undos.Add(imageSegmentModel);
                        }
                    }
                    else if (item is PathSegmentView)
                    {
                        var pathSegmentModel = (item as FrameworkElement).DataContext as PathSegmentModel;
                        if (pathSegmentModel != null && pathSegmentModel.ComSegModel == model)
                        {
                            pathSegmentModel.ComSegModel = null;
                            undos.Add(pathSegmentModel);
                        }
                    }
                }
            }

            return undos;
        }
        /// <summary>
        /// Order matters here: the adorners and segment highlights are removed while SelectImage
        /// still refers to the element, and SelectImage is reset last. With a null SelectImage,
        /// ClearAdorners returns at once and ClearSelectedSegment matches no branch, so nothing
        /// fails.
        /// </summary>
        private void ClearAllSelected()
        {
            ClearSelectRect();
            _selectElements.Clear();

            ClearAdorners(SelectImage);
            ClearSelectedSegment(SelectImage);
            foreach (var element in _selectIconGroupElements)
            {
                ClearSelectedSegment(element);
            }
            _selectIconGroupElements.Clear();


            SelectImage = null;
        }

        /// <summary>
        /// Attaches an IconAdorner built with maxSize and a fixed 20x20 size, and routes its size
        /// changes into undo entries. If the element has no adorner layer above it, GetAdornerLayer
        /// returns null and nothing is attached. Each call adds one more adorner; ClearAdorners
        /// removes them all.
        /// </summary>
        private void SetAdorners(UIElement uiElement, Size maxSize)
        {
            var element = uiElement;
            double adornerWidth = maxSize.Width;
            double adornerHeight = maxSize.Height;

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer == null)
                return;

            IconAdorner resizingAdorner = new IconAdorner(element, new Size(adornerWidth, adornerHeight), new Size(20.0, 20.0));
            resizingAdorner.AdornerSizeChangedEvent += Adorner_AdornerSizeChangedEvent;
            layer.Add(resizingAdorner);

            element.UpdateLayout();
        }

        private void ClearAdorners(UIElement element)
        {
            if (element == null)
                return;

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer == null)
                return;

            // WPF returns null from GetAdorners when the element has none.
            Adorner[] adorners = layer.GetAdorners(element);
            if (adorners == null)
                return;

            if (adorners.Any() == false)
                return;

            // Loops over the array taken beforehand, so removing adorners from the layer does not
            // disturb the loop.
            for (int i = 0; i < adorners.Count(); i++)
            {
                var ador = adorners[i];

                // The handler is detached before removal so a removed adorner no longer sends size
                // changes to this view model.
                if (ador is IconAdorner)
                    (ador as IconAdorner).AdornerSizeChangedEvent -= Adorner_AdornerSizeChangedEvent;

                layer.Remove(ador);
            }

            element.UpdateLayout();
        }

        /// <summary>
        /// Each tuple holds (Left, Top, Size). They are split into Width, Height, Left and Top
        /// entries and recorded as one undo step on the element's model. Example: going from (10,
        /// 20, 40x30) to (10, 15, 40x35) records Width 40→40, Height 30→35, Left 10→10, Top 20→15,
        /// so unchanged values are recorded too.
        /// </summary>
        private void Adorner_AdornerSizeChangedEvent(object sender, Tuple<double, double, Size> oldValue, Tuple<double, double, Size> newValue, object source)
        {
            var width = Tuple.Create<string, object, object>("Width", oldValue.Item3.Width, newValue.Item3.Width);
            var height = Tuple.Create<string, object, object>("Height", oldValue.Item3.Height, newValue.Item3.Height);
            var left = Tuple.Create<string, object, object>("Left", oldValue.Item1, newValue.Item1);
            var top = Tuple.Create<string, object, object>("Top", oldValue.Item2, newValue.Item2);
            var propertys = new List<Tuple<string, object, object>>() { width, height, left, top };


            var model = (source as FrameworkElement).DataContext as AbstractSegmentModel;
            if (model == null) return;
            AddUndoMuilt(model, propertys, "IconBaseSimulatorViewModel_Adorner_AdornerSizeChangedEvent");
        }

        

        /// <summary>
        /// With no UndoRedoManager set, the ?. call skips recording and the change is simply not
        /// undoable.
        /// </summary>
        private void AddUndoMuilt(AbstractSegmentModel model, List<Tuple<string, object, object>> propertys, string actionName)
        {
            UndoRedoManager?.Add(new UndoRedoDatas<AbstractSegmentModel>(this, propertys, model, actionName));
        }

        /// <summary>
        /// The generic form lets non-segment models, such as the simulator model holding
        /// Background, be recorded in the same way.
        /// </summary>
        private void AddUndoMuiltData<T>(T model, List<Tuple<string, object, object>> propertys, string actionName)
        {
            UndoRedoManager?.Add(new UndoRedoDatas<T>(this, propertys, model, actionName));
        }

        private void ClearSelectefSegment(FrameworkElement element)
        {
        }
        /// <summary>
        /// Counts over a snapshot of Elements and publishes the result to IconCount.
        /// </summary>
        private void UpdateIconCount()
        {
            var ele = Elements.ToList();
            var count = GetIconCount(ele);
            IconCount = count;
        }
        /// <summary>
        /// One group list is shared by every call in this pass, so a group is counted once across
        /// the whole canvas while each ungrouped model counts as one. For example, three path
        /// models, two of them in group G and one with no group, give a count of 2.
        /// </summary>
        private int GetIconCount(List<FrameworkElement> elements)
        {
            int count = 0;
            List<IconGroupModel> groupModels = new List<IconGroupModel>();
            foreach (var element in elements)
            {
                if (element is IPathSegmentControl)
                {
                    count += GetIPathSegmentCount(element, ref groupModels);
                }
                else if (element is ImageSegment)
                {
                    count += GetImageCount(element, ref groupModels);
                }
                else if (element is PathSegmentView)
                {
                    count += GetPathCount(element, ref groupModels);
                }
                else if (element is CustomSegment)
                {
                    foreach (var child in (element as CustomSegment).CustomItemsControl.Items)
                    {
                        if (child is IPathSegmentControl)
                        {
                            count += GetIPathSegmentCount(child as FrameworkElement, ref groupModels);
                        }
                        else if (child is ImageSegment)
                        {
                            count += GetImageCount(child as FrameworkElement, ref groupModels);
                        }
                        else if (child is PathSegmentView)
                        {
                            count += GetPathCount(child as FrameworkElement, ref groupModels);
                        }
                    }
                }
            }
            return count;
        }
        private int GetImageCount(FrameworkElement element, ref List<IconGroupModel> groupModels)
        {
            // This local refers to the same list as groupModels, so groups added further down are
            // seen by later elements.
            List<IconGroupModel> hasCountIconGroupModels = groupModels;
            int count = 0;

            if (!(element is ImageSegment)) return count;
            var imageSegmentModel = element.DataContext as ImageSegmentModel;
            if (imageSegmentModel == null) return count;

            // With a single model, SegmentCount gives 0 (its group was already counted) or 1.
            count = SegmentCount(new List<ISegmentDataModel>() { imageSegmentModel }, ref hasCountIconGroupModels);

            return count;
        }
        private int GetPathCount(FrameworkElement element, ref List<IconGroupModel> groupModels)
        {
            List<IconGroupModel> hasCountIconGroupModels = groupModels;
            int count = 0;

            if (!(element is PathSegmentView)) return count;

            var pathSegmentModel = element.DataContext as PathSegmentModel;
            if (pathSegmentModel == null) return count;

             count = SegmentCount(new List<ISegmentDataModel>() { pathSegmentModel }, ref hasCountIconGroupModels);

            return count;
        }
        private int GetIPathSegmentCount(FrameworkElement element, ref List<IconGroupModel> groupModels)
        {
            List<IconGroupModel> hasCountIconGroupModels = groupModels;
            int count = 0;

            if (!(element is IPathSegmentControl)) return count;

            var segmentModel = element.DataContext as AbstractSegmentModel;
            if (segmentModel == null) return count;

            List<ISegmentDataModel> models = new List<ISegmentDataModel>();
            // Matrix models are read as MatrixSegmentModel, and every other model here is read as
            // MuiltPathSegmentModel. In both cases PathModels holds pairs whose Value is the path
            // model.
            if (segmentModel is MatrixSegmentModel)
            {
                foreach (var pathmodel in (segmentModel as MatrixSegmentModel).PathModels)
                {
                    models.Add(pathmodel.Value);
                }
            }
            else
            {
                foreach (var pathmodel in (segmentModel as MuiltPathSegmentModel).PathModels)
                {
                    models.Add(pathmodel.Value);
                }
            }

            var textCount = SegmentCount(models, ref hasCountIconGroupModels);

            count += textCount;

            return count;
        }
        /// <summary>
        /// Apart from counting, this also adds each grouped model to its group's GroupSegmentDatas
        /// if it is missing, so a counting pass fills in group membership. Null models are skipped
        /// and add nothing to the count.
        /// </summary>
        private int SegmentCount(List<ISegmentDataModel> models, ref List<IconGroupModel> groupModels)
        {
            List<IconGroupModel> hasCountIconGroupModels = groupModels;
            int count = 0;
            foreach (var model in models)
            {
                if (model == null)
                    continue;

                var groupModel = model.GetGroupModel();
                if (groupModel == null)
                {
                    count++;
                    continue;
                }
                else
                {
                    if (!groupModel.GroupSegmentDatas.Contains(model))
                    {
                        groupModel.GroupSegmentDatas.Add(model);
                    }

                    if (!hasCountIconGroupModels.Contains(groupModel))
                    {
                        hasCountIconGroupModels.Add(groupModel);
                        count++;
                    }
                }
            }
            return count;
        }




        private void ClearSelectedSegment(FrameworkElement element)
        {
            // This local shadows the SelectImage property, so everything below works on the passed
            // element.
            var SelectImage = element;
            // For path controls, the groups of all multi-selected paths are deselected before the
            // control's selected path is cleared.
            if (SelectImage is IPathSegmentControl)
            {
                var control = SelectImage as IPathSegmentControl;
                ClearAllSelectHaveGroupPath(control.MuiltiSelectedPath);
                control.SetSelectedPath(null);
            }
            else if (SelectImage is ImageSegment)
            {
                var model = SelectImage.DataContext as ImageSegmentModel;
                if (model == null)
                    return;
                model.IsSelected = false;
                SetGroupSelected(SelectImage, false);
            }
            else if (SelectImage is PathSegmentView)
            {
                var model = SelectImage.DataContext as PathSegmentModel;
                if (model == null)
                    return;
                model.IsSelected = false;
                SetGroupSelected(SelectImage, false);
            }
            else if (SelectImage is CustomSegment)
            {
                // For a custom segment, every child's group is deselected and then the custom
                // segment's SelectedElement is cleared.
                var custom = SelectImage as CustomSegment;
                List<FrameworkElement> elements = custom.SelectedElements.ToList();
                foreach (var item in custom.CustomItemsControl.Items)
                {
                    if (item is IPathSegmentControl)
                    {
                        var control = (item as FrameworkElement) as IPathSegmentControl;
                        var paths = control.MuiltiSelectedPath;
                        ClearAllSelectHaveGroupPath(paths);
                    }
                    else if (item is ImageSegment)
                    {
                        SetGroupSelected((item as FrameworkElement), false);
                    }
                    else if (item is PathSegmentView)
                    {
                        SetGroupSelected((item as FrameworkElement), false);
                    }
                }
                custom.SelectedElement = null;
            }
        }

        public void ClearAllSelectHaveGroupPath(IList paths)
        {
            foreach (var path in paths)
            {
                SetGroupSelected(path as FrameworkElement, false);
            }
        }


        /// <summary>
        /// Changes only the group's IsSelected, not the element's own model. Nothing happens when
        /// the DataContext is not an ISegmentDataModel or the model has no group.
        /// </summary>
        public void SetGroupSelected(FrameworkElement element, bool isSelected)
        {
            var groupModel = (element.DataContext as ISegmentDataModel)?.GetGroupModel();
            if (groupModel != null)
            {
                groupModel.IsSelected = isSelected;
            }
        }


        /// <summary>
        /// NaN in all four bounds, together with a null brush, stands for "no selection rectangle".
        /// </summary>
        private void ClearSelectRect()
        {
            SelectRectLeft = double.NaN;
            SelectRectTop = double.NaN;
            SelectRectWidth = double.NaN;
            SelectRectHeight = double.NaN;
            SelectRectBrush = null;
        }

        /// <summary>
        /// Returns the first child Path whose IsUse attached value is false, skipping the path
        /// named "BackGroudPath". Matrix segments are ordered by Uid and others by Name, so the
        /// pick is the same every time. For example, with paths a (used), b and c (unused), it
        /// returns b. It returns null for elements that are not path controls, and when every path
        /// is in use.
        /// </summary>
        private Path GetNotUsePath(UIElement element)
        {
            if (!(element is IPathSegmentControl))
                return null;
            IEnumerable<Path> paths;
            if (element is MatrixSegment)
            {
                paths = UiHelpers.FindVisualChildren<Path>(element)
                                 .OrderBy(children => children.Uid);
            }
            else
            {
                paths = UiHelpers.FindVisualChildren<Path>(element)
                                 .OrderBy(children => children.Name);
            }

            foreach (var path in paths)
            {
                var use = SegmentProperty.GetIsUse(path);
                if (!use && path.Name != "BackGroudPath")
                {
                    return path;
                }
            }


            return null;

        }

    }
}
