/*
 * Exposes the project's ComCount and SegCount and their product to a panel. The constructor takes
 * the project from the data service and subscribes to its PropertyChanged and to the service's
 * IsCircuitModeEvent. A count setter first passes the old value, the new value and the model to
 * ProjectModel_ComSegValueChanger, and only then writes the model. When the model reports either
 * count changed, all three count properties raise notifications here. Entering circuit mode
 * disables both count inputs.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight;
using Q_LCD.Model;
using Q_LCD.Model.Project;
using Q_LCD.Service;

namespace Q_LCD.ViewModel
{
    public class ProjectPanelViewModel : ViewModelBase
    {
        #region Property

        /// <summary>
        /// The cast gives null for any IDataService that is not a DataService. The constructor's
        /// event subscription requires the concrete type, while the count setters use ?. and skip
        /// the call when it is null.
        /// </summary>
        private DataService DataService { get; set; }
        public ProjectPanelViewModel(IDataService dataService)
        {
            DataService = dataService as DataService;
            // Read once here. ProjectModel can be replaced later, but the PropertyChanged
            // subscription stays on this first instance.
            ProjectModel =  dataService.GetProject();
            ProjectModel.PropertyChanged += ProjectModel_PropertyChanged;

            DataService.IsCircuitModeEvent += Service_IsCircuitModeEvent;

        }

        private bool _isComEnable = true;
        private bool _isSegEnable = true;
        /// <summary>
        /// Both flags take the inverse of circuit mode: true turns the COM and SEG inputs off, and
        /// false turns them back on.
        /// </summary>
        private void Service_IsCircuitModeEvent(object sender, bool isCircuitMode)
        {
            IsComEnable = !isCircuitMode;
            IsSegEnable = !isCircuitMode;
          
        }

        private void ProjectModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            string pName = e.PropertyName;

            // A change to either count raises both count names and SegComTotal, because the
            // product depends on both.
            if(pName == "ComCount"|| pName == "SegCount")
            {
                RaisePropertyChanged("ComCount");
                RaisePropertyChanged("SegCount");
                RaisePropertyChanged("SegComTotal");


            }
            
        }

        private LcdProjectModel _projectModel;
        public LcdProjectModel ProjectModel
        {
            get { return _projectModel; }
            set {
                // A reference-equal assignment returns early without raising a notification.
                if (_projectModel == value) return;
                _projectModel = value;

                RaisePropertyChanged("ProjectModel");
            }
        }



        public int ComCount
        {
            get { return _projectModel.ComCount; }
            set {

                // An equal value returns before the service is called. Otherwise the service sees
                // the model still holding the old value: changing from 4 to 8 passes 4 and 8, and
                // only then is the model set to 8.
                if (_projectModel.ComCount == value) return;
                int oldComCount = _projectModel.ComCount;
                DataService?.ProjectModel_ComSegValueChanger(this, "ComCount",oldComCount, value, _projectModel);

                _projectModel.ComCount = value;
            }
        }

        public bool IsComEnable
        {
            get { return  _isComEnable; }
            set
            {
                _isComEnable = value;
                 RaisePropertyChanged("IsComEnable");
            }
        }

        public int SegCount
        {
            get { return _projectModel.SegCount; }
            set {
                // Same order as ComCount: the service is notified with the old and new values
                // before the model is written.
                if (_projectModel.SegCount == value) return;
                int oldsegCount = _projectModel.SegCount;
                DataService?.ProjectModel_ComSegValueChanger(this, "SegCount", oldsegCount,value, _projectModel);
                _projectModel.SegCount = value;
            }
        }

        public bool IsSegEnable
        {
            get { return _isSegEnable; }
            set
            {
                _isSegEnable = value;
                RaisePropertyChanged("IsSegEnable");
            }
        }

        /// <summary>
        /// Computed on each read with no backing field; for example, 4 by 32 gives 128. Its
        /// notification comes only from ProjectModel_PropertyChanged.
        /// </summary>
        public int SegComTotal
        {
            get { return ComCount * SegCount; }
        }

        private GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.RoutedPropertyChangedEventArgs<object>> _comValueChangeCommand;

        public System.Windows.Input.ICommand ComValueChangeCommand
        {
            get
            {
                return _comValueChangeCommand ??
                    (_comValueChangeCommand = new GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.RoutedPropertyChangedEventArgs<object>>(ComValueChange));
            }
        }

        private void ComValueChange(System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
        }

        private GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.RoutedPropertyChangedEventArgs<object>> _segValueChangeCommand;

        public System.Windows.Input.ICommand SegValueChangeCommand
        {
            get
            {
                return _segValueChangeCommand ??
                    (_segValueChangeCommand = new GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.RoutedPropertyChangedEventArgs<object>>(SegValueChange));
            }
        }


        private void SegValueChange(System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
        }

        #endregion Property
    }
}
