/*
 * Backs a dialog that edits a twinkle effect's duration and frequency, which views read and set
 * through bindings. The OK command closes the window passed as its parameter by setting its
 * DialogResult to true.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Input;

namespace Q_LCD.ViewModel
{
    public class EffectTwinkleViewModel : ViewModelBase
    {
        private RelayCommand<Window> _okButtonCommand;

        public EffectTwinkleViewModel()
        {
        }

        private double _duration;

        public double Duration
        {
            set
            {
                // Equal values return early, so bindings get no change notice for a set that
                // changes nothing.
                if (_duration == value) return;
                _duration = value;
                RaisePropertyChanged("Duration");
            }
            get { return _duration; }
        }


        private double _frequency;

        public double Frequency
        {
            set
            {
                if (_frequency == value) return;
                _frequency = value;
                RaisePropertyChanged("Frequency");
            }
            get { return _frequency; }
        }

        public ICommand OkButtonCommand
        {
            get { return _okButtonCommand ?? (_okButtonCommand = new RelayCommand<Window>(OkClick)); }
        }

        /// <summary>
        /// Setting DialogResult to true closes a window shown with ShowDialog and reports
        /// acceptance; a null parameter does nothing.
        /// </summary>
        private void OkClick(Window e)
        {
            var window = e;
            if (window == null) return;
            window.DialogResult = true;
        }
    }
}
