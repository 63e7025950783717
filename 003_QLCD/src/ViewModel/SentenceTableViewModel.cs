/*
 * Drives a WPF DataGrid that edits a list of display steps, each with a sentence number, an order
 * within that sentence, a picture element and an effect. The view binds its grid events and
 * buttons to the commands here, which receive the grid, a row or the event args directly and then
 * reorder or renumber the shared Steps collection. Renumbering walks Steps by list position, so
 * Steps is expected to stay sorted by sentence and then by order. Sentence edits rely on
 * BeginningEdit running before the commit: it fills the values the sentence drop-down may offer
 * and may call BeginEdit, and the commit handler then compares the new value against the model's
 * Backup. Removals from the image list are watched so that steps drop references to a deleted
 * picture.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Q_LCD.Core.Enum;
using Q_LCD.Model.Message;
using Q_LCD.Model.SentenceData;
using Q_LCD.Service;
using Q_LCD.Model.SentenceData.EffectSetting;
using Q_LCD.Model.Image;
using Q_LCD.View;

namespace Q_LCD.ViewModel
{
    /// <summary>
    /// Holds the image list and step list loaded from IDataService, and opens the effect parameter
    /// dialogs through IDialogService.
    /// </summary>
    public class SentenceTableViewModel:ViewModelBase
    {
        private ObservableCollection<ImageDataModel> _imageDatas;
        private ObservableCollection<MartixStepModel> _steps;
        /// <summary>
        /// Values offered by the sentence column's drop-down, refilled by SentenceBeginningEdit
        /// each time a sentence cell starts editing.
        /// </summary>
        private List<int> _senetenceComboxList = new List<int>();


        public SentenceTableViewModel(IDataService dataService,IDialogService dialogService)
        {
            this.DataService  = dataService ;
            this.DialogService = dialogService;
            // The CollectionChanged handler is attached to the collection returned here; assigning
            // another collection through ImageDatas later does not move the subscription.
            ImageDatas = this.DataService.GetImageFiles();
            Steps = this.DataService.GetMartixSteps();
            ImageDatas.CollectionChanged+=ImageDatas_CollectionChanged;
        }
        private IDataService DataService{ get; set;}

        private IDialogService DialogService{get;set;}

        public ObservableCollection<ImageDataModel> ImageDatas
        {
            get { return _imageDatas; }
            set
            {
                _imageDatas = value;
                RaisePropertyChanged("ImageDatas");
            }
        }

        public ObservableCollection<MartixStepModel> Steps
        {
            get { return _steps; }
            set {
                // Assigning the same collection again raises no change notification.
                if(_steps==value)
                    return;
                _steps = value; 
                RaisePropertyChanged("Steps");
            }
        }

        public List<int> SentenceComboxList
        {
            get { return _senetenceComboxList; }
            set { 
                _senetenceComboxList = value;
                RaisePropertyChanged("SentenceComboxList");
            }
        }

        /// <summary>
        /// Each command is created on first read and the same instance is returned afterwards; its
        /// type parameter is what the view's binding must pass as the command parameter.
        /// </summary>
        private RelayCommand<DataGrid> _sentenceComboBoxDropDownClosedCommand;
        public ICommand SentenceComboBoxDropDownClosedCommand
        {
            get {
                return _sentenceComboBoxDropDownClosedCommand ??
                       (_sentenceComboBoxDropDownClosedCommand = new RelayCommand<DataGrid>(SentenceDropDownClosedEvent));
            }
        }


        /// <summary>
        /// Enabled state comes from CanParameterButtonCoommand, evaluated for the row passed in.
        /// </summary>
        private RelayCommand<DataGridRow> _parameterColumnButtonCommand;
        public ICommand ParameterButtonCommand
        {
            get
            {
                return _parameterColumnButtonCommand ??
                       (_parameterColumnButtonCommand =
                        new RelayCommand<DataGridRow>(ParameterButtonEvent,CanParameterButtonCoommand));
            }
        }


        /// <summary>
        /// Receives CellEditEnding args; only committed edits are acted on.
        /// </summary>
        private RelayCommand<DataGridCellEditEndingEventArgs> _dataGridCellEditingCommand;
        public ICommand DataGridCellEditingCommand
        {
            get {
                return _dataGridCellEditingCommand ??
                       (_dataGridCellEditingCommand =
                        new RelayCommand<DataGridCellEditEndingEventArgs>(DataGridCellEditing));
            }
        }


        private RelayCommand<DataGridBeginningEditEventArgs> _dataGridBeginningEditCommand;
        public ICommand DataGridBeginningEditCommand
        {
            get { return _dataGridBeginningEditCommand ?? (_dataGridBeginningEditCommand = new RelayCommand<DataGridBeginningEditEventArgs>(DataGridBeginningEditEvent)); }
        }


        /// <summary>
        /// The add, insert and remove commands take the grid itself so they can commit pending
        /// edits, read the selected cell and refresh the grid's view.
        /// </summary>
        private RelayCommand<DataGrid> _addSentenceCommand;
        public ICommand AddSentenceCommand
        {
            get { return _addSentenceCommand ?? (_addSentenceCommand = new RelayCommand<DataGrid>(AddSentecneEvent)); }
        }


        private RelayCommand<DataGrid> _insertSentenceCommand;
        public ICommand InsertSentenceCommand
        {
            get { return _insertSentenceCommand ?? (_insertSentenceCommand = new RelayCommand<DataGrid>(InsertSentenceEvent)); }
        }


        private RelayCommand<DataGrid> _removeSentenceCommand;
        public ICommand RemoveSentenceCommand
        {
            get { return _removeSentenceCommand ?? (_removeSentenceCommand = new RelayCommand<DataGrid>(RemoveSentenceEvent)); }
        }


        private RelayCommand<DataGrid> _addStepCommand;
        public ICommand AddStepCommand
        {
            get { return _addStepCommand ?? (_addStepCommand = new RelayCommand<DataGrid>(AddStepEvnent)); }
        }


        private RelayCommand<DataGrid> _insertStepCommand;
        public ICommand InsertStepCommand
        {
            get { return _insertStepCommand ?? (_insertStepCommand = new RelayCommand<DataGrid>(InsertStepEvent)); }
        }


        private RelayCommand<DataGrid> _removeStepCommand;
        public ICommand RemoveStepCommand
        {
            get { return _removeStepCommand ?? (_removeStepCommand = new RelayCommand<DataGrid>(RemoveStepEvent)); }
        }
        private RelayCommand<SelectionChangedEventArgs> _selectionChangeCommand;
        public ICommand SelectionChangedCommand
        {
            get
            {
                return _selectionChangeCommand ??
                       (_selectionChangeCommand = new RelayCommand<SelectionChangedEventArgs>(SelectionChangedEvent));
            }
        }

        /// <summary>
        /// Sends the selected step, or null when nothing is selected, to other view models under
        /// the "SelectionStepChange" token. A selection change that bubbles up from a cell's
        /// drop-down is not a change of the selected step.
        /// </summary>
        private void SelectionChangedEvent(SelectionChangedEventArgs e)
        {
            if (!(e.Source is DataGrid)) return;
            var message = new SelectStepMessage((e.Source as DataGrid)?.SelectedItem as MartixStepModel);
            Messenger.Default.Send(new NotificationMessage<SelectStepMessage>(this,message, "SelectionStepChange"));

        }

        /// <summary>
        /// Only OldItems[0] is checked, and steps are matched to it by reference; a matching step
        /// keeps its place in Steps and only loses its picture.
        /// </summary>
        private void ImageDatas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //   当删除图像时，检测是否有元素引用了 此图像，如果有那么将原有引用除去
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var martixStep in this.Steps)
                {
                    if (martixStep.Element == e.OldItems[0])
                    {
                        martixStep.Element = null;
                    }
                }
            }
        }

        /// <summary>
        /// Commits the pending cell and row edit as soon as the sentence drop-down closes, so
        /// DataGridCellEditing runs with the chosen value without waiting for the user to leave the
        /// cell.
        /// </summary>
        private void SentenceDropDownClosedEvent(DataGrid e)
        {
            e.CommitEdit();
         
        }

        /// <summary>
        /// The parameter button is usable only for a row whose step has a picture and an effect
        /// other than Delay, UnDefined, All0 or All1; a row whose item is not a MartixStepModel
        /// disables it.
        /// </summary>
        private bool CanParameterButtonCoommand(DataGridRow e)
        {
            var model = e?.Item as MartixStepModel;
            if (model == null)
                return false;
            if (model.Element == null || model.Effect == EffectType.Delay ||
                model.Effect == EffectType.UnDefined || model.Effect == EffectType.All0 ||
                model.Effect == EffectType.All1)
            {
                return false;
            }
            return true;
        }

        private void ParameterButtonEvent(DataGridRow e)
        {
            var model = e?.Item as MartixStepModel;
            if (model == null)
                return;
            // The same conditions are checked again so the handler does nothing for those rows
            // even if it is invoked directly.
            if (model.Element == null || model.Effect == EffectType.Delay ||
                model.Effect == EffectType.UnDefined || model.Effect == EffectType.All0 ||
                model.Effect == EffectType.All1)
            {
                return;
            }
            // Each dialog edits a fresh view model seeded from the current setting, and the value
            // is written back only when ShowDialog returns true, so cancelling leaves the setting
            // unchanged. Static opens nothing, and a setting of the wrong type ends the handler
            // without a dialog.
            switch (model.Effect)
            {
                case EffectType.Static:
                    break;
                case EffectType.Marquee:
                    var marqueeEffectSetting = model.EffectSetting as MarqueeEffectSetting;
                    if (marqueeEffectSetting == null)
                    {
                        return;
                    }
                    var vmMarqueeModel = new EffectMarqueeViewModel
                    {
                        MarqueeMode = marqueeEffectSetting.MarqueeMode
                    };
                    if (DialogService.ShowDialog<EffectMarqueeWindow>(this, vmMarqueeModel, true) == true)
                    {
                        marqueeEffectSetting.MarqueeMode = vmMarqueeModel.MarqueeMode;
                    }
                    break;
                case EffectType.Twinkle:
                    var twinkleEffectSetting = model.EffectSetting as TwinkleEffectSetting;
                    if (twinkleEffectSetting == null)
                    {
                        return ;
                    }
                    var vmTwinkleModel = new EffectTwinkleViewModel
                    {
                        Frequency = twinkleEffectSetting.Frequency
                    };
                    if (DialogService.ShowDialog<EffectTwinkleWindow>(this, vmTwinkleModel, true) == true)
                    {
                        twinkleEffectSetting.Frequency = vmTwinkleModel.Frequency;
                    }
                    break;
                case EffectType.Flowing:
                    var flowingEffectSetting = model.EffectSetting as FlowingEffectSetting;
                    if (flowingEffectSetting == null)
                    {
                        return;
                    }
                    var vmFlowingModel = new EffectFlowingViewModel
                    {
                        FlowingMode = flowingEffectSetting.FlowingMode
                    };
                    if (DialogService.ShowDialog<EffectFlowingWindow>(this, vmFlowingModel, true) == true)
                    {
                        flowingEffectSetting.FlowingMode = vmFlowingModel.FlowingMode;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Dispatches on the column header text, lower-cased, so a header in the view that no
        /// longer reads sentence, picture or effect bypasses the matching logic. Cancelled edits
        /// are ignored.
        /// </summary>
        private void DataGridCellEditing(DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                // A column whose header is not one of the three names is ignored here.
                switch (e.Column.Header.ToString().ToLower())
                {
                    case "sentence":
                        SentenceCellEditingCommint(e);
                        break;
                    case "picture":
                        ElementCellEditingCommint(e);
                        break;
                    case "effect":
                        EffectCellEditingCommint(e);
                        break;
                    default:
                        break;
                }
            }
        }
        //处理效果列的编辑代码
        private void EffectCellEditingCommint(DataGridCellEditEndingEventArgs e)
        {
            // Runs after the effect cell commits, when model.Effect already holds the new choice.
            // A setting is replaced only when its type does not match the effect, so choosing the
            // same effect again keeps its edited parameters; every new default has Duration 1.
            var model = e.Row.Item as MartixStepModel;
            if (model == null)
                return;
            //效果类型改变时，替换为对应的默认设置
            switch (model.Effect)
            {
                // UnDefined matches no case, so the existing setting is left as it is.
                case EffectType.Static:
                    if (!(model.EffectSetting is StaticEffectSetting))
                    {
                        model.EffectSetting = new StaticEffectSetting()
                        {
                            Duration = 1
                        };
                    }
                    break;

                case EffectType.Delay:
                    // Delay, All0 and All1 carry no picture, so the reference is dropped;
                    // DataGridBeginningEditEvent also refuses picture edits on these rows.
                    model.Element = null; //清空引用
                    // The trailing step is appended only when the effect changes into this type,
                    // because it sits inside the type check; committing Delay again adds nothing.
                    if (!(model.EffectSetting is DelayEffectSetting))
                    {

                        model.EffectSetting = new DelayEffectSetting()
                        {
                            Duration = 1
                        };
                        //插入一个段落 ，满足功能字
                        //如果是最后一个元素，那么就添加一个新的步骤
                        if (Steps.IndexOf(model) + 1 == Steps.Count)
                        {
                            // Example: with 5 steps and this one at index 4, 4 + 1 == 5, so a
                            // blank step with the same sentence and Order + 1 is appended, giving
                            // the user a next row to fill.
                            Steps.Add(new MartixStepModel()
                            {
                                SentenceIndex = model.SentenceIndex,
                                Order = model.Order+1
                            });
                        }
                    }
                    break;
                case EffectType.All0:
                    model.Element = null; //清空引用
                    if (!(model.EffectSetting is AllZeroEffectSetting))
                    {
                        model.EffectSetting = new AllZeroEffectSetting()
                        {
                            Duration = 1
                        };
                        //插入一个段落 ，满足功能字
                        //如果是最后一个元素，那么就添加一个新的步骤
                        if (Steps.IndexOf(model) + 1 == Steps.Count)
                        {
                            Steps.Add(new MartixStepModel()
                            {
                                SentenceIndex = model.SentenceIndex,
                                Order = model.Order + 1
                            });
                        }
                    }
                    break;
                case EffectType.All1:
                    model.Element = null; //清空引用
                    if (!(model.EffectSetting is AllOneEffectSetting))
                    {
                        model.EffectSetting = new AllOneEffectSetting()
                        {
                            Duration = 1
                        };
                        //插入一个段落 ，满足功能字
                        //如果是最后一个元素，那么就添加一个新的步骤
                        if (Steps.IndexOf(model) + 1 == Steps.Count)
                        {
                            Steps.Add(new MartixStepModel()
                            {
                                SentenceIndex = model.SentenceIndex,
                                Order = model.Order + 1
                            });
                        }
                    }
                    break;

                // Marquee starts at LeftToRight, Twinkle at Frequency 4 and Flowing at
                // LeftToRight; these are the values the parameter dialogs show first.
                case EffectType.Marquee:
                    if (!(model.EffectSetting is MarqueeEffectSetting))
                    {
                        model.EffectSetting = new MarqueeEffectSetting()
                        {
                            Duration = 1,
                            MarqueeMode = MarqueeType.LeftToRight
                        };
                    }
                    break;
                case EffectType.Twinkle:
                    if (!(model.EffectSetting is TwinkleEffectSetting))
                    {
                        model.EffectSetting = new TwinkleEffectSetting()
                        {
                            Duration = 1,
                            Frequency = 4
                        };
                    }

                    break;
                case EffectType.Flowing:
                    if (!(model.EffectSetting is FlowingEffectSetting))
                    {
                        model.EffectSetting = new FlowingEffectSetting()
                        {
                            Duration = 1,
                            FlowingMode = FlowingType.LeftToRight
                        };
                    }
                    break;
            }
        }
        //处理图像元素列的编辑代码
        private void ElementCellEditingCommint(DataGridCellEditEndingEventArgs e)
        {
            //如果该行为最后，并且图像有效，执行添加操作
            var model = e.Row.Item as MartixStepModel;
            // Handles a committed picture cell. Rows other than the last need nothing here.
            if (model == null)
                return;
            //如果是最后一个元素，那么就添加一个新的步骤
            if (Steps.IndexOf(model) + 1 == Steps.Count)
            {
                // Filling a picture into the last row appends a blank step in the same sentence
                // with the next order; leaving the picture empty appends nothing.
                if (model.Element != null)
                    Steps.Add(new MartixStepModel()
                    {
                        SentenceIndex = model.SentenceIndex,
                        Order = model.Order + 1
                    });
            }
        }

        /// <summary>
        /// Called after the sentence combo commits, when model.SentenceIndex already holds the new
        /// value and model.Backup holds the one from before the edit; without a backup the change
        /// is kept with no renumbering. A step moves only to a neighbouring sentence and takes
        /// along the steps between it and that neighbour, so each sentence stays a contiguous run
        /// in Steps.
        /// </summary>
        private void SentenceCellEditingCommint(DataGridCellEditEndingEventArgs e)
        {
            var model = e.Row.Item as MartixStepModel;
            if (model == null)
                return;
            if (model.Backup == null)
                return;
            var newSentenceValue = model.SentenceIndex;
            var oldSentenceValue = model.Backup.SentenceIndex;
            // Moving back: steps of the old sentence that came before this one follow it. Example:
            // sentence 1 = A(1), B(2); sentence 2 = C(1), D(2), E(3); setting D to 1 gives
            // updateList C, E and list C, so C moves to 1, sentence 1 renumbers A, B, C, D as 1 to
            // 4, and E becomes 1.
            if (newSentenceValue < oldSentenceValue)
            {
                var oldOrderValue = model.Backup.Order;
                //被修改的元素
                var updateList = Steps.Where(step => step.SentenceIndex == oldSentenceValue).ToList();
                //判断是否是最后的元素
                var isLastStep = Steps.IndexOf(model) + 1 == Steps.Count;
                //需要修改的值
                var list = updateList.Where(step => step.Order < oldOrderValue).ToList();
                // updateList leaves out the edited step because its index has already changed, so
                // an empty list means it was the only step of its sentence; that move is rejected
                // through CancelEdit unless the step is the last row of Steps.
                if (updateList.Count <= 0 && !isLastStep)
                {
                    if (model.Backup == null)
                        return;
                    model.CancelEdit();
                    return;
                }
                foreach (var step in list)
                {
                    step.SentenceIndex = newSentenceValue;
                }
                //需要重新排序
                var reSortingList = Steps.Where(step => step.SentenceIndex == newSentenceValue).ToList();
                var reSortingList2 = Steps.Where(step => step.SentenceIndex == oldSentenceValue).ToList();
                // Orders are reassigned from list position within Steps for both the new and the
                // old sentence.
                for (int i = 0; i < reSortingList.Count; i++)
                {
                    reSortingList[i].Order = i + 1;
                }
                for (int i = 0; i < reSortingList2.Count; i++)
                {
                    reSortingList2[i].Order = i + 1;
                }
            }
            else if (newSentenceValue > oldSentenceValue)
            {
                // 当修改值大于当初值，
                var oldOrderValue = model.Backup.Order;
                //找到所有更改之前的值
                var updateList = Steps.Where(step => step.SentenceIndex == oldSentenceValue).ToList();
                // Moving forward: steps of the old sentence that come after this one follow it.
                // Example: sentence 1 = A(1), B(2), C(3); sentence 2 = D(1); setting B to 2 gives
                // list C, so C moves to 2, sentence 2 renumbers B, C, D as 1 to 3, and A stays 1.
                var list = updateList.Where(step => step.Order > oldOrderValue).ToList();
                //需要修改的值 如果更改之前 不是倒数最后一个，那么 需要修改其他排序
                if (updateList.Count <= 0 || updateList.Count == list.Count)
                {
                    // Reached when the step was alone in its old sentence or was its first step;
                    // either way the whole old sentence would move and leave it empty, so the
                    // change is rejected through CancelEdit.
                    if (model.Backup == null)
                        return;
                    model.CancelEdit();
                    return;
                }
                foreach (var step in list)
                {
                    step.SentenceIndex = newSentenceValue;
                }
                //需要重新排序
                var reSortingList = Steps.Where(step => step.SentenceIndex == newSentenceValue).ToList();
                var reSortingList2 = Steps.Where(step => step.SentenceIndex == oldSentenceValue).ToList();
                for (int i = 0; i < reSortingList.Count; i++)
                {
                    reSortingList[i].Order = i + 1;
                }
                for (int i = 0; i < reSortingList2.Count; i++)
                {
                    reSortingList2[i].Order = i + 1;
                }
            }
        }

        /// <summary>
        /// The sentence column prepares its drop-down choices, the picture column is locked for
        /// Delay, All0 and All1 rows, and every other column edits without checks.
        /// </summary>
        private void DataGridBeginningEditEvent(DataGridBeginningEditEventArgs e)
        {
            switch (e.Column.Header.ToString().ToLower())
            {
                case "sentence":
                   SentenceBeginningEdit(e);
                    return;
                case "picture":
                    break;
                default:
                    return;
            }
            var model = e.Row.Item as MartixStepModel;
            if (model == null)
                return;
            //如果当前的行的效果为延时、全0或全1，则不可以编辑picture
            if (model.Effect == EffectType.Delay || model.Effect == EffectType.All0 || model.Effect == EffectType.All1)
            {
                e.Cancel = true;
            }

        }
 
        /// <summary>
        /// Builds the choices for the sentence drop-down so a step can only stay or move to an
        /// adjacent sentence. Example: value 3, sentence 3 holds X, Y, Z and a sentence 4 exists; X
        /// gets 2 and 3, Z gets 3 and 4, Y gets 2, 3 and 4.
        /// </summary>
        private void SentenceBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            var stepModel = e.Row.Item as MartixStepModel;
            if (stepModel == null)
                return;
            if (stepModel.Backup != null)
            {
                stepModel.BeginEdit();
            }
            // The list is cleared and refilled in place without a property change notification, so
            // the drop-down must read this same List instance when it opens.
            SentenceComboxList.Clear();
            // A step with no sentence number is offered nothing.
            if (stepModel.SentenceIndex == null)
                return;
            var value = Convert.ToInt32(stepModel.SentenceIndex);
            var list = Steps.Where(step => step.SentenceIndex == stepModel.SentenceIndex).ToList(); //具有相同段落的step
            //大于当前段落索引的所以step
            var list1 = Steps.Where(step => step.SentenceIndex > stepModel.SentenceIndex).ToList();
            //段落索引是第一个 所以不能-1
            if (value == 1)
            {
                // Sentence 1 has no earlier neighbour: its first step may only stay, and any later
                // step may also move to 2.
                if (list.IndexOf(stepModel) == 0)
                {
                    SentenceComboxList.Add(value);
                }
                else
                {

                    SentenceComboxList.Add(value);
                    SentenceComboxList.Add(value + 1);
                }

            }
            else
            {
                // A lone step in a sentence that has later sentences may only stay; a lone step in
                // the final sentence may also join the previous one.
                if (list.Count <= 1)
                {
                    if (list1.Count > 0)
                    {
                       
                        SentenceComboxList.Add(value);
                    }
                    else
                    {
                        SentenceComboxList.Add(value-1);
                        SentenceComboxList.Add(value);
                    }
                }
                else
                {
                    // The first step may move back and the last may move forward when a later
                    // sentence exists; any other step, including the last step of the final
                    // sentence, gets all three values.
                    if (list.Count > 1)
                    {
                        //第一个元素时
                        if (list.IndexOf(stepModel) == 0)
                        {
                            SentenceComboxList.Add(value - 1);
                            SentenceComboxList.Add(value);
                        }
                        else if (list.IndexOf(stepModel) == list.Count - 1 && list1.Count>0)
                        {
                            SentenceComboxList.Add(value);
                            SentenceComboxList.Add(value + 1);
                        }
                        else
                        {
                            SentenceComboxList.Add(value - 1);
                            SentenceComboxList.Add(value);
                            SentenceComboxList.Add(value + 1);
                        }
                    }
                }
            }
          
        }

        /// <summary>
        /// Appends a blank step opening a new sentence numbered one past the last row's sentence,
        /// for example 3 after a last row in sentence 2, or sentence 1 with order 1 when the list
        /// is empty. Pending edits are committed first so their handlers run before Steps changes;
        /// the grid view is refreshed so any sort on it is reapplied.
        /// </summary>
        private void AddSentecneEvent(DataGrid e)
        {
            e.CommitEdit();
            MartixStepModel model;
            if (Steps.Count == 0)
            {
                model = new MartixStepModel
                {
                    SentenceIndex = 1,
                    Order = 1
                };
            }
            else
            {
                // The last row, not a maximum, decides the number, which relies on Steps being
                // ordered by sentence.
                var maxIndexModel = Steps[Steps.Count - 1];
                model = new MartixStepModel
                {
                    SentenceIndex = maxIndexModel.SentenceIndex + 1,
                    Order = 1
                };
            }
            Steps.Add(model);
            e.SelectedItem = model;
            CollectionViewSource.GetDefaultView(e.ItemsSource).Refresh();
            e.ScrollIntoView(model);
         }

        /// <summary>
        /// Opens a new sentence just before the sentence of the first selected cell. Example: with
        /// sentences 1, 2, 3 and a cell in sentence 2 selected, old sentences 2 and 3 become 3 and
        /// 4, and a blank step with sentence 2, order 1 is inserted where old sentence 2 began.
        /// </summary>
        private void InsertSentenceEvent(DataGrid e)
        {
            e.CommitEdit();
            var cellInfo = e.SelectedCells;
            if (cellInfo.Count == 0)
                return;
            var info = cellInfo[0];
            var stepModel = info.Item as MartixStepModel;
            if (stepModel == null)
                return;
            // The position of the sentence's first step is where the new sentence is inserted.
            var theCurentStep =Steps.First(step => step.SentenceIndex == stepModel.SentenceIndex);
            int index = Steps.IndexOf(theCurentStep);
            // Captured before the loop, because the loop also increments the selected step's own
            // sentence number.
            var sentenceIndex = stepModel.SentenceIndex;
            // ToList fixes the set of steps before any number changes.
            foreach (var step in Steps.Where(step => step.SentenceIndex >= stepModel.SentenceIndex).ToList())
            {
                step.SentenceIndex = step.SentenceIndex + 1;
            }
            var newStep = new MartixStepModel
            {
                SentenceIndex = sentenceIndex,
                Order = 1
            };
            Steps.Insert(index, newStep);
            e.SelectedItem = newStep;
            CollectionViewSource.GetDefaultView(e.ItemsSource).Refresh();
        }

        /// <summary>
        /// Removes every step in the selected cell's sentence and pulls each later sentence down by
        /// one; removing sentence 2 of 1 to 4 turns 3 and 4 into 2 and 3. The ToList copies are
        /// needed because Steps is modified while iterating.
        /// </summary>
        private void RemoveSentenceEvent(DataGrid e)
        {
            e.CommitEdit();
            var cellInfo = e.SelectedCells;
            if(cellInfo.Count ==0)
                return;
            var info = cellInfo[0];
            var stepModel = info.Item as MartixStepModel;
            if (stepModel == null)
                return;
            foreach (var step in Steps.Where(step => step.SentenceIndex == stepModel.SentenceIndex).ToList())
            {
                Steps.Remove(step);
            }
            // The removed step keeps its old sentence number, so it still serves as the reference
            // here.
            foreach (var step in Steps.Where(step => step.SentenceIndex > stepModel.SentenceIndex).ToList())
            {
                step.SentenceIndex = step.SentenceIndex - 1;
            }
            CollectionViewSource.GetDefaultView(e.ItemsSource).Refresh();
        }

        /// <summary>
        /// Appends a blank step to the last row's sentence with the next order, so after a last row
        /// at sentence 2, order 3 comes sentence 2, order 4; an empty list starts at sentence 1,
        /// order 1.
        /// </summary>
        private void AddStepEvnent(DataGrid e)
        {
            //获取上一个索引
            MartixStepModel model;
            if (Steps.Count == 0)
            {
                model = new MartixStepModel
                {
                    SentenceIndex = 1,
                    Order = 1
                };
            }
            else
            {
                var maxIndexModel = Steps[Steps.Count - 1];
                model = new MartixStepModel
                {
                    SentenceIndex = maxIndexModel.SentenceIndex,
                    Order = maxIndexModel.Order + 1
                };
            }
            Steps.Add(model);
            e.SelectedItem = model;
            e.ScrollIntoView(model);

        }

        /// <summary>
        /// Inserts a blank step above the selected one with the same sentence and order, then
        /// PermutationStep renumbers that sentence: P(1), Q(2) with Q selected becomes P(1),
        /// new(2), Q(3).
        /// </summary>
        private void InsertStepEvent(DataGrid e)
        {
            e.CommitEdit();
            var cellInfo = e.SelectedCells;
            if (cellInfo.Count == 0)
                return;
            var info = cellInfo[0];
            var currentStepModel = info.Item as MartixStepModel;
            if (currentStepModel == null)
                return;
            var index = Steps.IndexOf(currentStepModel);
            var newStep = new MartixStepModel
            {
                SentenceIndex = currentStepModel.SentenceIndex,
                Order = currentStepModel.Order
            };
            Steps.Insert(index, newStep);
            e.SelectedItem = newStep;
            var view = CollectionViewSource.GetDefaultView(e.ItemsSource); //默认为按段落排序
            PermutationStep(currentStepModel.SentenceIndex, view); 
        }

        /// <summary>
        /// Removes the selected step and renumbers what is left of its sentence; if it was that
        /// sentence's last step, PermutationStep shifts the later sentences down to close the gap.
        /// </summary>
        private void RemoveStepEvent(DataGrid e)
        {
            e.CommitEdit();
            var cellInfo = e.SelectedCells;
            if (cellInfo.Count == 0)
                return;
            var info = cellInfo[0];
            var currentStepModel = info.Item as MartixStepModel;
            if (currentStepModel == null)
                return;
            Steps.Remove(currentStepModel);
            var view = CollectionViewSource.GetDefaultView(e.ItemsSource);
            PermutationStep(currentStepModel.SentenceIndex, view);
        }

        /// <summary>
        /// Renumbers one sentence from list position as 1, 2, 3 and so on, or, when the sentence
        /// has no steps left, decrements every later sentence number; either way the grid view is
        /// then refreshed. A null sentence returns before the refresh.
        /// </summary>
        private void PermutationStep(int ? sentenceIndex,ICollectionView collectionView)
        {
            if (sentenceIndex == null)
                return;
            var resortingSteps = Steps.Where(step => step.SentenceIndex == sentenceIndex).ToList();
            // Example of the empty case: removing the only step of sentence 2 out of 1 to 3 makes
            // the old sentence 3 into 2.
            if (resortingSteps.Count == 0)
            {
                foreach (var sentence in Steps.Where(step => step.SentenceIndex > sentenceIndex).ToList())
                {
                    sentence.SentenceIndex = sentence.SentenceIndex - 1;
                }
            }
            else
            {
                for (int i = 0; i < resortingSteps.Count; i++)
                {
                   
                    resortingSteps[i].Order = i + 1;
                }
            }
            collectionView.Refresh();
        }
    }
}
