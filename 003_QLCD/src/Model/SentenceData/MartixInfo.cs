/*
 * Data for matrix sentences: MartixInfo maps sentence numbers to ordered step lists and holds a
 * play list, and MartixStepModel is the editable, observable form of one step. A step's Duration
 * is stored in its EffectSetting object, and each set rounds a non-negative value up to a whole
 * multiple of 4 milliseconds. Changing Effect recomputes the allowed duration range. Editing
 * follows the IEditableObject pattern: BeginEdit takes a snapshot, CancelEdit restores it and
 * EndEdit drops it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight;
using Q_LCD.Model.BackgroudInfo;
using Q_LCD.Model.Image;
using Q_LCD.Service;

namespace Q_LCD.Model.SentenceData
{

    public class MartixInfo
    {
        public Dictionary<int, MartixSentence> MartixSentence { get; set; }
        public List<int> SentencePlayList { get; set; }
    }

    public class MartixSentence
    {
        /// <summary>
        /// Starts with an empty list, so steps can be appended without a null check.
        /// </summary>
        public MartixSentence()
        {
            this.Sentence = new List<MartixStep>();
        }

        public List<MartixStep> Sentence { get; set; }
    }

    public class MartixStep
    {
        public string SectionName { get; set; }

        public Core.Enum.EffectType Effect { get; set; }

        public bool Invert { get; set; }

        public bool Mirror { get; set; }

        public Point Point { get; set; }

        /// <summary>
        /// Typed as the abstract base, so a step can hold the settings of any effect, such as a
        /// frequency for twinkle or a mode for marquee.
        /// </summary>
        public EffectSetting.AbstractEffectSetting EffectSetting { get; set; }
    }

    public class MartixStepModel : ObservableObject, IEditableObject
    {
        #region Fields

        private int? _sentenceIndex;

        private int? _order;

        private ImageDataModel _element;

        private Core.Enum.EffectType _effect;

        private bool _invert;

        private bool _mirror;

        /// <summary>
        /// Defaults to a static effect lasting 1 second, which matches the Static effect the
        /// constructor sets.
        /// </summary>
        private EffectSetting.AbstractEffectSetting _effectSetting = new EffectSetting.StaticEffectSetting
        {
            Duration = 1
        };

        private int _startX;

        private int _startY;

        private double _minDuration;

        /// <summary>
        /// 240 matches the maximum that CheckMinMaxDuration sets for every effect.
        /// </summary>
        private double _maxDuration = 240.0;

        /// <summary>
        /// Null until the first BeginEdit; EndEdit leaves it set, but it is read only by a
        /// CancelEdit that has a Backup.
        /// </summary>
        private double? _backupDuration;

        #endregion

        #region Constructor

        public MartixStepModel()
        {
            // Whether or not this passes the setter's equality check, MinDuration ends at 0.0 and
            // MaxDuration at 240, which is the Static range.
            this.Effect = Core.Enum.EffectType.Static;
        }

        #endregion

        #region Properties

        /// <summary>
        /// 備份用來編輯的物件，用來做EditObject
        /// </summary>
        public MartixStepModel Backup { get; private set; }

        /// <summary>
        /// 指定的Sentence，指Dictionary<int,MartixSentence>的Key，會出現在SentenceButton裡
        /// </summary>
        public int? SentenceIndex
        {
            get { return this._sentenceIndex; }
            set
            {
                if (this._sentenceIndex == value) return;
                this._sentenceIndex = value;
                this.RaisePropertyChanged("SentenceIndex");
            }
        }

        /// <summary>
        /// 順序，Enabled MartixStep 中的位置
        /// </summary>
        public int? Order
        {
            get { return this._order; }
            set
            {
                if (this._order == value) return;
                this._order = value;
                this.RaisePropertyChanged("Order");
            }
        }

        /// <summary>
        /// 指向的UI元素，可能是圖片或文字
        /// </summary>
        public ImageDataModel Element
        {
            get { return this._element; }
            set
            {
                this._element = value;
                this.RaisePropertyChanged("Element");
            }
        }

        /// <summary>
        /// 效果轉換方式
        /// </summary>
        public Core.Enum.EffectType Effect
        {
            get { return this._effect; }
            set
            {
                if (this._effect == value) return;
                this._effect = value;
                // Runs only when the effect actually changes: Static allows 0 to 240 seconds and
                // any other effect 0.1 to 240. The current Duration is not clamped to the new
                // range.
                this.CheckMinMaxDuration(this._effect);
                this.RaisePropertyChanged("Effect");
            }
        }

        /// <summary>
        /// 是否反轉
        /// </summary>
        public bool Invert
        {
            get { return this._invert; }
            set
            {
                if (this._invert == value) return;
                this._invert = value;
                this.RaisePropertyChanged("Invert");
            }
        }

        /// <summary>
        /// 是否鏡射
        /// </summary>
        public bool Mirror
        {
            get { return this._mirror; }
            set
            {
                if (this._mirror == value) return;
                this._mirror = value;
                this.RaisePropertyChanged("Mirror");
            }
        }

        /// <summary>
        /// 特效設定
        /// </summary>
        public EffectSetting.AbstractEffectSetting EffectSetting
        {
            get { return this._effectSetting; }
            set
            {
                // Reference comparison: assigning the same settings object does nothing, while a
                // different object with equal values still notifies.
                if (this._effectSetting == value) return;
                this._effectSetting = value;
                this.RaisePropertyChanged("EffectSetting");
                // Duration is read through EffectSetting, so swapping the object changes Duration
                // too.
                this.RaisePropertyChanged("Duration");
            }
        }

        /// <summary>
        /// 可設定時間最小值
        /// </summary>
        public double MinDuration
        {
            get { return this._minDuration; }
            set
            {
                this._minDuration = value;
                this.RaisePropertyChanged("MinDuration");
            }
        }

        /// <summary>
        /// 可設定時間最大值
        /// </summary>
        public double MaxDuration
        {
            get { return this._maxDuration; }
            set
            {
                this._maxDuration = value;
                this.RaisePropertyChanged("MaxDuration");
            }
        }

        /// <summary>
        /// 時間長度
        /// </summary>
        public double Duration
        {
            // Reads through EffectSetting, which must not be null.
            get { return this.EffectSetting.Duration; }
            set
            {
                // 因為設定格式限制所以要修正時間為4的倍數
                var dValue = (Math.Round(value, 3) * 1000);
                // Worked example: 1.2347 s rounds to 1.235, giving 1235 ms; 1235 % 4 = 3, so 1 ms
                // is added for 1236 ms, stored as 1.236. A value of 0.1 gives 100 ms with
                // remainder 0 and stays 0.1.
                var remainder = (int)dValue % 4;
                var newDuration = (dValue + (remainder == 0 ? 0 : 4 - remainder)) / 1000;


                // The comparison uses the rounded value, so setting 1.235 when 1.236 is already
                // stored raises nothing.
                if (this.EffectSetting.Duration == newDuration) return;
                this.EffectSetting.Duration = newDuration;
                this.RaisePropertyChanged("Duration");
            }
        }

        /// <summary>
        /// 起始X座標
        /// </summary>
        public int StartX
        {
            get { return this._startX; }
            set
            {
                this._startX = value;
                this.RaisePropertyChanged("StartX");
            }
        }

        /// <summary>
        /// 起始Y座標
        /// </summary>
        public int StartY
        {
            get { return this._startY; }
            set
            {
                this._startY = value;
                this.RaisePropertyChanged("StartY");
            }
        }

        #endregion

        #region Methods

        public void BeginEdit()
        {
            // MemberwiseClone is a shallow copy, so Backup shares the same Element and
            // EffectSetting instances. The duration is kept separately so CancelEdit can restore it.
            this.Backup = MemberwiseClone() as MartixStepModel;
            this._backupDuration = this._effectSetting != null ? this._effectSetting.Duration : (double?)null;
        }

        public void CancelEdit()
        {
            // A CancelEdit with no BeginEdit before it, or one after EndEdit, does nothing.
            if (this.Backup == null) return;

            this.SentenceIndex = this.Backup.SentenceIndex;
            this.Order = this.Backup.Order;
            this.Element = this.Backup.Element;
            // Effect is restored through its setter, so a restored effect also recomputes
            // MinDuration and MaxDuration.
            this.Effect = this.Backup.Effect;
            this.Invert = this.Backup.Invert;
            this.Mirror = this.Backup.Mirror;
            this.StartX = this.Backup.StartX;
            this.StartY = this.Backup.StartY;
            this.EffectSetting = this.Backup.EffectSetting;
            // The saved duration is written to the settings object directly rather than through
            // Duration, so it is restored exactly without the 4 ms rounding.
            if (this.EffectSetting != null && this._backupDuration.HasValue)
            {
                this.EffectSetting.Duration = this._backupDuration.Value;
                this.RaisePropertyChanged("Duration");
            }
        }

        public void EndEdit()
        {
            // Drops the snapshot; _backupDuration stays as it is, but nothing reads it until the
            // next BeginEdit replaces it.
            this.Backup = null;
        }

        /// <summary>
        /// 依照特效設定可設定時間最大與最小值
        /// </summary>
        private void CheckMinMaxDuration(Core.Enum.EffectType type)
        {
            if (type == Core.Enum.EffectType.Static)
                this.MinDuration = 0.0;
            else
                this.MinDuration = 0.1;
            this.MaxDuration = 240.0;
        }

        #endregion
    }
}
