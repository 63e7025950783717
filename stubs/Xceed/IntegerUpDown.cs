// Replacement for the Xceed WPF Toolkit's IntegerUpDown (the toolkit is not served): a text box with
// up and down buttons, holding Value between Minimum and Maximum and raising ValueChanged.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MaxValue, OnRangeChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(IntegerUpDown));

        private readonly TextBox _textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public IntegerUpDown()
        {
            _textBox.SetBinding(TextBox.TextProperty, new Binding("Value")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit
            });
            _textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            _textBox.LostKeyboardFocus += (s, e) => CommitText();

            var up = new RepeatButton { Content = "\u25B2", FontSize = 6, Focusable = false };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 6, Focusable = false };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);

            var buttons = new UniformGrid { Rows = 2, Columns = 1, Width = 16 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);

            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(_textBox);
            Content = panel;
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// This stub always steps by 1. The Xceed toolkit's IntegerUpDown steps by its Increment
        /// property, which the stub does not have.
        /// </summary>
        private void Step(int delta)
        {
            int current = Value ?? 0;
            // Adds in long so a step past int.MaxValue or int.MinValue is clamped, not wrapped.
            long next = (long)current + delta;
            Value = (int)System.Math.Max(Minimum, System.Math.Min(Maximum, next));
        }

        /// <summary>
        /// Writes the typed text to Value, then shows Value again, so text out of range is replaced
        /// by the clamped number.
        /// </summary>
        private void CommitText()
        {
            var expression = _textBox.GetBindingExpression(TextBox.TextProperty);
            expression?.UpdateSource();
            expression?.UpdateTarget();
        }

        /// <summary>
        /// Only the keys are handled here. The toolkit's control also steps on the mouse wheel,
        /// which this stub ignores.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    Step(1);
                    e.Handled = true;
                    break;
                case Key.Down:
                    Step(-1);
                    e.Handled = true;
                    break;
                case Key.Enter:
                    CommitText();
                    break;
            }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var control = (IntegerUpDown)d;
            var number = (int?)value;
            if (number == null)
            {
                return null;
            }
            if (number < control.Minimum)
            {
                return control.Minimum;
            }
            return number > control.Maximum ? control.Maximum : number;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (IntegerUpDown)d;
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }
}
