using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Q_LCD.View
{
    /// <summary>
    /// A user icon made of other segment controls, held in CustomItemsControl on a canvas of the
    /// model's panel size. Its DataContext is a CustomSegmentModel.
    /// </summary>
    public partial class CustomSegment : UserControl
    {
        public static readonly DependencyProperty SelectedElementProperty = DependencyProperty.Register(
            "SelectedElement", typeof(FrameworkElement), typeof(CustomSegment), new PropertyMetadata(null, OnSelectedElementChanged));

        /// <summary>
        /// The child picked last. Setting it to null empties SelectedElements.
        /// </summary>
        public FrameworkElement SelectedElement
        {
            get { return (FrameworkElement)GetValue(SelectedElementProperty); }
            set { SetValue(SelectedElementProperty, value); }
        }

        /// <summary>
        /// The children picked with the mouse; Ctrl adds or drops one, a plain click keeps only it.
        /// </summary>
        public ObservableCollection<FrameworkElement> SelectedElements { get; } = new ObservableCollection<FrameworkElement>();

        public CustomSegment()
        {
            InitializeComponent();
        }

        private static void OnSelectedElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                ((CustomSegment)d).SelectedElements.Clear();
            }
        }

        private void CustomItemsControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The child is the item whose visual tree holds the clicked element.
            DependencyObject source = e.OriginalSource as DependencyObject;
            while (source != null && !(source is FrameworkElement element && CustomItemsControl.Items.Contains(element)))
            {
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            FrameworkElement child = source as FrameworkElement;
            if (child == null)
                return;

            bool isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            if (!isCtrlDown)
            {
                SelectedElements.Clear();
                SelectedElements.Add(child);
            }
            else if (SelectedElements.Contains(child))
            {
                SelectedElements.Remove(child);
                child = SelectedElements.Count > 0 ? SelectedElements[SelectedElements.Count - 1] : null;
            }
            else
            {
                SelectedElements.Add(child);
            }
            SelectedElement = child;
        }
    }
}
