/*
 * Observable project settings: file path, client name, COM and SEG counts, scan mode, and the COM
 * and SEG scan directions. The two direction setters keep each other consistent. After one
 * changes, if neither value is UpToDown or DownToUp, the other is set to UpToDown. If neither is
 * LeftToRight or RightToLeft, the other is set to LeftToRight.
 */
using Q_LCD.Core.Enum;

namespace Q_LCD.Model.Project
{
    /// <summary>
    /// 工程特征
    /// </summary>
    public class LcdProjectModel : GalaSoft.MvvmLight.ObservableObject
    {



        private string _filePath;
        /// <summary>
        /// 工程文件的路径
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }




        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _clientName = string.Empty;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }



        private int _comCount = 12;
        /// <summary>
        /// Com数量
        /// </summary>
        public int ComCount
        {
            get { return _comCount; }
            set
            {
                // The counts skip the notification on an unchanged value, whereas path, client
                // name and mode always notify.
                if (_comCount == value)
                {
                    return;
                }

                _comCount = value;
                this.RaisePropertyChanged("ComCount");


            }
        }



        private int _segCount = 64;
        /// <summary>
        /// Seg数量
        /// </summary>
        public int SegCount
        {
            get { return _segCount; }
            set
            {
                if (_segCount == value)
                {
                    return;
                }

                _segCount = value;
                this.RaisePropertyChanged("SegCount");


            }
        }




        private LcdMode _mode = LcdMode.IconBased;
        /// <summary>
        /// 扫描模式
        /// </summary>
        public LcdMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                RaisePropertyChanged("Mode");
            }
        }



        private DirectionType _comDirection = DirectionType.UpToDown;
        /// <summary>
        /// 默认COM扫描方向
        /// </summary>
        public DirectionType ComDirection
        {
            get { return _comDirection; }
            set
            {

                if (_comDirection == value)
                {
                    return;
                }

                // The field is stored before the checks so that the nested SegDirection setter
                // sees the new COM value. Moving this below the checks would let that setter
                // compare against the old value and possibly call back here.
                _comDirection = value;

                // Example: COM is UpToDown and SEG is LeftToRight, then COM is set to RightToLeft.
                // Neither value is UpToDown or DownToUp, so SEG becomes UpToDown. Inside that call
                // SEG is vertical and COM horizontal, so neither of its checks fires and nothing
                // recurses further. The result is COM RightToLeft, SEG UpToDown.
                if (_comDirection != DirectionType.DownToUp && _comDirection != DirectionType.UpToDown &&
                    _segDirection != DirectionType.DownToUp && _segDirection != DirectionType.UpToDown)
                {
                    SegDirection = DirectionType.UpToDown;
                }
                if (_comDirection != DirectionType.LeftToRight && _comDirection != DirectionType.RightToLeft &&
                    _segDirection != DirectionType.LeftToRight && _segDirection != DirectionType.RightToLeft)
                {
                    SegDirection = DirectionType.LeftToRight;
                }

                // Raised after any nested SegDirection change, so listeners see SegDirection
                // change before ComDirection.
                RaisePropertyChanged("ComDirection");
            }
        }




        private DirectionType _segDirection;
        /// <summary>
        /// 默认SEG扫描方向
        /// </summary>
        public DirectionType SegDirection
        {
            get { return _segDirection; }
            set
            {
                if (_segDirection == value)
                {
                    return;
                }
                _segDirection = value;
                // Mirror of the ComDirection rule with the roles swapped. The equality guard at
                // the top ends any re-entry once a value already matches.
                if (_segDirection != DirectionType.DownToUp && _segDirection != DirectionType.UpToDown &&
                    _comDirection != DirectionType.DownToUp && _comDirection != DirectionType.UpToDown)
                {
                    ComDirection = DirectionType.UpToDown;
                }
                if (_segDirection != DirectionType.LeftToRight && _segDirection != DirectionType.RightToLeft &&
                    _comDirection != DirectionType.LeftToRight && _comDirection != DirectionType.RightToLeft)
                {
                    ComDirection = DirectionType.LeftToRight;
                }

                RaisePropertyChanged("SegDirection");
            }
        }

    }
}
