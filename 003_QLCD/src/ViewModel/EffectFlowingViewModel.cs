/*
 * Holds the duration and flowing mode chosen in an effect dialog and closes it with a true result
 * when OK is pressed.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Core.Enum;

namespace Q_LCD.ViewModel
{
    public class EffectFlowingViewModel:ViewModelBase
    {
        private RelayCommand<Window> _okButtonCommand;
        private double _duration;
        private FlowingType _flowingMode;

        public EffectFlowingViewModel()
        {
        }

        /// <summary>
        /// An equal value returns early, so setting the same duration raises no change notice.
        /// </summary>
        public double Duration
        {
            get { return _duration; }
            set
            {
                if(_duration == value){return;}

            _duration = value;
                RaisePropertyChanged(nameof(Duration));
            }
        }


        /// <summary>
        /// The mode setter likewise skips equal values.
        /// </summary>
        public FlowingType FlowingMode
        {
            get { return _flowingMode; }
            set
            {
                if (_flowingMode == value)
                {
                    return;
                }

                _flowingMode = value;
                RaisePropertyChanged(nameof(FlowingMode));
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
        /// Setting DialogResult closes a window opened with ShowDialog; a null window parameter
        /// does nothing.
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
