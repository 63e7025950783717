/*
 * Holds the duration and marquee mode chosen in an effect dialog and closes it with a true result
 * when OK is pressed.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Core.Enum;

namespace Q_LCD.ViewModel
{
    public class EffectMarqueeViewModel:ViewModelBase
    {
        private RelayCommand<Window> _okButtonCommand;
        private double _duration;
        private MarqueeType _marqueeMode;

        public EffectMarqueeViewModel()
        {
        }
        /// <summary>
        /// Equal values return early, so re-setting the same duration raises no notice.
        /// </summary>
        public double Duration
        {
            get { return _duration; }
            set
            {
                if (_duration == value)
                {
                    return;
                }

                _duration = value;
                RaisePropertyChanged(nameof(Duration));
            }
        }


        /// <summary>
        /// The mode setter also ignores equal values and raises no notice for them.
        /// </summary>
        public MarqueeType MarqueeMode
        {
            get { return _marqueeMode; }
            set
            {
                if (_marqueeMode == value)
                {
                    return;
                }

                _marqueeMode = value;
                RaisePropertyChanged(nameof(MarqueeMode));
            }
        }

        public ICommand OkButtonCommand
        {
            get
            {
                if (_okButtonCommand == null)
                {
                    _okButtonCommand = new RelayCommand<Window>(OkClick);
                }

                return _okButtonCommand;
            }
        }
        /// <summary>
        /// The window arrives as the command parameter; null is ignored, otherwise DialogResult
        /// true closes a dialog shown with ShowDialog.
        /// </summary>
        private void OkClick(Window e)
        {
            var window = e;
            if (window == null)
            {
                return;
            }

            window.DialogResult = true;

        }
    }
}
