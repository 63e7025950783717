/*
 * Assigns unmapped LCD elements to common/segment coordinates and routes the pin connection lines
 * from the panel edges to their elements. SettingNoMappingElement cuts the panel into vertical
 * strips, one per usable segment, and horizontal bands, one per common. Elements in the same strip
 * share a segment, and the bands an element falls in supply its candidate commons; each change is
 * recorded as one undo entry. Pin routing goes through GetTotalPinConnectInfo, which runs
 * GetPinConnectInfoList for common pins first and then segment pins. Each mode sorts pins, places
 * them on the edge, builds paths, and then routes each pin to its first element. Routing reports
 * progress through ProgressValue and stops with null once the background worker asks to cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using Q_LCD.Core.Enum;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm;
using Q_LCD.Model.CircuitModel.Algorithm.Model;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Model.UndoRedo.Info;

namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        #region Functions

        /// <summary>
        /// û?.
        /// </summary>
        /// <returns>Ƿɹ</returns>
        private bool SettingNoMappingElement(List<ElementLocation> elementLocations,ObservableCollection<IconComSegSentenceModel> comSegTable,List<int> cantUseSeg)
        {
            try
            {

                // The panel size is split evenly: one horizontal band per common row of the table
                // and one vertical strip per segment column that is not reserved.
                double width = PanelWidth;
                double height = PanelHeight;
                int elementLocationColCount= comSegTable.Count;
                int elementLocationRowCount = comSegTable[0].Sentence.Count;



                // Example: a table of 4 commons by 10 segments with 2 reserved segments gives 4
                // bands and 8 strips.
                int paritionRowCount = elementLocationColCount; // зָ
                int paritionColCount = elementLocationRowCount - cantUseSeg.Count; // зָ

                // On a 400 by 200 panel with that table, bands are 50 high and strips are 50 wide.
                double rowHeight = height / paritionRowCount;
                double colWidth = width / paritionColCount;

                // ˮƽŷָ
                List<List<ElementLocation>> elementGroup = new List<List<ElementLocation>>();
                // Strip edges are floored, so neighbouring strips share their boundary x value and
                // an element on the boundary can be found in both.
                for (int colIndex = 0; colIndex < paritionColCount; colIndex++)
                {
                    // ˮƽŷָ
                    Point startPoint = new Point(Math.Floor(colIndex * colWidth), 0);
                    Point endPoint = new Point(Math.Floor((colIndex + 1) * colWidth), height);

                    BfsElementAlgorithm coljob = new BfsElementAlgorithm(startPoint, endPoint, elementLocations);
                    List<ElementLocation> elements = coljob.FindElements();
                    // Empty strips are dropped, so elementGroup can hold fewer groups than there
                    // are strips, and group index no longer equals strip index.
                    if (elements.Count > 0)
                    {
                        elementGroup.Add(elements);
                    }
                }

                // ֱŷָ
                List<List<ElementLocation>> rowGroup = new List<List<ElementLocation>>();
                // Bands are kept in order so that a band's index in rowGroup serves as the common
                // index.
                for (int rowIndex = 0; rowIndex < paritionRowCount; rowIndex++)
                {
                    // ֱŷָ
                    Point startPoint = new Point(0, Math.Floor(rowIndex * rowHeight));
                    Point endPoint = new Point(width, Math.Floor((rowIndex + 1) * rowHeight));

                    BfsElementAlgorithm rowjob = new BfsElementAlgorithm(startPoint, endPoint, elementLocations);
                    List<ElementLocation> elements = rowjob.FindElements();
                    // Leading empty bands are skipped, but once one band has elements, every later
                    // band is kept even if empty, so the remaining bands keep their relative
                    // positions.
                    if (elements.Count > 0 || rowGroup.Count > 0)
                    {
                        rowGroup.Add(elements);
                    }
                }

                // When leading bands were skipped, elements shared by two neighbouring bands are
                // moved out of both into a band of their own between them, to bring the count
                // closer to the number of commons.
                if (rowGroup.Count < paritionRowCount)
                {
                    int insertCount = paritionRowCount - rowGroup.Count;
                    Dictionary<int, List<ElementLocation>> insertinfos = new Dictionary<int, List<ElementLocation>>();
                    // At most insertCount splits are made, one per adjacent pair starting from the
                    // top. The loop stops when there is no next band to compare with.
                    for (int groupindex = 0; groupindex < insertCount; groupindex++)
                    {
                        if (groupindex + 1 >= rowGroup.Count)
                        {
                            break;
                        }
                        List<ElementLocation> excuteList;
                        List<ElementLocation> nextList;
                        excuteList = rowGroup[groupindex];
                        nextList = rowGroup[groupindex + 1];

                        List<ElementLocation> excuteCopyList = excuteList.ToList();
                        List<ElementLocation> insertList= new List<ElementLocation>();
                        // Iterating over a copy lets items be removed from excuteList during the
                        // loop.
                        foreach (var item in excuteCopyList)
                        {
                            if (nextList.Contains(item))
                            {
                                insertList.Add(item);
                                excuteList.Remove(item);
                                nextList.Remove(item);
                            }
                        }
                        if(insertList.Count>0)
                        {
                            insertinfos.Add(groupindex + 1, insertList);
                        }
                       
                    }
                    // Each insert shifts the later bands down by one, so the stored index is
                    // offset by the number of lists already inserted.
                    int adjustIndex = 0;
                    foreach (var item in insertinfos)
                    {
                        rowGroup.Insert(adjustIndex+ item.Key, item.Value);
                        adjustIndex++;
                    }
                }

                // ȦηʽøԪصڼ
                Dictionary<Tuple<int, int>, IconComSegStepModel> linesotredList = new Dictionary<Tuple<int, int>, IconComSegStepModel>();
                // linesotredList holds slots already assigned before this run, keyed by (segment,
                // common). usedList holds slots assigned in this run. A candidate slot must be
                // absent from both.
                Dictionary<Tuple<int, int>, IconComSegStepModel> usedList = new Dictionary<Tuple<int, int>, IconComSegStepModel>();
                var segIndex = 0;

                var undoRedoDatas = new List<SegmentModelDataInfo>();
                // Column groups are visited left to right, and segIndex only moves forward, so the
                // segments are handed out in strip order.
                for (int countIndex = 0; countIndex < elementGroup.Count; countIndex++)
                {
                    var group = elementGroup[countIndex];
                    // Reserved indices are skipped, including several in a row.
                    while (cantUseSeg.Contains(segIndex))
                    {
                        segIndex++;
                    }
                    // Set when at least one element of this strip receives a new coordinate. Only
                    // then does the next strip move on to a new segment.
                    bool isNextSegIndex = false;
                    foreach (var item in group)
                    {
                        ISegmentDataModel model = item.Element.DataContext as ISegmentDataModel;
                        if (model != null)
                        {
                            // An element that already has a coordinate is left unchanged. Its slot
                            // is only reserved, and only when both indices are set.
                            var oldcordinate = model.GetComSegModel();
                            if (oldcordinate!=null)
                            {
                                if(oldcordinate.ComIndex!=null&& oldcordinate.SegIndex != null)
                                {
                                    var lineRecord = Tuple.Create(oldcordinate.SegIndex.Value, oldcordinate.ComIndex.Value);
                                    if (!linesotredList.ContainsKey(lineRecord))
                                    {
                                        linesotredList.Add(lineRecord, oldcordinate);
                                    }
                                }
                                continue;
                            }
                            // Candidate commons are the indices of every band that contains the
                            // element, or just 0 when none does.
                            var indexs = FindComIndexList(rowGroup, item);
                            var comIndex = 0;
                            foreach (var item1 in indexs)
                            {
                                // This takes the first common whose slot at this segment is free
                                // in both dictionaries. If none qualifies,
                                // comIndex stays 0.
                                if (!linesotredList.ContainsKey(Tuple.Create(segIndex, item1)) &&
                                    !usedList.ContainsKey(Tuple.Create(segIndex, item1)))
                                {
                                    comIndex = item1;
                                    break;
                                }
                            }

                            // These checks apply when no candidate was free and comIndex fell back
                            // to 0. Each occupied dictionary moves the element one segment further
                            // right.
                            if (linesotredList.ContainsKey(Tuple.Create(segIndex, comIndex)))
                            {
                                ++segIndex;
                            }
                            if (usedList.ContainsKey(Tuple.Create(segIndex, comIndex)))
                            {
                                ++segIndex;
                            }
                            // Running past the last segment column stops mapping this strip. Its
                            // remaining elements keep no coordinate.
                            if (segIndex >= elementLocationRowCount)
                            {
                                break;
                            }
                            // The coordinate object is taken from the table and shared by every
                            // model it is assigned to.
                            var newCordinate = comSegTable[comIndex].Sentence[segIndex];
                            if (newCordinate != null)
                            {
                                newCordinate.IsUsed = true;
                            }
                           
                            
                            
                            // An element belonging to a group has the coordinate applied to every
                            // segment of the group, not only to itself.
                            var groupModel = model.GetGroupModel();
                            var datas = new List<ISegmentDataModel>();
                            if(groupModel==null)
                            {
                                datas.Add(model);
                            }
                            else
                            {
                                datas.AddRange(groupModel.GroupSegmentDatas.ToList());
                            }


                            // Each model's previous coordinate is captured before it is
                            // overwritten, so the undo entry can restore it.
                            foreach (var item2 in datas)
                            {
                                IconComSegStepModel oldValue =  item2?.GetComSegModel();
                                item2?.SetComSegModel(newCordinate);
                                SegmentModelDataInfo info = new SegmentModelDataInfo()
                                {
                                    Model = item2,
                                    OldValue = oldValue,
                                    NewValue = newCordinate
                                };
                                undoRedoDatas.Add(info);
                            }
                                
                            

                            // Dictionary.Add throws when the key is present. Any exception in this
                            // method is handled by the catch below.
                            usedList.Add(Tuple.Create(segIndex, comIndex), newCordinate);
                            isNextSegIndex = true;
                        }
                    }

                    // Example: with segment 2 reserved, strips mapped to segments 0 and 1 are
                    // followed by the next strip on segment 3, because the loop above skips 2.
                    if (isNextSegIndex)
                    {
                        segIndex++;
                    }
                }

                // Each coordinate used in this run is marked in the Elements collection only after
                // all strips are processed.
                foreach (var item in usedList)
                {
                    SetUseElementList(Elements, item.Value);
                }
                // All model changes of this run form a single undo step. No entry is added when
                // nothing was assigned.
                if(undoRedoDatas.Count>0)
                {
                    UndoRedoManager.Add(new UndoRedoMuiltiComSegData(this, undoRedoDatas, this, "SettingNoMappingElement"));
                }
                
                return true;
            }
            catch (Exception e)
            {
                // Any failure, such as an empty comSegTable making comSegTable[0] throw, makes the
                // method return false. Changes made to models before the failure stay in place.
                var message = e.Message;

                
                return false;
            }
        }

          /// <summary>
          /// åǰԪصť.
          /// </summary>
          /// <param name="elementLocations">LCDԪи</param>
          /// <param name="element">ָԪ</param>
          /// <returns>ϡ</returns>
        private int FindComIndex(List<List<ElementLocation>> elementLocations, ElementLocation element)
        {
            int? index = null;
            // Only the first band that contains the element counts. The break stops the scan as
            // soon as index is set.
            for (int groupIndex = 0; groupIndex < elementLocations.Count; groupIndex++)
            {
                if (elementLocations[groupIndex].Any(item => item == element))
                {
                    index = groupIndex;
                }

                if (index != null)
                {
                    break;
                }
            }

            // An element found in no band maps to common 0, the same value as for the first band.
            return index ?? 0;
        }
          
		  /// <summary>
          /// åǰԪصťб.
          /// </summary>
          /// <param name="elementLocations">LCDԪи</param>
          /// <param name="element">ָԪ</param>
          /// <returns>ϡбַ </returns>
        private List<int> FindComIndexList(List<List<ElementLocation>> elementLocations, ElementLocation element)
        {
            // Unlike FindComIndex, this collects every band that contains the element, in
            // ascending order. An element lying on a band boundary yields two candidates.
            List<int> indexs = new List<int>();
            for (int groupIndex = 0; groupIndex < elementLocations.Count; groupIndex++)
            {
                if (elementLocations[groupIndex].Any(item => item == element))
                {
                    indexs.Add(groupIndex);
                }
            }

            // The list is never empty, so callers always get at least common 0.
            if (indexs.Count == 0)
            {
                indexs.Add(0);
            }
            return indexs;
        }

          /// <summary>
          /// ҪֱѡԪ.
          /// </summary>
          /// <param name="pins">б</param>
          private void CheckHitPinModels(List<PinModel> pins)
        {
            foreach (var item in pins)
            {
                if (item.IsError)
                {
                    // Each error pin is checked against a fresh copy of the whole list, which
                    // includes the pin itself.
                    CheckHitPinModel(item, pins.ToList());
                }
            }
        }

          /// <summary>
          /// õWarningϢб.
          /// </summary>
          /// <param name="pinModels">ڵб</param>
          /// <returns>WarningϢб</returns>
        private List<CircuitAlertInfo> GetAlertInfoList(List<PinModel> pinModels)
        {
            var alertInfos = new List<CircuitAlertInfo>();
            foreach (var item in pinModels)
            {
                // Only pins flagged with an error produce an alert; others are skipped.
                if (item.IsError)
                {
                    List<string> itemNames = new List<string>();
                    // Hit pins are listed first, then hit elements. Example: a hit pin "COM1" and
                    // an element named "a_b_c" give "Input set COM1, Input set a_b_c".
                    itemNames.AddRange(item.HitPinModel.Select(pin => "Input set " + pin.Name));
                    itemNames.AddRange(item.HitElement.Select(element => "Input set " + GetElementName(element)));

                    var alert = new CircuitAlertInfo()
                    {
                        Pin = item.Name ?? "",
                        AlertMessage = string.Join(", ", itemNames.ToArray())
                    };
                    alertInfos.Add(alert);
                }
            }

            return alertInfos;
        }

          /// <summary>
          /// FrameworkElementƣԪţҵUIϵġsegment_com_2_3.
          /// </summary>
          /// <param name="element">FrameworkElementԪ</param>
          /// <returns>Ԫص</returns>
        private string GetElementName(FrameworkElement element)
        {
            ElementLocation currentElement = null;
            // The element is matched by reference against every known location. The first match
            // wins.
            foreach (var currentel in _totalElementLocation)
            {
                if (currentel.Element == element)
                {
                    currentElement = currentel;
                    break;
                }
            }

            string name = string.Empty;
            if (currentElement != null)
            {
                string parentName = (currentElement.Parent?.DataContext as AbstractSegmentModel)?.Name;
                string grandparentName = (currentElement.Grandparent?.DataContext as AbstractSegmentModel)?.Name;
                string elementName = (currentElement.Element?.DataContext as AbstractSegmentModel)?.Name;
                // Names are joined from the outermost ancestor inward with underscores. With no
                // grandparent name the result is parent_element, and with no parent name it is the
                // element name alone.
                name = string.IsNullOrEmpty(grandparentName) ?
                    (string.IsNullOrEmpty(parentName) ? (elementName ?? "") : (parentName + "_" + elementName)) :
                    (grandparentName + "_" + parentName + "_" + elementName);
            }
            else
            {
                // Without a known location, the name comes straight from the element's own data
                // context.
                name = (element?.DataContext as AbstractSegmentModel).Name;
            }
            return name;
        }

          /// <summary>
          /// ڽм.
          /// </summary>
          /// <param name="pins">б</param>
          private void SetOnUiDisplay(List<PinModel> pins)
        {
            foreach (var item in pins)
            {
                // Each pin is added both to the collection for its edge position and to PolyLines,
                // which holds all pins together.
                GetPinModels(item.Poistion).Add(item);
                PolyLines.Add(item);
            }
        }

          /// <summary>
          /// ActionPinModelת.
          /// </summary>
          /// <param name="pinsInfo">ActionPinModel</param>
          /// <param name="panelInfo">˵</param>
          /// <returns>ת</returns>
        private List<PinModel> ConvertPinModel(List<PinConnectInfo> pinsInfo, PanelInfo panelInfo)
        {
            List<PinModel> pins = new List<PinModel>();
            foreach (var item in pinsInfo)
            {
                // Pins without an index are dropped from the result.
                if (item.Pin.Index != null)
                {
                    // Every pin box is 40 wide and one grid cell high. Its points are copied so
                    // that later changes to the connect info do not alter the model lists.
                    PinModel pinData = new PinModel()
                    {
                        LcdDriver = item.Pin.LcdDriver,
                        Index = (int)item.Pin.Index,
                        ElemetnLocations = item.Pin.Elements.ToList(),
                        Points = item.Points.ToList(),
                        Left = item.Left,
                        Top = item.Top,
                        Height = panelInfo.CellSize,
                        Width = 40,
                        Poistion = item.Position,
                        IsError = item.IsError,
                        BackgroudBrush = PinModel.GetLcdDriverColor(item.Pin.LcdDriver),
                        IsElemetsSortReverse = item.Pin.IsElemetsSortReverse
                    };
                    pins.Add(pinData);
                }
            }

            return pins;
        }

        /// <summary>
        /// õActionߵ.
        /// </summary>
        /// <param name="config">ز</param>
        /// <returns>ߵб</returns>
        private List<PinConnectInfo> GetTotalPinConnectInfo(PinBackgroudWorkConfig config)
        {
            // Cancellation is checked before and after each mode's pass. A cancelled run returns
            // null instead of partial results.
            if (_initializeBackgroundWorker != null && _initializeBackgroundWorker.CancellationPending)
            {
                return null;
            }
            List<PinConnectInfo> totalPinInfo = new List<PinConnectInfo>();
            // Common pins are placed first. They are added to totalPinInfo before the segment
            // pass, so segment pin placement sees them.
            List<PinConnectInfo> commonPins = GetPinConnectInfoList(config, totalPinInfo, LcdDriver.Common);
            if (_initializeBackgroundWorker != null && _initializeBackgroundWorker.CancellationPending)
            {
                return null;
            }
            if (commonPins!=null)
            {
                totalPinInfo.AddRange(commonPins);
            }
            List<PinConnectInfo> segmentPins = GetPinConnectInfoList(config, totalPinInfo, LcdDriver.Segment);
            if (_initializeBackgroundWorker != null && _initializeBackgroundWorker.CancellationPending)
            {
                return null;
            }
            if (segmentPins != null)
            {
                totalPinInfo.AddRange(segmentPins);
            }

            return totalPinInfo;
        }

        /// <summary>
        /// Running progress total for the background worker. It is shared across both modes and
        /// only grows here.
        /// </summary>
        private int ProgressValue { get; set; }

          /// <summary>
          /// õActionBackgroundWorkConfig.
          /// </summary>
          /// <param name="backConfig">Action߳</param>
          /// <param name="totalPinInfo">ߵ</param>
          /// <param name="Mode">LcdDriverͣLcdDriver.Common.</param>
          /// <returns>ߵб</returns>
        private List<PinConnectInfo> GetPinConnectInfoList(PinBackgroudWorkConfig backConfig, List<PinConnectInfo> totalPinInfo, LcdDriver Mode)
        {
            PinBackgroudWorkConfig config = backConfig;
            List<PinInfo> modePins = config.PinInfos[Mode].ToList();
            // A mode with no pins reports a 30 point jump at once. Otherwise 20 points are spread
            // over its pins with integer division. For example, 7 pins give 2 points each, and
            // more than 20 pins give 0.
            int percentIncrement = 30;
            if (modePins.Count == 0)
            {
                _initializeBackgroundWorker?.ReportProgress(ProgressValue += percentIncrement);
            }
            else
            {
                percentIncrement = 20 / modePins.Count;
            }

            List<ElementLocation> elementLocations = config.Elementes;
            PanelInfo panelInfo = config.PanelInfo;

            // Pins are ordered, given clamped connect heights for common pins, and then placed on
            // the panel edge. Placement uses a copy of the pins already placed in the other mode.
            List<PinInfo> sortPins = SortPin(modePins, Mode);
            SetConnectPoint(sortPins, Mode);
            List<PinInfo> setedPins = SetPinPoint(sortPins, totalPinInfo.ToList(), panelInfo);

            List<PinConnectInfo> modePinConnectInfos = new List<PinConnectInfo>();
            // First pass: a connect info is built for each placed pin. Pins for which
            // GetPinConnectInfo returns null are left out, and they get no progress increment.
            foreach (var item in setedPins)
            {
                if (_initializeBackgroundWorker != null && _initializeBackgroundWorker.CancellationPending)
                {
                    return null;
                }
                // Each new pin must avoid the paths already built for this mode; the other mode's
                // paths run through the same elements.
                PinConnectInfo pinConnectInfo = GetPinConnectInfo(item, config, modePinConnectInfos);
                if (pinConnectInfo != null)
                {
                    modePinConnectInfos.Add(pinConnectInfo);
                    ProgressValue += percentIncrement;
                    _initializeBackgroundWorker?.ReportProgress(ProgressValue);
                }
            }

            // Second pass: each pin gets the path from its edge point to its first element. Later
            // pins must avoid the full point lists of the others, which already include paths
            // added earlier in this pass, so the processing order matters.
            List<PinConnectInfo> checkPins = modePinConnectInfos.ToList();
            // Ӵ
            if (Mode != LcdDriver.Segment && panelInfo.PositionMode != PositionMode.Top)
            {
                checkPins.Reverse();
            }

            // Only segment routes are searched with marking enabled.
            bool isMarkPin = (Mode == LcdDriver.Segment);
            foreach (PinConnectInfo checkInfo in checkPins)
            {
                PinInfo pin = checkInfo.Pin;
                // Elements are re-sorted for the pin's driver and edge, and the new order is
                // written back. The route then targets the first element in that order.
                List<ElementLocation> checkPinsElementLocations = Sort(pin.Elements, pin.LcdDriver, pin.Position);
                pin.Elements = checkPinsElementLocations;

                Point endPoint = checkPinsElementLocations.First().GetConnectPoint();
                Point startPoint = GetStartPoint(new Point(pin.PointX, pin.PointY), pin.Position, panelInfo.PanelSize, panelInfo.CellSize);

                // The cant-use points are every other pin of this mode, not the current pin, whose
                // own points must stay reachable.
                var intervalInfos = modePinConnectInfos.ToList();
                intervalInfos.Remove(checkInfo);

                var cantuseList = intervalInfos?.Select(pinData => pinData.Points).ToList();

                var connectAlgoritmConfig = new FindPathConfig(startPoint, endPoint, panelInfo.PanelSize,
                                   pin.Elements.ToList(), elementLocations)
                { CantUsePointList = cantuseList };

                ConnectedInfo connectedInfo = FindPathAlgorithm(connectAlgoritmConfig, isMarkPin, _initializeBackgroundWorker);
                if (_initializeBackgroundWorker != null && _initializeBackgroundWorker.CancellationPending)
                {
                    return null;
                }
                // When no path avoids the other routes, the search is repeated with no cant-use
                // points, without marking and without the worker. The result stays flagged as an
                // error so it is reported.
                if (connectedInfo.IsError)
                {
                    connectAlgoritmConfig.CantUsePointList = null;
                    connectedInfo = FindPathAlgorithm(connectAlgoritmConfig, false);
                    connectedInfo.IsError = true;
                }

                List<Point> connectedPoints = CheckConnectPoint(connectedInfo.ConnectPoints);

                // The edge-to-element route is placed in front of the existing connect infos and
                // points, so each pin's point list runs from the panel edge onward.
                checkInfo.ConnectInfos.Insert(0, connectedInfo);
                checkInfo.Points.InsertRange(0, connectedPoints);
                if (connectedInfo.IsError)
                {
                    checkInfo.IsError = true;
                }
            }

            return modePinConnectInfos;
        }

        /// <summary>
        /// ԭвͬλú?Ҫ..
        /// </summary>
        /// <param name="pins">ԪϢб</param>
        /// <param name="driver">ͣLcdDriver.Common.</param>
        /// <returns>ɹ</returns>
        private bool SetConnectPoint(List<PinInfo> pins, LcdDriver driver)
        {
            // Only common pins have their connect heights adjusted. Other drivers return true
            // unchanged.
            if (driver != LcdDriver.Common)
            {
                return true;
            }

            foreach (PinInfo pinData in pins)
            {
                // Each pin must have at least one element. The first element keeps its connect
                // point, and every later one is aligned to its predecessor's.
                ElementLocation prevElement = pinData.Elements[0];
                for (int index = 1; index < pinData.Elements.Count; index++)
                {
                    ElementLocation element = pinData.Elements[index];
                    var connectPoint = element.GetConnectPoint();

                    double prevY = prevElement.GetConnectPoint().Y;
                    // Allowed range: from the element's top, rounded up, down to its height minus
                    // a fifth of it. Example: top 100.2 and height 50 give yTop 101 and yBottom
                    // 40, so y lies in 101 to 141.
                    double yTop = Math.Ceiling(element.GetCanvasTop());
                    double yBottom = Math.Ceiling(element.ActualHeight) - Math.Ceiling(element.ActualHeight / 5);
                    double y = connectPoint.Y;
                    // With that range, a previous y of 90 becomes 101, 160 becomes 141, and 120
                    // stays 120, so the line runs flat whenever the heights overlap.
                    if (prevY < yTop)
                    {
                        y = yTop;
                    }
                    else if (prevY > yTop + yBottom)
                    {
                        y = yTop + yBottom;
                    }
                    else
                    {
                        y = prevY;
                    }

                    // Only Y changes. The element's X is kept, and the adjusted element becomes
                    // the reference for the next one.
                    element.SetConnectPoint(new Point(connectPoint.X, y));
                    prevElement = element;
                }
            }

            return true;
        }

          /// <summary>
          /// ڵλñ.
          /// </summary>
          /// <param name="sortPins">ѾԪ</param>
          /// <param name="totalPinConnect">úõڵ</param>
          /// <param name="panelInfo">˵</param>
          /// <returns>úõλԪ</returns>
        private List<PinInfo> SetPinPoint(List<PinInfo> sortPins, List<PinConnectInfo> totalPinConnect,
                                           PanelInfo panelInfo)
        {
            List<PinInfo> pinDatas = sortPins;

            //ݹϵ
            Dictionary<Position, List<int>> pinDictionary = GetPinDictionary(totalPinConnect, panelInfo);
            // Pins go to the bottom edge by default. In top-and-bottom mode they go up when the
            // first free bottom slot is not 0, and in top mode always up.
            Position position = Position.Down;
            if (panelInfo.PositionMode == PositionMode.TopAndBottom)
            {
                if (pinDictionary[Position.Down].First() != 0)
                {
                    position = Position.Up;
                }
            }
            else if (panelInfo.PositionMode == PositionMode.Top)
            {
                {
                    position = Position.Up;
                }
            }

            bool isReverse = false;
            // Common pins placed on the top edge are reversed so the slot order runs the other
            // way. The list passed in is changed in place and restored afterwards.
            if (pinDatas.Count != 0 && pinDatas.First().LcdDriver == LcdDriver.Common && position == Position.Up)
            {
                // ɵģ?
                pinDatas.Reverse();
                isReverse = true;
            }

            // Pin i takes the i-th slot of the chosen edge, so that edge must offer at least as
            // many slots as there are pins.
            for (int index = 0; index < pinDatas.Count; index++)
            {
                int mapIndex = pinDictionary[position][index];
                // Slots are grid cells. Example: slot 3 with a cell size of 20 puts the pin at x
                // 60 and y 0.
                Point connectPoint = new Point(0 + mapIndex * panelInfo.CellSize, 0);
                pinDatas[index].PointX = connectPoint.X;
                pinDatas[index].PointY = connectPoint.Y;
                pinDatas[index].Position = position;
            }

            // Reversing again returns the pins to the order they were sorted in, now with their
            // positions set.
            if (isReverse)
            {
                pinDatas.Reverse();
            }

            return pinDatas;
        }
        #endregion
    }
}
