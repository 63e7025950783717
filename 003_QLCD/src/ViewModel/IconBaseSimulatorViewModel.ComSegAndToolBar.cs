/*
 * Keeps the icon-based LCD simulator's COM/SEG table, canvas elements and undo history in step
 * when the user changes columns, background, selection position, COM/SEG counts, zoom or arrow-key
 * nudges. Each handler changes the live state first (DataGrid columns, ComSegTable rows, Canvas
 * positions or model properties) and then pushes one or more records to UndoRedoManager holding
 * old and new values. Steps that drop out of the table, through hidden columns or smaller COM/SEG
 * counts, are cleared from every element in Elements through ClearElementHaveStepModel, and the
 * models it returns are stored so undo can restore them. The selection-rectangle handlers share
 * SelectRectStartPoint, OldSelectItemsValue and IsSelectRectIsMove and expect mouse down, then
 * move, then up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Linq;
using GalaSoft.MvvmLight;
using Q_LCD.Component;
using Q_LCD.Core.Enum;
using Q_LCD.Model;
using Q_LCD.Model.LdbFile;
using Q_LCD.Model.Project;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Model.UndoRedo.Info;
using Q_LCD.Service;
using Q_LCD.View;

namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        #region ComSegTable

        /// <summary>
        /// Shows the column settings dialog and applies its result; nothing changes if the dialog
        /// returns false. Only columns whose visibility really changes are recorded, so reopening
        /// the dialog without edits adds no undo entry.
        /// </summary>
        private void ComSegTableSettingClick(DataGrid e)
        {
            ComSegTableSettingViewModel dataContext = new ComSegTableSettingViewModel(e.Columns);
            if (DialogService.ShowDialog<ComSegTableSettingDialog>(this, dataContext, true) == false)
            {
                return;
            }
            // Display indexes of columns that become hidden now; they are used below as positions
            // into each sentence's step list, so a column's DisplayIndex must match its step
            // position in Sentence.
            List<int> hasSetVisibilityIndex = new List<int>();

            List<DataGridColumn> enableColumns = new List<DataGridColumn>();
            List<DataGridColumn> disEnableColumns = new List<DataGridColumn>();

            foreach (DataGridColumn column in dataContext.EnableColumns)
            {
                if (column.Visibility != Visibility.Visible)
                {
                    column.Visibility = Visibility.Visible;
                    enableColumns.Add(column);
                }
            }
            foreach (DataGridColumn column in dataContext.DisableColumns)
            {
                if (column.Visibility != Visibility.Collapsed)
                {
                    column.Visibility = Visibility.Collapsed;
                    hasSetVisibilityIndex.Add(column.DisplayIndex);
                    disEnableColumns.Add(column);
                }
            }
            // Maps each now-hidden step to every segment data model that referred to it, collected
            // across all elements and all COM rows.
            Dictionary<IconComSegStepModel, List<ISegmentDataModel>> dir = new Dictionary<IconComSegStepModel, List<ISegmentDataModel>>();
            foreach (IconComSegSentenceModel item in ComSegTable)
            {
                foreach (int i in hasSetVisibilityIndex)
                {
                    // A position outside a sentence's step list throws here and the empty catch
                    // skips only that step, so the other rows and columns are still handled.
                    try
                    {
                        IconComSegStepModel step = item.Sentence[i];
                        foreach (FrameworkElement element1 in Elements)
                        {
                            List<ISegmentDataModel> models = ClearElementHaveStepModel(element1, step);
                            if (models.Count > 0)
                            {
                                if (dir.ContainsKey(step))
                                {
                                    dir[step].AddRange(models);
                                }
                                else
                                {
                                    dir.Add(step, models);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // Called once per cleared step after all clearing is done, so the element list sees
            // the final set of freed steps.
            foreach (KeyValuePair<IconComSegStepModel, List<ISegmentDataModel>> segment in dir)
            {
                SetUseElementList(Elements, segment.Key);
            }
            // Flattens the map into one undo entry per segment model: OldValue is the step it
            // used, NewValue null, so undo can reattach the step.
            List<SegmentModelDataInfo> segmentModelDataInfos = new List<SegmentModelDataInfo>();
            foreach (KeyValuePair<IconComSegStepModel, List<ISegmentDataModel>> foo in dir)
            {
                IconComSegStepModel key = foo.Key;
                foreach (ISegmentDataModel segmentDataModel in foo.Value)
                {
                    segmentModelDataInfos.Add(new SegmentModelDataInfo()
                    {
                        Model = segmentDataModel,
                        OldValue = key,
                        NewValue = null
                    });
                }
            }
            // The step bindings, the shown columns and the hidden columns each get their own undo
            // record, and only when that list has entries.
            if (segmentModelDataInfos.Count > 0)
            {
                UndoRedoManager.Add(new UndoRedoMuiltiComSegData(this, segmentModelDataInfos,
                    this, "ComSegTableSettingClick"));
            }
            if (enableColumns.Count > 0)
            {
                UndoRedoManager.Add(new UndoRedoDataGridColumnVisibilityData(this, enableColumns, true, "ComSegTableSettingClick"));
            }
            if (disEnableColumns.Count > 0)
            {
                UndoRedoManager.Add(new UndoRedoDataGridColumnVisibilityData(this, disEnableColumns, false, "ComSegTableSettingClick"));
            }
            // Refreshes the highlighted paths of a selected path-based control, because some of
            // its paths may have just lost their step.
            if (SelectImage is IPathSegmentControl)
            {
                (SelectImage as IPathSegmentControl).SetSelectedPath(GetNotUsePath(SelectImage));
            }
        }
        /// <summary>
        /// Returns the DisplayIndex of every column with the given visibility, in collection order;
        /// an empty collection gives an empty list.
        /// </summary>
        private List<int> GetSegColumnVisibilityIndex(ObservableCollection<DataGridColumn> columns, Visibility visibility)
        {
            List<int> indexs=new List<int>();
            foreach (DataGridColumn column in columns)
            {
                if (column.Visibility == visibility)
                {
                    indexs.Add(column.DisplayIndex);
                }
            }
            return indexs;
        }
        /// <summary>
        /// Lets the user pick a new panel background colour, with the dialog preset to white;
        /// cancelling leaves the background unchanged.
        /// </summary>
        private void BackgroundChangeColorEvent()
        {
            ColorDialogEng colorDialogEng = ColorDialog;
            colorDialogEng.Color = System.Drawing.Color.White;
            if (colorDialogEng.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            System.Drawing.Color color = colorDialogEng.Color;
            // FromRgb drops the picked alpha and gives an opaque colour, so only R, G and B matter
            // for the change check below.
            var nColor = System.Windows.Media.Color.FromRgb(color.R, color.G, color.B);
            var nBrush = new SolidColorBrush(nColor);
            SolidColorBrush oldBrush=IconBaseSimulatoModel.BackgroundColor;

            // The new brush is applied before the undo record is built; the old brush is kept so
            // undo can put it back.
            IconBaseSimulatoModel.BackgroundColor = nBrush;

            List<Tuple<string, object, object>> muilt = new List<Tuple<string, object, object>>();
            // Compares channels rather than brushes because the new brush is always a fresh
            // object; picking the same colour adds no undo entry.
            if (nBrush.Color.R != oldBrush.Color.R || nBrush.Color.G != oldBrush.Color.G || nBrush.Color.B != oldBrush.Color.B)
            {
                muilt.Add(System.Tuple.Create("BackgroundColor", (object)oldBrush, (object)nBrush));
            }
            if (muilt.Count > 0)
            {
                AddUndoMuiltData(IconBaseSimulatoModel, muilt, "BackgroundChangeColorEvent");
            }
        }
        /// <summary>
        /// Switches the COM rows between normal and reversed order using _isComReverse, which the
        /// check box is expected to have set already.
        /// </summary>
        private void ComReverseCheckedEvent(DataGrid e)
        {
            // Cell selection is cleared before the rows are reordered, so no selected cell is left
            // in a row that has moved.
            e.UnselectAllCells();
            // A null CustomSort returns the collection view to the order of ComSegTable.
            ComSegTableListCollectionView.CustomSort = _isComReverse ? new SentenceModelReverseSorter() : null;
        }

        #endregion ComSegTable

        #region Items

        /// <summary>
        /// Turns the current multi-selection into one custom segment: deletes the selected
        /// elements, builds a segment from them, saves it to an ldb file, adds one copy to the icon
        /// library and places another copy on the canvas.
        /// </summary>
        private void AddCustomEvent()
        {
            List<FrameworkElement> lists = _selectElements;
            // The selection rectangle's geometry is read before ClearSelectRect runs below,
            // because the new segment's size and position come from these values.
            double width = SelectRectWidth, height = SelectRectHeight, left = SelectRectLeft, top = SelectRectTop;
            List<IconComSegStepModel> noUsed=new List<IconComSegStepModel>();
            foreach (FrameworkElement element in lists)
            {
                // Each deleted element gets its own undo record holding the segment models
                // DelElement returned with the steps they had, so undo can re-add the element with
                // its bindings.
                List<SegmentModelDataInfo> segmentModelDataInfos = DelElement(element).Select(info => new SegmentModelDataInfo()
                {
                    Model = info.Key,
                    NewValue = null,
                    OldValue = info.Value
                }).ToList();
                var dataInfos = new Dictionary<FrameworkElement, List<SegmentModelDataInfo>>()
                {
                    {element,segmentModelDataInfos}
                };
                UndoRedoManager.Add(new UndoRedoDelIconElement(this, Elements, dataInfos, this, "AddCustomEvent"));
            }
            foreach (IconComSegStepModel step in noUsed)
            {
                SetUseElementList(Elements, step);
            }
            ClearSelectRect();
            SegmentService service = new SegmentService();
            // The list is copied with ToList before being passed on.
            var cusSeg = service.CreatCustomSegment(lists.ToList(), new Size(width, height), top, left);
            CustomSegmentModel customSegmentModel = cusSeg.DataContext as CustomSegmentModel;
            if (customSegmentModel != null)
            {
                customSegmentModel.Name = GetNewIconName(cusSeg);
            }

            // The ldb info is built from the simulator model, written by SaveToLdbFile, and then
            // kept on the custom model as its Info.
            IconBaseSimulatorModel iconBaseSimulatorModel = DataService.GetIconBaseSimulatoModel();
            LdbFileInfo ldbFileInfo = service.ConvertToLdbInfo(cusSeg, iconBaseSimulatorModel);
            service.SaveToLdbFile(ldbFileInfo, null);
            if (customSegmentModel != null)
            {
                customSegmentModel.Info = ldbFileInfo;
            }

            IconSegmentDataBaseModel segmentDataBaseModel = DataService.GetIconDataBase();
            // The library copy is reset to Left 0 and Top 0, so its stored position does not carry
            // the canvas coordinates; its DataContext must be an AbstractSegmentModel or the next
            // lines throw.
            FrameworkElement segment = service.CopySegmentElement(cusSeg, true);
            AbstractSegmentModel sgDataContext = segment.DataContext as AbstractSegmentModel;
            sgDataContext.Left = 0;
            sgDataContext.Top = 0;
            segmentDataBaseModel.Add(segment);
            UndoRedoManager.Add(new UndoRedoIconListCollection(this, segmentDataBaseModel.Items, new List<FrameworkElement>()
                {segment}, NotifyCollectionChangedAction.Add, "AddCustomEvent"));

            // A second, separate copy goes on the canvas with the selection's width and height;
            // library and canvas never share one element.
            FrameworkElement newElement = service.CopySegmentElement(cusSeg, true);
            AbstractSegmentModel newDataContext = newElement.DataContext as AbstractSegmentModel;
            newDataContext.Width = width;
            newDataContext.Height = height;
            Elements.Add(newElement);
            UndoRedoManager.Add(new UndoRedoAddIconElement(this, Elements, new List<FrameworkElement>() {newElement}, "AddCustomEvent"));

            // Runs after the canvas add so the icon count includes the new element.
            UpdateIconCount();
        }



        #endregion Items

        #region SelectRect
        /// <summary>
        /// Starts a drag of the selected elements: stores the press point inside the rectangle and
        /// each element's Canvas position so mouse up can build the undo record.
        /// </summary>
        private void SelectRectMouseDownEvent(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (_selectElements.Count <= 0)
                {
                    return;
                }
                // NaN marks a press with no usable start point; the move handler ignores the drag
                // until a real point is stored.
                SelectRectStartPoint = new Point(double.NaN, double.NaN);
                Rectangle rect = e.Source as Rectangle;
                if (rect == null)
                {
                    return;
                }
                SelectRectStartPoint = e.GetPosition(rect);

                OldSelectItemsValue = new List<Tuple<FrameworkElement, double, double>>();
                foreach (FrameworkElement element in _selectElements)
                {
                    double left = Canvas.GetLeft(element);
                    double top = Canvas.GetTop(element);
                    OldSelectItemsValue.Add(new Tuple<FrameworkElement, double, double>(element, left, top));
                }
            }
        }

        /// <summary>
        /// Set by a mouse move that shifted the selection and read and cleared on mouse up, so a
        /// click without movement records no undo.
        /// </summary>
        private bool IsSelectRectIsMove { get; set; }
        /// <summary>
        /// Moves the selection rectangle and every selected element by the same delta while the
        /// left button is held.
        /// </summary>
        private void SelectRectMouseMoveEvent(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Rectangle rect = e.Source as Rectangle;
                if (rect == null)
                {
                    return;
                }
                if (_selectElements.Count <= 0)
                {
                    return;
                }
                if (double.IsNaN(SelectRectStartPoint.X) && double.IsNaN(SelectRectStartPoint.Y))
                {
                    return;
                }
                // Mouse capture keeps move events coming to the rectangle even when the pointer
                // leaves it during a fast drag.
                rect.CaptureMouse();
                Point sp = e.GetPosition(rect);
                double tmpTop = SelectRectTop + sp.Y - SelectRectStartPoint.Y;
                double tmpLeft = SelectRectLeft + sp.X - SelectRectStartPoint.X;
                // A negative edge snaps to 0, but an edge that would pass PanelWidth keeps the old
                // left, so that axis does not move at all. Example: left 100, width 50, panel 400,
                // pointer moved 20 gives 120, and 120+50 is within 400, so everything shifts by
                // 20.
                double tmpLeftIndex = tmpLeft < 0 ?
                    0 :
                    tmpLeft + SelectRectWidth > PanelWidth ?
                        SelectRectLeft :
                        tmpLeft;
                double tmpTopIndex =
                    tmpTop < 0 ?
                        0 :
                        tmpTop + SelectRectHeight > PanelHeight ?
                            SelectRectTop :
                            tmpTop;
                // operaX and operaY are the clamped deltas, so elements move exactly as far as the
                // rectangle does, keeping their offsets inside it.
                double operaX = tmpLeftIndex - SelectRectLeft;
                double operaY = tmpTopIndex - SelectRectTop;
                SelectRectTop = tmpTopIndex;
                SelectRectLeft = tmpLeftIndex;

                foreach (FrameworkElement element in _selectElements)
                {
                    double oldLeft = Canvas.GetLeft(element);
                    double oldTop = Canvas.GetTop(element);
                    Canvas.SetLeft(element, oldLeft + operaX);
                    Canvas.SetTop(element, oldTop + operaY);
                }
                IsSelectRectIsMove = true;
            }
        }
        /// <summary>
        /// Ends a drag and records one undo entry holding the old and new Left and Top of every
        /// element that has an AbstractSegmentModel.
        /// </summary>
        private void SelectRectMouseUpEvent(MouseEventArgs e)
        {
            (e.Source as Rectangle)?.ReleaseMouseCapture();
            if (IsSelectRectIsMove)
            {
                IsSelectRectIsMove = false;

                // With no snapshot from mouse down there are no old positions to record, so only
                // the move flag is reset.
                if (OldSelectItemsValue==null||OldSelectItemsValue.Count<=0)
                {
                    return;
                }
                Dictionary<AbstractSegmentModel,List<Tuple<string,object,object>>> dicDatas=new Dictionary<AbstractSegmentModel, List<Tuple<string, object, object>>>();
                foreach (Tuple<FrameworkElement, double, double> tuple in OldSelectItemsValue)
                {
                    AbstractSegmentModel abd = tuple.Item1.DataContext as AbstractSegmentModel;
                    if (abd != null)
                    {
                        // The new position is read from the model's Left and Top, not from the
                        // Canvas, so the model must already follow the moved element.
                        double oldLeft = tuple.Item2, oldTop = tuple.Item3, newLeft = abd.Left, newTop = abd.Top;
                        Tuple<string, object, object> left = Tuple.Create("Left", (object)oldLeft, (object)newLeft);
                        Tuple<string, object, object> top = Tuple.Create("Top", (object)oldTop, (object)newTop);
                        List<Tuple<string, object, object>> values = new List<Tuple<string, object, object>>()
                        {
                            left,top
                        };
                        dicDatas.Add(abd,values);
                    }
                }
                if (dicDatas.Count>0)
                {
                    UndoRedoManager?.Add(new UndoRedoMultiIconDatas(this,dicDatas,"SelectRectMouseUpEvent"));
                }
                // The snapshot is dropped so a later mouse up cannot reuse stale positions.
                OldSelectItemsValue = null;
            }
        }

        #endregion SelectRect

        #region Com Seg

        /// <summary>
        /// Resizes the COM/SEG table when the project's ComCount or SegCount changes in icon-based
        /// mode; other modes and other properties are ignored.
        /// </summary>
        private void Service_ProjectComSegValueChangedEvent(object sender, string propertyName, int oldValue,
            int newVlaue, LcdProjectModel projectModel)
        {
            if (projectModel.Mode != LcdMode.IconBased)
            {
                return;
            }
            if (propertyName != "ComCount" && propertyName != "SegCount")
            {
                return;
            }
            // Only one of the two counts changes per event, so the other is read from the project
            // for both old and new. Example: ComCount 4 to 8 with SegCount 32 gives oldcom 4,
            // newcom 8, oldseg and newseg 32.
            int oldcom = propertyName == "ComCount" ? oldValue : projectModel.ComCount;
            int oldseg = propertyName == "ComCount" ? projectModel.SegCount : oldValue;
            int newcom = propertyName == "ComCount" ? newVlaue : projectModel.ComCount;
            int newseg = propertyName == "ComCount" ? projectModel.SegCount : newVlaue;

            List<IconComSegStepModel> noUsed = new List<IconComSegStepModel>();
            // Columns are resized before rows, so the rows AddCom creates are built with the new
            // SEG count and are not widened again by AddSeg.
            List<IconComSegStepModel> segdel = SegValueChange(newcom, newseg);
            if (segdel != null)
            {
                foreach (IconComSegStepModel step in segdel)
                {
                    if (!noUsed.Contains(step))
                    {
                        noUsed.Add(step);
                    }
                }
            }
            List<IconComSegStepModel> comdel = ComValueChange(newcom, newseg);
            if (comdel != null)
            {
                foreach (IconComSegStepModel step in comdel)
                {
                    if (!noUsed.Contains(step))
                    {
                        noUsed.Add(step);
                    }
                }
            }

            // For each step that left the table, gathers the distinct segment models that used it
            // across all elements, so undo can rebind them.
            Dictionary<IconComSegStepModel, List<ISegmentDataModel>> noUsedSeg = new Dictionary<IconComSegStepModel, List<ISegmentDataModel>>();
            foreach (IconComSegStepModel step in noUsed)
            {
                List<ISegmentDataModel> oldError = new List<ISegmentDataModel>();
                foreach (FrameworkElement frameworkElement in Elements)
                {
                    List<ISegmentDataModel> models = ClearElementHaveStepModel(frameworkElement, step);
                    foreach (ISegmentDataModel model in models)
                    {
                        if (!oldError.Contains(model))
                        {
                            oldError.Add(model);
                        }
                    }
                }
                if (oldError.Count > 0)
                {
                    if (noUsedSeg.ContainsKey(step))
                    {
                        noUsedSeg[step].AddRange(oldError);
                    }
                    else
                    {
                        noUsedSeg.Add(step,oldError);
                    }
                }
            }
            ClearAllSelected();
            // A null result means that count did not change; an undo record is added whenever
            // either count changed, even if no steps were freed, as when counts only grow.
            if (segdel!=null||comdel!=null)
            {
                UndoRedoManager.Add(new UndoRedoComSegColumnData(this,oldcom,newcom,oldseg,newseg,noUsedSeg, this
                    , "Service_ProjectComSegValueChangedEvent"));
            }
        }

        /// <summary>
        /// Brings the column count to seg by cutting or adding columns at the end. Returns null
        /// when the count already matches, the removed steps when shrinking, and an empty list when
        /// growing.
        /// </summary>
        public List<IconComSegStepModel> SegValueChange(int com, int seg)
        {
            List<IconComSegStepModel> segmentModelDatas = new List<IconComSegStepModel>();

            if (seg == ComSegTableColumns.Count)
            {
                return null;
            }
            if (seg < ComSegTableColumns.Count)
            {
                int count = ComSegTableColumns.Count - seg;
                segmentModelDatas.AddRange(DelSeg(count));
            }
            else if (seg > ComSegTableColumns.Count)
            {
                int count = seg - ComSegTableColumns.Count;
                AddSeg(count);
            }
            return segmentModelDatas;
        }

        /// <summary>
        /// Brings the row count to com by removing or appending rows at the end, with the same
        /// null, removed steps or empty-list results as SegValueChange.
        /// </summary>
        public List<IconComSegStepModel> ComValueChange(int com, int seg)
        {
            List<IconComSegStepModel> segmentModelDatas = new List<IconComSegStepModel>();
            if (com == ComSegTable.Count)
            {
                return null;
            }
            if (com < ComSegTable.Count)
            {
                int count = ComSegTable.Count - com;
                segmentModelDatas.AddRange(DelCom(count));
            }
            else if (com > ComSegTable.Count)
            {
                int count = com - ComSegTable.Count;
                AddCom(count, seg);
            }

            return segmentModelDatas;
        }

        /// <summary>
        /// Removes the last count columns and the last count steps of every sentence, and returns
        /// the non-null removed steps. Example: 10 columns and count 3 removes indexes 9, 8 and 7.
        /// </summary>
        private List<IconComSegStepModel> DelSeg(int count)
        {
            int column = count;
            ObservableCollection<DataGridColumn> columns = ComSegTableColumns;
            // The starting count is fixed before removal, so each pass removes the current last
            // column.
            int columeCount = columns.Count;
            ObservableCollection<IconComSegSentenceModel> com = ComSegTable;
            for (int i = 1; i <= column; i++)
            {
                columns.RemoveAt(columeCount - i);
            }
            List<IconComSegStepModel> segmentModelDatas = new List<IconComSegStepModel>();
            foreach (IconComSegSentenceModel iconComSegSentenceModel in com)
            {
                int count1 = iconComSegSentenceModel.Sentence.Count;
                for (int i = 1; i <= column; i++)
                {
                    int index = count1 - i;
                    IconComSegStepModel model = iconComSegSentenceModel.Sentence[index];
                    iconComSegSentenceModel.Sentence.RemoveAt(index);
                    if (model != null)
                    {
                        segmentModelDatas.Add(model);
                    }
                }
            }
            return segmentModelDatas;
        }

        /// <summary>
        /// Appends count steps to every row and count new columns. The new steps take the row's
        /// index as ComIndex and continue SegIndex from the old column count, so 10 columns plus 2
        /// gives SegIndex 10 and 11.
        /// </summary>
        private void AddSeg(int count)
        {
            int column = count;
            ObservableCollection<DataGridColumn> columns = ComSegTableColumns;
            int columeCount = columns.Count;
            foreach (IconComSegSentenceModel com in ComSegTable)
            {
                int startIndex = ComSegTable.IndexOf(com);
                for (int i = 0; i < column; i++)
                {
                    com.Sentence.Add(new IconComSegStepModel()
                    {
                        ComIndex = startIndex,
                        SegIndex = columeCount + i
                    });
                }
            }
            for (int i = 0; i < column; i++)
            {
                int mCount = columeCount + i;
                DataGridColumn dataGridColumn = IconBaseSimulatoModel.CreatDataGridColumn(mCount);
                columns.Add(dataGridColumn);
            }
        }

        /// <summary>
        /// Removes the last count rows from the bottom up and returns their non-null steps, so
        /// freed bindings can be cleared and later restored.
        /// </summary>
        private List<IconComSegStepModel> DelCom(int count)
        {
            int rows = count;
            int com = ComSegTable.Count;
            List<IconComSegStepModel> segmentModelDatas = new List<IconComSegStepModel>();
            for (int i = 1; i <= rows; i++)
            {
                int delIndex = com - i;
                foreach (IconComSegStepModel iconComSegStepModel in ComSegTable[delIndex].Sentence)
                {
                    if (iconComSegStepModel != null)
                    {
                        segmentModelDatas.Add(iconComSegStepModel);
                    }
                }
                ComSegTable.RemoveAt(delIndex);
            }
            return segmentModelDatas;
        }

        /// <summary>
        /// Appends count rows whose COM indexes continue from the current row count; each row is
        /// created with segCount steps.
        /// </summary>
        private void AddCom(int count, int segCount)
        {
            int rows = count;
            int com = ComSegTable.Count;
            for (int i = 0; i < rows; i++)
            {
                IconComSegSentenceModel model = IconBaseSimulatoModel.CreatIconComSegSentenceModel(i + com, segCount);
                ComSegTable.Add(model);
            }
        }

        #endregion Com Seg

        #region ControlEvents

        /// <summary>
        /// After the view loads, each image segment whose DataContext is an ImageSegmentModel
        /// refreshes its displayed image; other element types are skipped.
        /// </summary>
        private void ControlLoadedEvent(EventArgs e)
        {
            ObservableCollection<FrameworkElement> elements = Elements;
            if (elements.Count <= 0)
            {
                return;
            }
            foreach (FrameworkElement element in elements)
            {
                if (element is ImageSegment)
                {
                    (element.DataContext as ImageSegmentModel)?.UpdateDisplayImage();
                }
            }
        }
        #endregion ControlEvents

        #region ToolBar

        /// <summary>
        /// Zoom is kept between 0.6 and 2 in steps of 0.2; this check enables zoom in and the
        /// method below repeats it.
        /// </summary>
        private bool CanZoomIn()
        {
            return Scale < 2;
        }

        /// <summary>
        /// The early return stops a direct call from going past the upper bound when the command
        /// check is not applied.
        /// </summary>
        private void ZoomInMethod()
        {
            if (Scale >= 2)
            {
                return;
            }
            if (Scale < 1)
            {
                Scale += 0.2;
            }
            else
            {
                Scale += 0.2;
            }
        }

        /// <summary>
        /// Enables zoom out only while Scale is above the 0.6 floor.
        /// </summary>
        private bool CanZoomOut()
        {
            return Scale > 0.6;
        }

        private void ZoomOutMethod()
        {
            if (Scale <= 0.6)
            {
                return;
            }
            if (Scale <= 1)
            {
                Scale -= 0.2;
            }
            else
            {
                Scale -= 0.2;
            }
        }

        /// <summary>
        /// Flips the grid-lines flag; the view reads IsShowGridLines to show or hide the lines.
        /// </summary>
        private void GridLinesClick()
        {
            IsShowGridLines = !IsShowGridLines;
        }
        #endregion ToolBar

        #region key

        /// <summary>
        /// Arrow down nudges the selected element by one pixel. The bottom limit is the background
        /// image's pixel height when there is a background, otherwise PanelHeight.
        /// </summary>
        private void KeyDownEvent()
        {
            if (SelectImage == null)
            {
                return;
            }
            FrameworkElement selectImage = SelectImage;
            double height = PanelHeight;
            BitmapSource source = IconBaseSimulatoModel.Background;
            if (source != null)
            {
                height = source.PixelHeight;
            }
            double oldTop = Canvas.GetTop(selectImage);
            // If one more pixel would push the bottom edge past the limit, the element is pinned
            // flush to it. Example: limit 200, height 30, top 170 gives 171+30 over 200, so top
            // stays 170.
            double newTop = oldTop + 1 + selectImage.ActualHeight > height
                                ? height - selectImage.ActualHeight
                                : oldTop + 1;
            // The Canvas position changes even when the element has no AbstractSegmentModel; only
            // the undo record needs that model.
            Canvas.SetTop(selectImage, newTop);
            AbstractSegmentModel dataContext = selectImage.DataContext as AbstractSegmentModel;
            if (dataContext == null)
            {
                return;
            }
            // A move that the clamp turned into no change records no undo entry.
            if (oldTop == newTop)
            {
                return;
            }
            Tuple<string, object, object> top = System.Tuple.Create("Top", (object)oldTop, (object)newTop);
            List<Tuple<string, object, object>> values = new List<Tuple<string, object, object>> { top };
            AddUndoMuilt(dataContext, values, "KeyDownEvent");
        }

        /// <summary>
        /// Arrow up moves the element up one pixel and stops at 0; undo is recorded only when the
        /// top really changed.
        /// </summary>
        private void KeyUpEvent()
        {
            if (SelectImage == null)
            {
                return;
            }
            FrameworkElement selectImage = SelectImage;
            double oldTop = Canvas.GetTop(selectImage);
            double newTop = oldTop - 1 < 0 ? 0 : oldTop - 1;
            Canvas.SetTop(selectImage, newTop);
            AbstractSegmentModel dataContext = selectImage.DataContext as AbstractSegmentModel;
            if (dataContext == null)
            {
                return;
            }
            if (oldTop == newTop)
            {
                return;
            }
            Tuple<string, object, object> top = System.Tuple.Create("Top", (object)oldTop, (object)newTop);
            List<Tuple<string, object, object>> values = new List<Tuple<string, object, object>> { top };
            AddUndoMuilt(dataContext, values, "KeyUpEvent");
        }

        /// <summary>
        /// Arrow left moves the element left one pixel and stops at 0, recording Left in undo the
        /// same way as the vertical moves.
        /// </summary>
        private void KeyLeftEvent()
        {
            if (SelectImage == null)
            {
                return;
            }
            FrameworkElement selectImage = SelectImage;
            double oldLeft = Canvas.GetLeft(selectImage);
            double newLeft = oldLeft - 1 < 0 ? 0 : oldLeft - 1;
            Canvas.SetLeft(selectImage, newLeft);
            AbstractSegmentModel dataContext = selectImage.DataContext as AbstractSegmentModel;
            if (dataContext == null)
            {
                return;
            }
            if (oldLeft == newLeft)
            {
                return;
            }
            Tuple<string, object, object> left = System.Tuple.Create("Left", (object)oldLeft, (object)newLeft);
            List<Tuple<string, object, object>> values = new List<Tuple<string, object, object>> { left };

            AddUndoMuilt(dataContext, values, "KeyLeftEvent");
        }

        /// <summary>
        /// Arrow right moves the element one pixel and pins its right edge to the background's
        /// pixel width, or to PanelWidth when there is no background.
        /// </summary>
        private void KeyRightEvent()
        {
            if (SelectImage == null)
            {
                return;
            }
            FrameworkElement selectImage = SelectImage;
            double width = PanelWidth;
            BitmapSource source = IconBaseSimulatoModel.Background;
            if (source != null)
            {
                width = source.PixelWidth;
            }
            double oldLeft = Canvas.GetLeft(selectImage);
            double newLeft = oldLeft + 1 + selectImage.ActualWidth > width
                                 ? width - selectImage.ActualWidth
                                 : oldLeft + 1;
            Canvas.SetLeft(selectImage, newLeft);
            AbstractSegmentModel dataContext = selectImage.DataContext as AbstractSegmentModel;
            if (dataContext == null)
            {
                return;
            }
            if (oldLeft == newLeft)
            {
                return;
            }
            Tuple<string, object, object> left = System.Tuple.Create("Left", (object)oldLeft, (object)newLeft);
            List<Tuple<string, object, object>> values = new List<Tuple<string, object, object>> {left};

            AddUndoMuilt(dataContext, values, "KeyRightEvent");
        }

        #endregion key
    }
}
