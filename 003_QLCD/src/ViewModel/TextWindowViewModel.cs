/*
 * View model for a text-entry dialog that holds the font choices, text mode, matrix size and
 * entered text, each raising PropertyChanged so bound controls refresh. Text changes routed
 * through PreviewTextInputCommand strip every character outside printable ASCII from the source
 * TextBox in place. OkButtonCommand takes the window as its parameter and sets its DialogResult to
 * true. All setters notify on every assignment except TextMode, which ignores unchanged values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Core.Enum;
using Q_LCD.Core.Utilities;

namespace Q_LCD.ViewModel
{
    public class TextWindowViewModel : ViewModelBase
    {
        private IList<int> _fontSize;
        private TextMode _textMode;
        private string _textValue;

        private FontFamily _textFontFamily = new FontFamily("Arial");
        private RelayCommand<TextChangedEventArgs> _previewTextInputCommand;
        private int _textFontSize = 16;
        private string _textMatrixSize = EnumHelp.GetString(TextMatrixMode.Matrix5X7);
        private RelayCommand<Window> _okButtonCommand;

        public TextWindowViewModel()
        {
            var size = new List<int>();
            // The upper bound is exclusive, so the list holds sizes 8 through 60, which is 53
            // entries.
            for (int i = 8; i < 61; i++)
            {
                size.Add(i);
            }

            if (FontSize != size)
            {
                FontSize = size;
            }
        }


        public IList<int> FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                RaisePropertyChanged("FontSize");
            }
        }
        public FontFamily TextFontFamily
        {
            get { return _textFontFamily; }
            set
            {
                _textFontFamily = value;
                RaisePropertyChanged("TextFontFamily");
            }
        }
        public TextMode TextMode
        {
            get { return _textMode; }
            set
            {
                // Returning early on an equal value means no PropertyChanged is raised. The other
                // setters notify even when the value is unchanged.
                if (_textMode == value)
                {
                    return;
                }
                _textMode = value;
                RaisePropertyChanged("TextMode");
            }
        }
        public int TextFontSize
        {
            get { return _textFontSize; }
            set
            {
                _textFontSize = value;
                RaisePropertyChanged("TextFontSize");
            }
        }
        public string TextMatrixSize
        {
            get { return _textMatrixSize; }
            set
            {
                _textMatrixSize = value;
                RaisePropertyChanged("TextMatrixSize");
            }
        }

        public string TextValue
        {
            get { return _textValue; }
            set
            {
                _textValue = value;
                RaisePropertyChanged("TextValue");
            }
        }

        public ICommand PreviewTextInputCommand
        {
            get
            {
                // The command is created on first read and then cached, so every binding gets the
                // same instance.
                return _previewTextInputCommand ?? (_previewTextInputCommand = new RelayCommand<TextChangedEventArgs>(DrawTextInput));
            }

        }

        public ICommand OkButtonCommand
        {
            get
            {
                return _okButtonCommand ?? (_okButtonCommand = new RelayCommand<Window>(OkClick));
            }
        }


        private void DrawTextInput(TextChangedEventArgs e)
        {
            var tb = e.Source as TextBox;
            // Text changes from any source other than a TextBox are ignored.
            if (tb == null)
            {
                return;
            }

            for (int i = 0; i < tb.Text.Length; i++)
            {
                var key = Convert.ToInt32(tb.Text[i]);
                // Only codes 32 (space) through 126 (~) are kept. For example, "a\tb" loses the
                // tab (code 9) and becomes "ab".
                if (key < 32 || key > 126)
                {
                    tb.Text = tb.Text.Remove(i, 1);
                    // Removing a character shifts the next one into position i, so stepping back
                    // makes sure it is checked too.
                    i--;
                }
            }
        }

        private void OkClick(Window e)
        {

            var window = e;
            if (window != null)
            {
                // For a window opened with ShowDialog, setting DialogResult to true closes it and
                // makes ShowDialog return true. A null parameter does nothing.
                window.DialogResult = true;
            }
        }


    }
}
