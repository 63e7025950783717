/*
 * Checks a login dialog's user name and password against a packed XAML resource dictionary keyed
 * by user name. It closes the dialog with a true result only when both match. Each failed check
 * shows a message by index, clears the offending field where needed and focuses it.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Dictionary;
using Q_LCD.View;

namespace Q_LCD.ViewModel
{
    public class LoginViewModel: ViewModelBase
    {
        #region Fields

        private RelayCommand<Window> _okButtonCommand;
        /// <summary>
        /// Loaded once per view model; each key is a user name and its value is the expected
        /// password.
        /// </summary>
        private readonly ResourceDictionary _passwordResource = new ResourceDictionary { Source = new Uri(@"/Q-LCD;component/Dictionary/PasswordDictionary.xaml", UriKind.RelativeOrAbsolute) };
        #endregion

        public LoginViewModel()
        {

        }

        #region Command

        public System.Windows.Input.ICommand OkButtonCommand => _okButtonCommand ?? (_okButtonCommand = new RelayCommand<Window>(OkButtonEvent));
        #endregion

        #region Eevnt
        /// <summary>
        /// The checks run in order: empty user name, empty password, unknown user, wrong password.
        /// The first failure stops the method. A window that is not a LoginWindow is ignored.
        /// </summary>
        private void OkButtonEvent(Window  e)
        {
            var loginWindow = e as LoginWindow;
            if (loginWindow == null)
                return;
            var userName = loginWindow.ClientTextBox.Text;
            var password = loginWindow.PasswordBox.Password;
           
            if (string.IsNullOrWhiteSpace(userName))
            {
                MessageBox.Show(MessageDictionary.GetMessage(9), "Q-LCD", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                loginWindow.ClientTextBox.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                MessageBox.Show(MessageDictionary.GetMessage(10), "Q-LCD", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                loginWindow.PasswordBox.Focus();
                return;
            }

            // The indexer returns null for a key not in the dictionary, which is reported as an
            // unknown user.
            var passwordValue = _passwordResource[userName];
            if (passwordValue == null)
            {
                MessageBox.Show(MessageDictionary.GetMessage(11), "Q-LCD", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                loginWindow.ClientTextBox.Text = string.Empty;
                loginWindow.ClientTextBox.Focus();
                return;
            }

            // This is an object comparison, so it matches only when the stored value is a string
            // equal to the typed password.
            if (!Equals(passwordValue, password))
            {
                MessageBox.Show(MessageDictionary.GetMessage(12), "Q-LCD", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                loginWindow.PasswordBox.Password = string.Empty;
                loginWindow.PasswordBox.Focus();
                return;
            }

            loginWindow.DialogResult = true;
        }

        #endregion


    }
}
