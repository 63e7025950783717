/*
 * Segment model holding one WPF Geometry for a path. Assigning PathGeometry always raises a change
 * notification, even for the same instance, so bound shapes re-read it.
 */
using System.Windows.Media;


namespace Q_LCD.Model.SegmentModel
{
    class PathSourceModel : AbstractSegmentModel
    {
        private Geometry _pathGeometry;
        /// <summary>
        /// 路径数据
        /// </summary>
        public Geometry PathGeometry
        {
            get
            {
                return this._pathGeometry;
            }
            set
            {
                this._pathGeometry = value;
                this.RaisePropertyChanged("PathGeometry");
            }
        }

    }
}
