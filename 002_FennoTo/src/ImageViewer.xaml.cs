/*
 * Preview window for an image download. Once loaded, it registers itself with ContentManager as
 * the preview target, and it hides its progress bar when the value reaches the maximum. Closing
 * aborts the download; F1 opens the chm help beside the executable and Escape closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using FennoTo.Classes;

namespace FennoTo
{
    /// <summary>
    /// ImageViewer.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageViewer : System.Windows.Window
    {
        public ImageViewer()
        {
            InitializeComponent();
        }

        private void PrgProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((sender as ProgressBar).Value >= (sender as ProgressBar).Maximum)
            {
                (sender as ProgressBar).Visibility = Visibility.Hidden;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, including the one Escape triggers, so a download still running
            // for this preview is cancelled.
            ContentManager.Content.AbortDownload(false);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                String path = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, path);
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ContentManager.Content.SetPreviewWindow(this);
        }
    }
}
