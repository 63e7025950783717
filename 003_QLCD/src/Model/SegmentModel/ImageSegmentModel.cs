/*
 * Model for an image segment that turns its icon bitmap into a display image and recolors black
 * pixels when a non-black selection color is set. Setting SelectedColor calls UpdateDisplayImage.
 * That method either reuses the icon's source bitmap or builds a recolored copy through
 * GetChangeColorImage, then stores the result in DisplayImage. The com/seg step and group models
 * are held here and exposed through the ISegmentDataModel get and set methods.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using Q_LCD.Model.Image;
using Q_LCD.Model.SimutlorData.IconBaseData;

namespace Q_LCD.Model.SegmentModel
{
    internal sealed class ImageSegmentModel : AbstractSegmentModel, ISegmentDataModel
    {
        #region Private

        private BitmapSource _displayImage;

        private ImageDataModel _iconSource;

        private IconComSegStepModel _comSegModel;

        private IconGroupModel _groupModel;

        private bool _isSelected;
        /// <summary>
        /// Black is the default, and it is also the color that makes UpdateDisplayImage show the
        /// icon's original bitmap unchanged.
        /// </summary>
        private Brush _selectedColor = Brushes.Black;

        #endregion

        #region Constructor

        public ImageSegmentModel()
        {
        }

        #endregion

        #region Ceptualization

        private void Source_Changed(object sender, System.EventArgs e)
        {
        }

        #endregion

        #region Properties

        public ImageDataModel IconSource
        {
            get { return this._iconSource; }
            set
            {
                this._iconSource = value;
                this.RaisePropertyChanged("IconSource");
            }
        }

        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        public BitmapSource DisplayImage
        {
            get { return this._displayImage; }
            set
            {
                this._displayImage = value;
                this.RaisePropertyChanged("DisplayImage");
            }
        }

        public Brush SelectedColor
        {
            get { return this._selectedColor; }
            set
            {
                this._selectedColor = value;
                // The display image is rebuilt before the notification, so SelectedColor listeners
                // already see the new DisplayImage. IconSource must be set before this runs,
                // because UpdateDisplayImage reads IconSource.Source.
                this.UpdateDisplayImage();
                this.RaisePropertyChanged("SelectedColor");
            }
        }
        public IconComSegStepModel ComSegModel
        {
            get { return this._comSegModel; }
            set
            {
                this._comSegModel = value;
                this.RaisePropertyChanged("ComSegModel");
            }
        }
        public IconGroupModel GroupModel
        {
            get { return this._groupModel; }
            set
            {
                this._groupModel = value;
                this.RaisePropertyChanged("GroupModel");
            }
        }
        #endregion

        #region Method

        public void UpdateDisplayImage()
        {
            var selectedColor = this.SelectedColor as SolidColorBrush;
            // The as-cast gives null when the source is not a WriteableBitmap; only the recolor
            // path below uses this value.
            var source = this.IconSource.Source as WriteableBitmap;

            // A brush that is not solid, or a solid one whose color equals opaque black, keeps the
            // original bitmap. Brushes.Red, for example, goes on to recoloring.
            if (selectedColor == null || selectedColor.Color == Brushes.Black.Color)
            {
                this.DisplayImage = this.IconSource.Source;
                return;
            }
            var result = this.GetChangeColorImage(source, selectedColor);
            this.DisplayImage = result;
        }
        /// <summary>
        /// 將圖片中所有黑色的像素改為指定的顏色
        /// </summary>
        private WriteableBitmap GetChangeColorImage(WriteableBitmap bitmapSource, SolidColorBrush brushColor)
        {
            var brush = brushColor;
            var image = bitmapSource;
            // The loop below reads four channel bytes per pixel in B, G, R, A order, so the format
            // must be a 32-bit BGRA layout, where this gives 32 / 8 = 4.
            var bitPerPixel = image.Format.BitsPerPixel / 8;

            var width = image.PixelWidth;
            var height = image.PixelHeight;
            // Rows have no padding: a 10-pixel-wide image at 4 bytes per pixel gives 40 bytes per
            // row and a buffer of 40 * height bytes.
            var stride = width * bitPerPixel;
            var buffData = new byte[stride * height];

            image.CopyPixels(new System.Windows.Int32Rect(0, 0, width, height), buffData, stride, 0);

            for (int i = 0; i < buffData.Length; i += bitPerPixel)
            {
                var color = new Color
                {
                    //BGRA
                    B = buffData[i],
                    G = buffData[i + 1],
                    R = buffData[i + 2],
                    A = buffData[i + 3]
                };
                // Only exact opaque black (A=255, R=G=B=0) matches; near-black or semi-transparent
                // black pixels are left as they are.
                if (color == Brushes.Black.Color)
                {
                    buffData[i] = brush.Color.B;
                    buffData[i + 1] = brush.Color.G;
                    buffData[i + 2] = brush.Color.R;
                    buffData[i + 3] = brush.Color.A;
                }
            }
            // A new bitmap with the same size, DPI, format and palette receives the edited bytes,
            // so the icon's own source bitmap is not modified.
            var retValue = new WriteableBitmap(width, height, image.DpiX, image.DpiY, image.Format, image.Palette);
            retValue.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), buffData, stride, 0);

            return retValue;
        }

        /// <summary>
        /// These four methods expose the properties through ISegmentDataModel; the setters go
        /// through the properties, so change notifications still fire.
        /// </summary>
        public IconComSegStepModel GetComSegModel() { return this.ComSegModel; }

        public void SetComSegModel(IconComSegStepModel model) { this.ComSegModel = model; }

        public IconGroupModel GetGroupModel() { return this.GroupModel; }

        public void SetGroupModel(IconGroupModel model) { this.GroupModel = model; }

        #endregion
    }
}
