/*
 * Wires the application's view models and services into the MvvmLight SimpleIoc container and
 * exposes each view model as a property for the views to bind to. The static constructor runs
 * once, before the first use of the class. It points the common service locator at
 * SimpleIoc.Default and registers every type. Each property getter then resolves its view model
 * through that locator. Cleanup removes the view model registrations but leaves the services
 * registered.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using Q_LCD.Service;
using Q_LCD.Design;

namespace Q_LCD.ViewModel
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // Setting the provider first lets the getters below resolve through
            // ServiceLocator.Current rather than through SimpleIoc directly.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // The designer gets DesignDataService and the running application gets DataService, so
            // view models asking for IDataService never need to check the mode themselves.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                SimpleIoc.Default.Register<IDataService, DesignDataService>();
            }
            else
            {
                SimpleIoc.Default.Register<IDataService, DataService>();
            }
            // These registrations are lazy, so SimpleIoc builds each type on its first request and
            // supplies its registered dependencies to the constructor.
            SimpleIoc.Default.Register<IDialogService, DialogService>();
            SimpleIoc.Default.Register<UsbDeviceService>();
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<MatrixSimulatorViewModel>();
            SimpleIoc.Default.Register<WriteBitmapViewModel>();
            SimpleIoc.Default.Register<UserSegmentEditViewModel>();
            SimpleIoc.Default.Register<CustomSegmentEditViewModel>();
            SimpleIoc.Default.Register<ImageListViewModel>();
            SimpleIoc.Default.Register<IconBaseSimulatorViewModel>();
            SimpleIoc.Default.Register<IconDefaultListViewModel>();
            SimpleIoc.Default.Register<SentenceTableViewModel>();
            SimpleIoc.Default.Register<ProjectPanelViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                // With no key given, SimpleIoc hands back the same cached instance on every call,
                // so views sharing this locator share one MainViewModel.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public MatrixSimulatorViewModel MatrixSimulator
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MatrixSimulatorViewModel>();
            }
        }

        public WriteBitmapViewModel WriteBitmap
        {
            get
            {
                return ServiceLocator.Current.GetInstance<WriteBitmapViewModel>();
            }
        }

        public ImageListViewModel ImageList
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ImageListViewModel>();
            }
        }

        public IconBaseSimulatorViewModel IconBaseSimulator
        {
            get
            {
                return ServiceLocator.Current.GetInstance<IconBaseSimulatorViewModel>();
            }
        }

        public IconDefaultListViewModel IconDefaultList
        {
            get
            {
                return ServiceLocator.Current.GetInstance<IconDefaultListViewModel>();
            }
        }

        public SentenceTableViewModel SentenceTable
        {
            get { return ServiceLocator.Current.GetInstance<SentenceTableViewModel>(); }
        }
        
        public ProjectPanelViewModel ProjectPanel
        {
            get { return ServiceLocator.Current.GetInstance<ProjectPanelViewModel>(); }
        }

        /// <summary>
        /// The property name differs from the type it resolves, so bindings must use SegmentEdit to
        /// reach UserSegmentEditViewModel.
        /// </summary>
        public UserSegmentEditViewModel SegmentEdit
        {
            get { return ServiceLocator.Current.GetInstance<UserSegmentEditViewModel>(); }
        }

        public CustomSegmentEditViewModel CustomSegmentEdit
        {
            get { return ServiceLocator.Current.GetInstance<CustomSegmentEditViewModel>(); }
        }


        /// <summary>
        /// The three services stay registered. The static constructor does not run again, so it
        /// will not restore the view model registrations removed here.
        /// </summary>
        public static void Cleanup()
        {
            SimpleIoc.Default.Unregister<MainViewModel>();
            SimpleIoc.Default.Unregister<MatrixSimulatorViewModel>();
            SimpleIoc.Default.Unregister<WriteBitmapViewModel>();
            SimpleIoc.Default.Unregister<ImageListViewModel>();
            SimpleIoc.Default.Unregister<IconBaseSimulatorViewModel>();
            SimpleIoc.Default.Unregister<IconDefaultListViewModel>();
            SimpleIoc.Default.Unregister<SentenceTableViewModel>();
            SimpleIoc.Default.Unregister<ProjectPanelViewModel>();
            SimpleIoc.Default.Unregister<UserSegmentEditViewModel>();
            SimpleIoc.Default.Unregister<CustomSegmentEditViewModel>();
        }
    }
}
