/*
 * Shows a date as plain text and swaps in a DatePicker for editing. Pressing the text shows the
 * picker, and releasing the press focuses it. Enter hides the picker, and losing focus copies the
 * picker's text into the text block and hides it. The bound Text property flows only into the
 * picker; the text block changes only when the picker loses focus.
 */
namespace FennoTo.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// InputDateTime.xaml の相互作用ロジック
    /// </summary>
    public partial class InputDateTime : UserControl
    {
        /// <summary>
        /// The default value is the literal string "Text", and the property binds two-way by
        /// default.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(InputDateTime),
            new FrameworkPropertyMetadata("Text", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private bool NoLostFocus;

        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var _this = obj as InputDateTime;
            if (_this != null)
            {
                _this.DpkDateTime.Text = _this.Text;
            }
        }

        public InputDateTime()
        {
            InitializeComponent();
        }

        private void TbkDateTime_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the press handled so it goes no further once the picker appears.
            e.Handled = true;
            DpkDateTime.Visibility = Visibility.Visible;
        }

        private void TbkDateTime_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            DpkDateTime.Focus();
        }

        private void DpkDateTime_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter only hides the picker; the text block is updated in the lost-focus handler.
            if (e.Key == Key.Return)
            {
                DpkDateTime.Visibility = Visibility.Collapsed;
            }
        }

        private void DpkDateTime_LostFocus(object sender, RoutedEventArgs e)
        {
            // Skipped while DpkDateTime_PreviewMouseUp refocuses the picker, so clicks inside the
            // picker do not close it.
            if (NoLostFocus)
                return;
            TbkDateTime.Text = DpkDateTime.Text;
            DpkDateTime.Visibility = Visibility.Collapsed;
        }

        private void DpkDateTime_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The flag brackets the Focus call, so any LostFocus raised during that call is
            // ignored.
            NoLostFocus = true;
            DpkDateTime.Focus();
            NoLostFocus = false;
        }

        private void TbkDateTime_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering gives a transparent background, and leaving restores white.
            TbkDateTime.Background = Brushes.Transparent;
        }

        private void TbkDateTime_MouseLeave(object sender, MouseEventArgs e)
        {
            TbkDateTime.Background = Brushes.White;
        }
    }
}
