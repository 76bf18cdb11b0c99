/*
 * Dialog asking where to import from. Each button stores its ImportFrom value in Tag and sets
 * DialogResult to true, which ends a window shown with ShowDialog, so the caller reads the source
 * from Tag after a true result.
 */
using JalsaLia;
using System.Windows;
using System.Windows.Controls;

namespace FennoTo
{
    /// <summary>
    /// 読み込み元選択ダイアログ
    /// </summary>
    [Label("読み込み元選択ダイアログ")]
    public partial class DlgSelectSource : BaseWindow
    {
        public DlgSelectSource()
        {
            InitializeComponent();
        }

        private void BtnFile_Click(object sender, RoutedEventArgs e)
        {
            // Every handler below follows this same pattern, and only the ImportFrom value
            // differs.
            this.Tag = ImportFrom.Files;
            this.DialogResult = true;
        }

        private void BtnFolder_Click(object sender, RoutedEventArgs e)
        {
            this.Tag = ImportFrom.Folder;
            this.DialogResult = true;
        }

        private void BtnCaltaLia_Click(object sender, RoutedEventArgs e)
        {
            this.Tag = ImportFrom.CaltaLia;
            this.DialogResult = true;
        }

        private void BtnCloud_Click(object sender, RoutedEventArgs e)
        {
            this.Tag = ImportFrom.Cloud;
            this.DialogResult = true;
        }

        private void BtnTwain_Click(object sender, RoutedEventArgs e)
        {
            this.Tag = ImportFrom.Twain;
            this.DialogResult = true;
        }
    }
}
