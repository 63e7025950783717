/*
 * Model for a custom segment element that carries a custom UI element name, the panel size it is
 * drawn on, an LdbFileInfo and a dirty flag. Only PanelSource and the panel's Width and Height
 * raise change notifications; CustomUiElementName, Info and IsDirty are plain properties whose
 * changes bindings will not see.
 */
using GalaSoft.MvvmLight;
using Q_LCD.Model.LdbFile;

namespace Q_LCD.Model.SegmentModel
{
    public sealed class CustomSegmentModel : AbstractSegmentModel 
    {
        #region Properties
        public string CustomUiElementName { get; set; }

        /// <summary>
        /// Starts as a fresh panel whose size is NaN, so PanelSource is non-null unless null is
        /// assigned.
        /// </summary>
        private PanelSourceModel _panelSource = new PanelSourceModel();
        public PanelSourceModel PanelSource
        {
            get { return this._panelSource; }
            set
            {
                this._panelSource = value;
                this.RaisePropertyChanged("PanelSource");
            }
        }

        public LdbFileInfo Info { get; set; }
        public bool IsDirty { get; set; }
        #endregion
    }

    public class PanelSourceModel : ObservableObject
    {
        #region Field
        private double _width = double.NaN;
        /// <summary>
        /// 寬度
        /// </summary>
        public double Width
        {
            get { return this._width; }
            set
            {
                this._width = value;
                this.RaisePropertyChanged("Width");
            }
        }
        private double _height = double.NaN;
        /// <summary>
        /// 高度
        /// </summary>
        public double Height
        {
            get { return this._height; }
            set
            {
                this._height = value;
                this.RaisePropertyChanged("Height");
            }
        }
        #endregion
    }
}
