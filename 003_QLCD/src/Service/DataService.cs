/*
 * Serves as the shared store and event hub. It owns one instance each of the project model, image
 * list, matrix steps, sentence play list, icon simulator model and icon segment database, and its
 * getters hand out those same instances so every consumer works on shared state. The Send methods
 * and forwarding handlers only raise the matching events. Saving flattens the models into an
 * LcdProject, attaching icon or matrix data by mode, and writes it. Opening reads one back, copies
 * the project settings, clears stored data, then refills images before rebuilding matrix steps
 * that look images up by name.
 */
using Q_LCD.Core.Enum;
using Q_LCD.Core.Project;
using Q_LCD.Model;
using Q_LCD.Model.Image;
using Q_LCD.Model.LdbFile;
using Q_LCD.Model.MatrixPlayListModel;
using Q_LCD.Model.Project;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SentenceData;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor;
using Q_LCD.Model.UndoRedo;
using Q_LCD.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Q_LCD.Service
{
    public class DataService : IDataService
    {
        /// <summary>
        /// Raised through ImagFiles_CollectionChanged with the affected image models and the kind
        /// of change, passed on exactly as the caller gave them.
        /// </summary>
        public delegate void ImagFilesCollectionChangedEventHandler(object sender, IList<Model.Image.ImageDataModel> items, System.Collections.Specialized.NotifyCollectionChangedAction action);
        public event ImagFilesCollectionChangedEventHandler ImagFilesCollectionChangedDataEvent;

        /// <summary>
        /// Carries the raw collection-change arguments of the icon database's Items collection,
        /// forwarded by the subscription made in the constructor.
        /// </summary>
        public delegate void SegmentCollectionChangedEventHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e);
        public event SegmentCollectionChangedEventHandler SegmentFilesCollectionChangedDataEvent;

        public delegate void ProjectChanged(object sender, string function);
        public event ProjectChanged ProjectChangedEvent;

        public delegate void IsSimulatorPlaying(object sender, bool isPlaying);
        public event IsSimulatorPlaying IsSimulatorPlayingEvent;

        /// <summary>
        /// Reports a change of a named integer property with its value before and after the change,
        /// plus the project it belongs to.
        /// </summary>
        public delegate void ProjectComSegValueChangedEventHandler(object sender, string propertyName, int oldValue, int newVlaue, LcdProjectModel projectModel);
        public event ProjectComSegValueChangedEventHandler ProjectComSegValueChangedEvent;

        public delegate void IsCircuitMode(object sender, bool isCircuitMode);
        public event IsCircuitMode IsCircuitModeEvent;

        public delegate void CopyEventHandler(object sender,string function);
        public event CopyEventHandler CopyEvent;

        public delegate void PasteEventHandler(object sender, string function);
        public event PasteEventHandler PasteEvent;

        public delegate void UndoingEventHandler(object sender,UndoRedoManager manager);
        public event UndoingEventHandler UndoingEvent;

        public delegate void RedoingEventHandler(object sender, UndoRedoManager manager);
        public event RedoingEventHandler RedoingEvent;

        public delegate void UndoedEventHandler(object sender, UndoRedoManager manager);
        public event UndoedEventHandler UndoedEvent;

        public delegate void RedoedEventHandler(object sender, UndoRedoManager manager);
        public event RedoedEventHandler RedoedEvent;

        public delegate void ImportImageListEventHandler(object sender, List<string> paths);
        public event ImportImageListEventHandler ImportImageListEvent;

        public delegate void ImportIconListEventHandler(object sender, List<string> paths);
        public event ImportIconListEventHandler ImportIconListEvent;

        /// <summary>
        /// Raised by OpenProjectProgressValueChanged with a percentage, this service as sender and
        /// no user state.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> OpenProjectProgressChanged;

        /// <summary>
        /// Keeps at most 100 undo steps; a successful save or opening a project clears the whole
        /// history.
        /// </summary>
        UndoRedoManager UndoRedoManager { get; } =new UndoRedoManager() { MaximumUndoLimit = 100 };
        /// <summary>
        /// Shared image list; OpenProjectFile refills it and rebuilt matrix steps resolve their
        /// Element by matching names in it.
        /// </summary>
        private readonly ObservableCollection<ImageDataModel> _imagFiles = new ObservableCollection<ImageDataModel>();
        private readonly LcdProjectModel _propject = new LcdProjectModel();
        private readonly IconBaseSimulatorModel _iconBaseSimulatoModel = new IconBaseSimulatorModel();
        /// <summary>
        /// Matrix steps of all sentences in one flat list; SentenceIndex groups them, and on
        /// loading Order gives the 1-based position inside a sentence.
        /// </summary>
        private readonly ObservableCollection<MartixStepModel> _steps = new ObservableCollection<MartixStepModel>();
        /// <summary>
        /// Sentence indices in play order; repeated indices are kept, since loading and saving copy
        /// the list one entry at a time.
        /// </summary>
        private readonly List<MatrixPlaySentence> _sentencePlayList = new List<MatrixPlaySentence>();
        private readonly IconSegmentDataBaseModel _iconDataBase = new IconSegmentDataBaseModel();


        //constructor
        public DataService()
        {
            // Every change to the icon database's Items is re-raised as
            // SegmentFilesCollectionChangedDataEvent with the original sender and arguments.
            _iconDataBase.Items.CollectionChanged += SegmentFiles_CollectionChange;
        }
        private void SegmentFiles_CollectionChange(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SegmentFilesCollectionChangedDataEvent?.Invoke(sender, e);
        }

        //const...
        private const double DefaultDpi = 96.0;

        public void ImagFiles_CollectionChanged(object sender, IList<Model.Image.ImageDataModel> items, System.Collections.Specialized.NotifyCollectionChangedAction action)
        {
            ImagFilesCollectionChangedDataEvent?.Invoke(sender, items, action);
        }
        public void ProjectModel_ComSegValueChanger(object sender, string propertyName, int oldValue, int newVlaue, LcdProjectModel projectModel)
        {
            ProjectComSegValueChangedEvent?.Invoke(sender, propertyName, oldValue, newVlaue, projectModel);
        }

        private void OpenProjectProgressValueChanged(int progressPercentage)
        {
            OpenProjectProgressChanged?.Invoke(this, new ProgressChangedEventArgs(progressPercentage, null));
        }
        /// <summary>
        /// The Send methods below only raise their event; with no subscribers they do nothing, and
        /// the function string is passed through without being read.
        /// </summary>
        public void SendProjectChanged(object sender, string function)
        {
            ProjectChangedEvent?.Invoke(sender, function);
        }

        public void SendCopyInfo(object sender, string function)
        {
            CopyEvent?.Invoke(sender, function);
        }

        public void SendPasteInfo(object sender, string function)
        {
            PasteEvent?.Invoke(sender, function);
        }
        public void SendIsPlaying(object sender, bool isPlaying)
        {
            IsSimulatorPlayingEvent?.Invoke(sender, isPlaying);
        }
        public void SendIsCircuitMode(object sender, bool isCircuitMode)
        {
            IsCircuitModeEvent?.Invoke(sender, isCircuitMode);
        }

        public void SendUndoing(object sender,UndoRedoManager manager)
        {
            UndoingEvent?.Invoke(sender, manager);
        }

        public void SendRedoing(object sender, UndoRedoManager manager)
        {
            RedoingEvent?.Invoke(sender, manager);
        }

        public void SendUndoed(object sender, UndoRedoManager manager)
        {
            UndoedEvent?.Invoke(sender, manager);
        }

        public void SendRedoed(object sender, UndoRedoManager manager)
        {
            RedoedEvent?.Invoke(sender, manager);
        }
        public void SendImportImage(object sender, List<string> path)
        {
            ImportImageListEvent?.Invoke(sender, path);
        }
        public void SendImportIcon(object sender,List<string> path)
        {
            ImportIconListEvent?.Invoke(sender, path);
        }
        /// <summary>
        /// Calls back synchronously on the caller's thread with a fixed title and a null exception;
        /// a null callback throws NullReferenceException.
        /// </summary>
        public void GetTitleData(Action<TitleItem, Exception> callback)
        {
            var item = new TitleItem("Q-LCD 1.13");
            callback.Invoke(item, null);
        }

        /// <summary>
        /// The getters return the live stored instances, not copies, so changes made through them
        /// are what SaveProjectFile later writes.
        /// </summary>
        public ObservableCollection<ImageDataModel> GetImageFiles()
        {
            return _imagFiles;
        }

        public LcdProjectModel GetProject()
        {
            return _propject;
        }

        public IconBaseSimulatorModel GetIconBaseSimulatoModel()
        {
            return _iconBaseSimulatoModel;
        }

        public ObservableCollection<MartixStepModel> GetMartixSteps()
        {
            return _steps;
        }

        public List<MatrixPlaySentence> GetPlaySentenceList()
        {
            return _sentencePlayList;
        }

        public IconSegmentDataBaseModel GetIconDataBase()
        {
            return _iconDataBase;
        }

        /// <summary>
        /// Sorts paths by the root element of their XML. CustomSegment goes to SystemIcon and Image
        /// to UserIcon. Anything else, a missing file or a file that fails to load goes to Unknow.
        /// A key appears only when some path falls into it, so an empty input gives an empty
        /// dictionary, and a repeated path is listed twice. Example: a.xml with root Image plus
        /// missing.xml gives UserIcon [a.xml] and Unknow [missing.xml].
        /// </summary>
        public Dictionary<LcdIconFileType, List<string>> ParserLcdFile(List<string> filesPath)
        {
            var dics = new Dictionary<LcdIconFileType, List<string>>();
            foreach (var path in filesPath)
            {
                if (!System.IO.File.Exists(path))
                {
                    if (!dics.ContainsKey(LcdIconFileType.Unknow)) dics.Add(LcdIconFileType.Unknow, new List<string>());
                    dics[LcdIconFileType.Unknow].Add(path);
                    continue;
                }

                try
                {
                    #region f系统Icon 存在 CustomSegment 元素...每一个图标一个文件
                    //SystemIconXml
                    //<CustomSegment Name = "1" Width="60" Height="51">
                    //</CustomSegment>
                    #endregion
                    var document = XDocument.Load(path);
                    // XDocument.Element matches only the root element, so a CustomSegment nested
                    // deeper does not count.
                    if (document.Element("CustomSegment") != null)
                    {
                        if (!dics.ContainsKey(LcdIconFileType.SystemIcon)) dics.Add(LcdIconFileType.SystemIcon, new List<string>());
                        dics[LcdIconFileType.SystemIcon].Add(path);
                    }
                    else if (document.Element("Image") != null)
                    {
                        if (!dics.ContainsKey(LcdIconFileType.UserIcon)) dics.Add(LcdIconFileType.UserIcon, new List<string>());
                        dics[LcdIconFileType.UserIcon].Add(path);
                    }
                    else
                    {
                        if (!dics.ContainsKey(LcdIconFileType.Unknow)) dics.Add(LcdIconFileType.Unknow, new List<string>());
                        dics[LcdIconFileType.Unknow].Add(path);
                    }
                }
                catch (Exception ex)
                {
                    string e = ex.Message;
                    // Read and parse errors are not reported; the path is simply classed as
                    // Unknow.
                    if (!dics.ContainsKey(LcdIconFileType.Unknow)) dics.Add(LcdIconFileType.Unknow, new List<string>());
                    dics[LcdIconFileType.Unknow].Add(path);                    
                }
            }
            return dics;
        }

        public void IconDataBaseDirtyCheck()
        {
            // Iterates over a copy of Items so changes to the live observable collection during
            // saving cannot disturb the enumeration.
            foreach (var child in _iconDataBase.Items.ToList())
            {
                // Only CustomSegment children whose DataContext is a CustomSegmentModel marked
                // dirty are saved; all others are skipped.
                if (!(child is CustomSegment)) continue;
                var custom = child as CustomSegment;
                var customData = custom.DataContext as CustomSegmentModel;
                if (customData == null) continue;
                if (!customData.IsDirty) continue;
                SaveCustom(custom);
            }
        }
        /// <summary>
        /// Converts the segment to LDB info using the shared icon simulator model and saves it.
        /// With path null, the model's Info is replaced and IsDirty cleared. Saving to an explicit
        /// path leaves both as they were. Any exception ends the method without updating the model.
        /// </summary>
        public void SaveCustom(CustomSegment custom, string path = null)
        {
            try
            {
                var customData = custom.DataContext as CustomSegmentModel;
                if (customData == null) return;
                var segmentService = new SegmentService();
                var model = _iconBaseSimulatoModel;
                var ldbInfo = segmentService.ConvertToLdbInfo(custom, model);
                segmentService.SaveToLdbFile(ldbInfo,path);
                if (path == null)
                {
                    customData.Info = ldbInfo;
                    customData.IsDirty = false;
                }
            }
            catch (Exception ex)
            {
                string e = ex.Message;
            }
        }

        //clear
        public void ClearAllData()
        {
            //清除programmergui imag files
            ClearCollection(_imagFiles);
            //清除progrmmyer phase图片
            ClearCollection(_steps);
            // The play list is a plain List, so Clear suffices. Resetting the icon model
            // afterwards reads the project's current SegCount and ComCount, which OpenProjectFile
            // sets before calling this.
            _sentencePlayList.Clear();
            //清除icon base 數據
            InitializeIconBaseSimulatoModel();
        }
        /// <summary>
        /// Removes items one at a time from a snapshot instead of calling Clear. On an
        /// ObservableCollection this raises one Remove notification per item, naming that item,
        /// rather than a single Reset. An exception stops removal part way and is not passed on.
        /// </summary>
        private void ClearCollection<T>(ICollection<T> collection)
        {
            try
            {
                foreach (var item in collection.ToList())
                {
                    collection.Remove(item);
                }
            }
            catch (Exception ex)
            {
                string e= ex.Message;
            }
        }

        //get data for gui
        public double GetDpiX()
        {
            // Both axes always report the fixed 96 DPI constant, whatever the actual display.
            return DefaultDpi;
        }
        public double GetDpiY()
        {
            return DefaultDpi;
        }
        /// <summary>
        /// Initialize takes the SEG count first, then the COM count; both are read from the project
        /// at call time, so they must be set beforehand.
        /// </summary>
        public void InitializeIconBaseSimulatoModel()
        {
            var segCount = _propject.SegCount;
            var comCount = _propject.ComCount;
            _iconBaseSimulatoModel.Initialize(segCount, comCount);
        }
        public LcdProjectInfo GetConvertToLcdProject()
        {
            var project = _propject;           
            // Copies only the project fields that are written to file; FilePath is whatever
            // SaveProjectFile or OpenProjectFile last assigned.
            return new LcdProjectInfo
            {
                FilePath = project.FilePath,
                ComCount = project.ComCount,
                SegCount = project.SegCount,
                Mode = project.Mode,
                ClientName = project.ClientName,
                ComDirection = project.ComDirection,
                SegDirection = project.SegDirection

            };
        }

        public List<ImageData> GetConvertToImageDatas()
        {
            // Copies name and source of each image, in list order, into plain ImageData for
            // saving.
            return _imagFiles.Select(imageDataModel => new ImageData
            {
                Name = imageDataModel.Name,
                Source = imageDataModel.Source
            }).ToList();
        }

        public MartixInfo GetMartixInfo()
        {
            var sentences = GetMartixSentence();
            var index = GetMartixPlayList();
            return new MartixInfo
            {
                MartixSentence = sentences,
                SentencePlayList = index
            };
        }
        public Dictionary<int, MartixSentence> GetMartixSentence()
        {
            var steps = _steps;
            var entities = new Dictionary<int, MartixSentence>();
            foreach (var step in steps)
            {
                // A step is saved if it has an image, or if its effect is Delay, All0 or All1,
                // which need none. Other image-less steps are dropped. Image-less steps are saved
                // with an empty SectionName.
                if (step.Element != null || step.Effect == EffectType.Delay || step.Effect == EffectType.All0 || step.Effect == EffectType.All1)
                {
                    // Steps are grouped by sentence index in the order they appear in _steps, so
                    // position inside each list becomes the step order on reload. Example:
                    // SentenceIndex values 1, 2, 1 give key 1 with two steps and key 2 with one.
                    int key = Convert.ToInt32(step.SentenceIndex);
                    if (!entities.ContainsKey(key)) entities.Add(key, new MartixSentence());
                    entities[key].Sentence.Add(new MartixStep
                    {
                        SectionName = step.Element != null ? step.Element.Name : string.Empty,
                        Effect = step.Effect,
                        EffectSetting = step.EffectSetting,
                        Invert = step.Invert,
                        Mirror = step.Mirror,
                        Point = new System.Windows.Point(step.StartX, step.StartY)
                    });
                }
            }
            return entities;
        }
        public List<int> GetMartixPlayList()
        {
            var playList = _sentencePlayList;
            // Only each entry's Index is stored, in play order.
            return playList.Select(item => item.Index).ToList();
        }
        public IconSimutlorInfo GetConvertToIconSimutlorInfo()
        {
            return _iconBaseSimulatoModel.ConverterToIconSimutlorInfo();
        }

        /// <summary>
        /// Any failure, including an empty path, is rethrown to the caller. The undo history is
        /// cleared only after a successful write.
        /// </summary>
        public void SaveProjectFile(string filePath)
        {
            try
            {
                // An empty string also throws ArgumentNullException, which the catch below
                // rethrows.
                if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(nameof(filePath));
                var project = _propject;
                // FilePath is set before GetConvertToLcdProject so the written project info
                // carries the new path; it stays set even if the write then fails.
                project.FilePath = filePath;
                var projectInfo = GetConvertToLcdProject();
                var imagesInfos = GetConvertToImageDatas();
                // Fixed literal version values written into every saved file.
                var version = new ProjectVersionInfo
                {
                    Product = "Q-LCD",                    
                    ProductMajor="1",
                    ProductMinor="13",
                    ProductBuild="0",
                    ProductRevision="112",
                    ProductNyBuild="220630",
                    ProductNyRevision="00"
                };
                var proj = new LcdProject { VersionInfo = version, ProjectInfo = projectInfo, ImageDatas = imagesInfos };
                // Only the data for the current mode is attached; the other section is left unset
                // on proj.
                if (project.Mode == LcdMode.IconBased)
                {
                    proj.IconSimutlorInfo = GetConvertToIconSimutlorInfo();
                }
                else if (project.Mode == LcdMode.Matrix)
                {
                    proj.MartixInfo = GetMartixInfo();
                }
                var writer = new LcdProjectWriter(proj);
                writer.Wirter();
                // Reached only when Wirter returns without throwing, so a failed save keeps the
                // undo history.
                UndoRedoManager.ClearAll();

            }
            catch (Exception ex)
            {
                string e = ex.Message;
                throw;
            }
            finally
            {               
            }
        }

        /// <summary>
        /// As with saving, errors are rethrown to the caller. The undo history is cleared either
        /// way.
        /// </summary>
        public void OpenProjectFile(string filePath)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath)) throw new Exception("file path is null!");
                if (!System.IO.File.Exists(filePath)) throw new Exception(filePath + " is not exist!");

                var reader = new LcdProjectReader(filePath);
                var lcdProject = reader.GetProjectInfo();
                // A null, empty or different product string throws, as null and empty both differ
                // from the expected literal.
                if ((lcdProject.VersionInfo.Product != "Q-LCD") || (string.IsNullOrEmpty(lcdProject.VersionInfo.Product)))
                {
                    throw new Exception("Product is not Q-LCD!");
                }
                var projectModel = _propject;
                var images = _imagFiles;
                // Project settings are copied before ClearAllData because that call reinitializes
                // the icon simulator with the new SegCount and ComCount.
                projectModel.FilePath = filePath;
                projectModel.Mode = lcdProject.ProjectInfo.Mode;
                projectModel.ComCount = lcdProject.ProjectInfo.ComCount;
                projectModel.SegCount = lcdProject.ProjectInfo.SegCount;
                projectModel.ClientName = lcdProject.ProjectInfo.ClientName;
                projectModel.ComDirection = lcdProject.ProjectInfo.ComDirection;
                projectModel.SegDirection = lcdProject.ProjectInfo.SegDirection;
                // Clears images, steps and play list so loaded data replaces what was open instead
                // of adding to it.
                ClearAllData();

                // Images are added before the matrix steps are rebuilt, as each step finds its
                // image by name in this list.
                foreach (var image in lcdProject.ImageDatas)
                {
                    images.Add(new ImageDataModel
                    {
                        Source = image.Source,
                        Name = image.Name
                    });
                }
                // Icon data is loaded only when present and the project mode is IconBased; data
                // belonging to the other mode is ignored.
                if (lcdProject.IconSimutlorInfo != null && projectModel.Mode == LcdMode.IconBased)
                {
                    var iconSimulatorInfo = lcdProject.IconSimutlorInfo;
                    var iconSimulatorModel = _iconBaseSimulatoModel;
                    IconSimulatoInfoConvertToIconSimulatoModel(iconSimulatorInfo, iconSimulatorModel);
                }
                if (lcdProject.MartixInfo != null && projectModel.Mode == LcdMode.Matrix)
                {
                    var martixInfo = lcdProject.MartixInfo;
                    var martixSentenceInfo = martixInfo.MartixSentence;
                    var martixSentences = _steps;
                    MartixSentenceConvertToMaxtrixSentenceModel(martixSentenceInfo, martixSentences, images);

                    var playListInfo = martixInfo.SentencePlayList;
                    var playListModel = _sentencePlayList;
                    PlayListConvertToPlayListModel(playListInfo, playListModel);
                }
            }
            catch (Exception ex)
            {
                string e = ex.Message;
                throw;
            }
            finally
            {
                // Runs whether opening succeeds or throws.
                UndoRedoManager.ClearAll();
            }
        }

        /// <summary>
        /// Appends each index in order onto models; a null list adds nothing.
        /// </summary>
        private void PlayListConvertToPlayListModel(List<int> playList, List<MatrixPlaySentence> models)
        {
            if (playList == null) return;
            foreach (var i in playList)
            {
                var model = new MatrixPlaySentence { Index = i };
                models.Add(model);
            }
        }

        private void MartixSentenceConvertToMaxtrixSentenceModel(Dictionary<int, MartixSentence> sentenceInfo, ObservableCollection<MartixStepModel> model, ObservableCollection<ImageDataModel> images)
        {
            foreach (var info in sentenceInfo)
            {
                var index = info.Key;
                var steps = info.Value.Sentence;
                for (int i = 0; i < steps.Count; i++)
                {
                    var step = steps[i];
                    ImageDataModel imageData = null;
                    // Searches all images without stopping, so with repeated names the last match
                    // wins. No match, as for Delay or All steps saved with an empty name, leaves
                    // Element null.
                    foreach (var image in images)
                    {
                        if (image.Name == step.SectionName)
                        {
                            imageData = image;
                        }
                    }
                    // Order is 1-based within each sentence: a sentence with three steps yields
                    // Orders 1, 2 and 3, all sharing its key as SentenceIndex. Convert.ToInt32
                    // rounds coordinates to the nearest integer with ties to even, so 2.5 becomes
                    // 2.
                    var stepModel = new MartixStepModel
                    {
                        EffectSetting = step.EffectSetting,
                        Effect = step.Effect,
                        Invert = step.Invert,
                        Mirror = step.Mirror,
                        StartX = Convert.ToInt32(step.Point.X),
                        StartY = Convert.ToInt32(step.Point.Y),
                        Order = i + 1,
                        SentenceIndex = index,
                        Element = imageData
                    };
                    model.Add(stepModel);
                }
            }

        }

        /// <summary>
        /// Passes this service along with the info to the model's own conversion.
        /// </summary>
        private void IconSimulatoInfoConvertToIconSimulatoModel(IconSimutlorInfo info, IconBaseSimulatorModel model)
        {
            model.ConvertToIconSimulatoModel(info, this);
        }


        /// <summary>
        /// Returns the single manager shared by every caller; save and open clear its history.
        /// </summary>
        public UndoRedoManager GetUndoRedoManager()
        {
            return UndoRedoManager;
        }
    }
}
