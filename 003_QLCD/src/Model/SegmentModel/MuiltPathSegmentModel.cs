/*
 * Segment model made of several named path models, one per sub-path of an icon control type. The
 * constructor records the control type and builds the models, each pointing back to this object as
 * Parent. Callers then reach them by string key through the indexer, which never adds keys.
 */
using System;
using System.Collections.Generic;
using Q_LCD.View;
using Q_LCD.Core.Utilities;

namespace Q_LCD.Model.SegmentModel
{
    /// <summary>
    /// 复合路径段模型
    /// </summary>
    sealed class MuiltPathSegmentModel : AbstractSegmentModel
    {

        private double _segmentInterval;
        /// <summary>
        /// 段间隔
        /// </summary>
        public double SegmentInterval
        {
            get
            {
                return this._segmentInterval;
            }
            set
            {
                this._segmentInterval = value;
                this.RaisePropertyChanged("SegmentInterval");
            }
        }


        /// <summary>
        /// UI元素的类型
        /// </summary>
        public Type UiElementType { get; private set; }


        /// <summary>
        /// 路径数量
        /// </summary>
        public int PathCount { get; private set; }

        /// <summary>
        /// 路径模型键值对
        /// </summary>
        public Dictionary<string, PathSegmentModel> PathModels { get; } = new Dictionary<string, PathSegmentModel>();

        /// <summary>
        /// 构造复合段模型
        /// </summary>
        /// <param name="pathCount">模型数量</param>
        /// <param name="uiElementType">UI元素类型</param>
        public MuiltPathSegmentModel(int pathCount, Type uiElementType)
        {
            //初始化类型标识符
            this.UiElementType = uiElementType;
            //初始化模型
            this.Initialize(pathCount);
        }


        /// <summary>
        /// 初始化模型
        /// </summary>
        /// <param name="pathCount">路径的数量</param>
        public void Initialize(int pathCount)
        {
            // Keys are the plain indexes "0", "1" and so on, while Name comes from GetPathName.
            // Calling Initialize again with keys already present makes Dictionary.Add throw
            // ArgumentException, and PathCount reflects only the last call.
            for (int i = 0; i < pathCount; i++)
            {
                //获取路径的名称
                string pathName = this.GetPathName(this.UiElementType, i);

                //生成路径模型
                PathSegmentModel model = new PathSegmentModel()
                {

                    Parent = this,
                    //设置模型的名字
                    Name = pathName,

                };

                //模型key值,与ICON控件内部标识符相互对应
                string key = string.Format("{0}", i);
                //将模型添加进路径字典
                this.PathModels.Add(key, model);
            }

            //记录路经数量
            this.PathCount = pathCount;
        }


        /// <summary>
        /// 重载[]访问器
        /// </summary>
        public PathSegmentModel this[string name]
        {
            get
            {
                // Unknown keys return default(PathSegmentModel) instead of throwing
                // KeyNotFoundException.
                if (!this.PathModels.ContainsKey(name))
                {
                    return default(PathSegmentModel);
                }

                return this.PathModels[name];
            }
            set
            {
                // Unknown keys are silently ignored, so the indexer can replace an existing model
                // but never add a new one.
                if (!this.PathModels.ContainsKey(name))
                {
                    return;
                }
                else
                {
                    this.PathModels[name] = value;
                    // "Item[]" is the name WPF listens to for indexer bindings, so bound controls
                    // re-read their indexed entries.
                    this.RaisePropertyChanged("Item[]");
                }

            }
        }

        /// <summary>
        /// 获取路径的名称
        /// </summary>
        private string GetPathName(Type type, int index)
        {
            // Seven-segment-style controls, including the battery and sound types, share the
            // seven-segment naming from SegmentNameHelp; fourteen-segment types use the
            // fourteen-segment naming.
            if (type == typeof(SevenSegment) || type == typeof(SevenDotSegment) || type == typeof(SixSegment) || type == typeof(SixDotSegment) || type == typeof(SixDotSegment) || type == typeof(FiveSegmentBattery)
                 || type == typeof(ThreeSegmentSound))
            {
                return SegmentNameHelp.GetSevenSegmentName(index);
            }
            else if (type == typeof(FourteenSegment) || type == typeof(FourteenDotSegment))
            {
                return SegmentNameHelp.GetFourteenSegmentName(index);
            }
            else
            {

                // Any other type falls back to the index text, so index 3 gives "3", the same as
                // its key.
                return index.ToString();
            }
        }


    }
}
