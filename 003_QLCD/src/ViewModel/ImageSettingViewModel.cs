/*
 * Backs a dialog that collects an image name, a pixel width and a pixel height. These are exposed
 * as change-notifying properties along with maximum sizes and a visibility flag for each field.
 * Two keyboard commands limit what can be typed into the name field. The OK command checks a
 * changed name against the project's existing images before closing the dialog with a true result.
 */
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Service;
using Q_LCD.Dictionary;
using Q_LCD.Model.Image;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using Q_LCD.Core.Utilities;
using Q_LCD.Core.Enum;
using Q_LCD.Model.Message;
using Q_LCD.View;
using System.Windows.Controls;

namespace Q_LCD.ViewModel
{
    public class ImageSettingViewModel : ViewModelBase
    {
        #region Members

        private RelayCommand<Window> _okButtonCommand;

        /// <summary>
        /// Command called when the user presses a text input device in the name field.
        /// </summary>
        private RelayCommand<TextCompositionEventArgs> _namePreviewTextInputCommand;

        /// <summary>
        /// Command called when the user presses a key in the name field.
        /// </summary>
        private RelayCommand<KeyEventArgs> _namePreviewKeyDownCommand;

        /// <summary>
        /// 
        /// </summary>
        private string _name;

        /// <summary>
        /// 
        /// </summary>
        private int _widthPixels = 32;

        /// <summary>
        /// 
        /// </summary>
        private int _heightPixels = 32;

        private int _maxWidth = 500;

        private int _maxHeight = 500;

        private bool _isWidthVisibility = true;

        private bool _isHeightVisibility = true;

        private bool _isNameVisibility = true;

        /// <summary>
        /// 
        /// </summary>
        public const string WidthPixelsProperty = "WidthPixels";

        /// <summary>
        /// 
        /// </summary>
        public const string HeightPixelsProperty = "HeightPixels";

        public const string NameProperty = "Name";

        public const string IsWidthVisibilityProperty = "IsWidthVisibility";

        public const string IsHeightVisibilityProperty = "IsHeightVisibility";
        
        public const string IsNameVisibilityProperty = "IsNameVisibility";

        /// <summary>
        /// 
        /// </summary>
        private IDialogService _diaolgService;
        private IDataService _dataService;
        /// <summary>
        /// Loaded once in the constructor, and OkClick searches it for duplicate names.
        /// </summary>
        private readonly ObservableCollection<ImageDataModel> _imagFiles;
        /// <summary>
        /// The name the dialog opened with. OkClick skips all name checks when Name still equals
        /// it.
        /// </summary>
        private readonly string _defaultName;

        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataService"></param>
        /// <param name="dialogService"></param>
        /// <param name="defaultName"></param>
        public ImageSettingViewModel(IDataService dataService, IDialogService dialogService, string defaultName)
        {
            _diaolgService = dialogService;
            _dataService = dataService;
            _imagFiles = dataService.GetImageFiles();
            _defaultName = defaultName;
            // Assigned through the property, so a non-null default differs from the initial null
            // _name and raises a change notification.
            Name = defaultName;
        } 

