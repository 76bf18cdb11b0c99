/*
 * Shows the Wait resource image in a Windows Forms PictureBox hosted inside WPF, assigning it when
 * the host raises Loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace FennoTo.Controls
{
    /// <summary>
    /// LoadingImage.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadingImage : UserControl
    {
        public LoadingImage()
        {
            InitializeComponent();
        }

        private void WindowsFormsHost_Loaded(object sender, RoutedEventArgs e)
        {
            // 把 sender 轉成 WindowsFormsHost，取出 PictureBox
            System.Windows.Forms.Integration.WindowsFormsHost host =
                (System.Windows.Forms.Integration.WindowsFormsHost)sender;

            // The cast relies on the host's Child being the PictureBox declared in the XAML; any
            // other child throws InvalidCastException.
            System.Windows.Forms.PictureBox picBox =
                (System.Windows.Forms.PictureBox)host.Child;

            // 設定 GIF 圖。
            picBox.Image = Properties.Resources.Wait;
        }
    }
}
