/*
 * Shows one ImageItem modally, with the item as DataContext for the XAML bindings. A double-click
 * toggles between fitting the image to the window (Uniform, scroll bars disabled) and showing it
 * at natural size (None, scroll bars on Auto) so it can be scrolled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JalsaLia;
using JalsaLia.WPF;
using FennoTo.Classes;
using FennoTo.Properties;
using System.Windows.Controls.Primitives;

namespace FennoTo
{
    /// <summary>
    /// WndPreview.xaml の相互作用ロジック
    /// </summary>
    [Label("プレビュー画面")]
    public partial class WndPreview : BaseWindow
    {
        public WndPreview()
        {
            InitializeComponent();
        }

        Point startPoint = new Point();

        public void ShowPreview(ImageItem imageItem)
        {
            this.DataContext = imageItem;

            ShowDialog();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing always reports success; the dialog has no other result.
            DialogResult = true;
        }

        private void Window_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            // 縦幅にあわせてるので、横にはみ出す
            if (ImgPreview.Stretch == Stretch.Uniform)
            {
                SrlPreview.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                SrlPreview.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                ImgPreview.Stretch = Stretch.None;
            }
            else
            {
                // Back to fit mode: with the scroll bars disabled, the image gets the viewport's
                // size, so Uniform can shrink it.
                SrlPreview.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                SrlPreview.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                ImgPreview.Stretch = Stretch.Uniform;
            }
        }

        private void ImgPreview_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ImgPreview_MouseMove(object sender, MouseEventArgs e)
        {
        }
    }
}
