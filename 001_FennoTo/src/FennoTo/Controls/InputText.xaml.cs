/*
 * Shows text in a TextBlock and swaps in a TextBox for editing on a click. The bound Info property
 * sets both controls. Losing focus hides the box and copies its text to the block, while Enter
 * only hides the box.
 */
namespace FennoTo.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// InputText.xaml の相互作用ロジック
    /// </summary>
    public partial class InputText : UserControl
    {
        /// <summary>
        /// Defaults to an empty string and binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty InfoProperty =
            DependencyProperty.Register("Info", typeof(string), typeof(InputText),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnInfoChanged));

        private static void OnInfoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var _this = obj as InputText;
            if (_this != null)
            {
                // Both controls receive the new value, so editing starts from it.
                _this.TxtText.Text = _this.Info;
                _this.TbkText.Text = _this.Info;
            }
        }

        public InputText()
        {
            InitializeComponent();
        }

        public string Info
        {
            get { return (string)GetValue(InfoProperty); }
            set { SetValue(InfoProperty, value); }
        }

        private void TbkText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Handled stops the press here; the box is then shown and focused for typing.
            e.Handled = true;
            TxtText.Visibility = Visibility.Visible;
            TxtText.Focus();
        }

        private void TxtText_LostFocus(object sender, RoutedEventArgs e)
        {
            // The block takes whatever was typed, whether or not Enter was pressed.
            TxtText.Visibility = Visibility.Collapsed;
            TbkText.Text = TxtText.Text;
        }

        private void TxtText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter hides the box and copies the text to the block, since collapsing the box does
            // not always raise the lost-focus handler.
            if (e.Key == Key.Return)
            {
                TxtText.Visibility = Visibility.Collapsed;
                TbkText.Text = TxtText.Text;
            }
        }

        private void TbkText_MouseEnter(object sender, MouseEventArgs e)
        {
            TbkText.Background = Brushes.Transparent;
        }

        private void TbkText_MouseLeave(object sender, MouseEventArgs e)
        {
            TbkText.Background = Brushes.White;
        }
    }
}