        /// <summary>
        /// 
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Equal values return early, so re-assigning the same name raises no notification.
                // The visibility setters below behave the same way.
                if (_name == value)
                {
                    return;
                }
                _name = value;
                RaisePropertyChanged(NameProperty);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public int WidthPixels
        {
            get
            {
                return _widthPixels;
            }
            set
            {                
                // No check against MaxWidth is made, and the setter raises PropertyChanged even
                // when the value is unchanged.
                _widthPixels = value;
                RaisePropertyChanged(WidthPixelsProperty);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public int HeightPixels
        {
            get
            {
                return _heightPixels;
            }
            set
            {                
                _heightPixels = value;
                RaisePropertyChanged(HeightPixelsProperty);
            }
        }

        /// <summary>
        /// MaxWidth and MaxHeight are only stored and announced here. Nothing in this class
        /// compares the pixel sizes with them.
        /// </summary>
        public int MaxWidth
        {
            get { return _maxWidth; }
            set { _maxWidth = value; RaisePropertyChanged("MaxWidth"); }
        }

        public int MaxHeight
        {
            get { return _maxHeight; }
            set { _maxHeight = value; RaisePropertyChanged("MaxHeight"); }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsWidthVisibility
        {
            get
            {
                return _isWidthVisibility;
            }
            set
            {
                if (_isWidthVisibility == value)
                {
                    return;
                }
                _isWidthVisibility = value;
                RaisePropertyChanged(IsWidthVisibilityProperty);
            }
        }

        public bool IsHeightVisibility
        {
            get
            {
                return _isHeightVisibility;
            }
            set
            {
                if (_isHeightVisibility == value)
                {
                    return;
                }
                _isHeightVisibility = value;
                RaisePropertyChanged(IsHeightVisibilityProperty);
            }
        }

        public bool IsNameVisibility
        {
            get
            {
                return _isNameVisibility;
            }
            set
            {
                if (_isNameVisibility == value)
                {
                    return;
                }
                _isNameVisibility = value;
                RaisePropertyChanged(IsNameVisibilityProperty);
            }
        }

        /// <summary>
        /// Gets the NamePreviewTextInputCommand.
        /// </summary>
        /// <value>
        /// The NamePreviewTextInputCommand.
        /// </value>
        public ICommand NamePreviewTextInputCommand
        {
            get { return _namePreviewTextInputCommand ?? (_namePreviewTextInputCommand = new RelayCommand<TextCompositionEventArgs>(NameTextInputMethod)); }
        }
        
        /// <summary>
        /// The pattern accepts exactly one letter, digit or underscore. Any composition that is
        /// longer or contains another character is rejected whole, and marking it Handled keeps it
        /// out of the text box.
        /// </summary>
        private void NameTextInputMethod(TextCompositionEventArgs e)
        {
            //數字、大寫字母、小寫字母、底線
            Regex regex = new Regex(@"^[_A-Za-z0-9]$");
            if (!regex.IsMatch(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Gets the NamePreviewKeyDownCommand.
        /// </summary>
        /// <value>
        /// The NamePreviewKeyDownCommand.
        /// </value>
        public ICommand NamePreviewKeyDownCommand
        {
            get { return _namePreviewKeyDownCommand ?? (_namePreviewKeyDownCommand = new RelayCommand<KeyEventArgs>(NamePreviewKeyDownMethod)); }
        }

        private void NamePreviewKeyDownMethod(KeyEventArgs e)
        {
            // Space is blocked on key-down, separately from the character filter above.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Gets the OkButtonCommand.
        /// </summary>
        /// <value>
        /// The OkButtonCommand.
        /// </value>

        public ICommand OkButtonCommand
        {
            get { return _okButtonCommand ?? (_okButtonCommand = new RelayCommand<Window>(OkClick)); }
        }

        /// <summary>
        /// A null window does nothing. The new name must be non-empty and must not exactly match an
        /// existing image name, otherwise an error message is shown and the dialog stays open.
        /// </summary>
        private void OkClick(Window e)
        {
            var window = e;
            if (window == null)
            {
                return;
            }
            // An unchanged default name is accepted as it is, even if empty or already used.
            if (_defaultName != Name)
            {
                if (string.IsNullOrEmpty(Name))
                {
                    _diaolgService.ShowErrorMessage(this, MessageDictionary.GetMessage(5), "Q-LCD");
                    return;
                }
                // The == comparison is ordinal and case-sensitive, so "Logo" and "logo" count as
                // different names.
                var isExists = _imagFiles.Any(image => image.Name == Name);
                if (isExists)
                {
                    _diaolgService.ShowErrorMessage(this, string.Format(MessageDictionary.GetMessage(7), Name), "Q-LCD");
                    return;
                }
            }

            // Setting DialogResult on a window shown as a dialog closes it and returns true to the
            // caller.
            window.DialogResult = true;
        }

    }
}
