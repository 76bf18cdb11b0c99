/*
 * Dialog for choosing the category a box is moved to. When the user confirms, the chosen Category
 * is left in Tag and DialogResult is set to true, so the caller reads Tag only after a true
 * result.
 */
using JalsaLia;
using FennoTo.Classes;
using System.Windows;
using System.Windows.Controls;

namespace FennoTo
{
    /// <summary>
    /// ボックス移動ダイアログ
    /// </summary>
    [Label("ボックス移動ダイアログ")]
    public partial class DlgSelectBox : BaseWindow
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DlgSelectBox()
        {
            InitializeComponent();
            // The button for the category currently shown is disabled, so the current box cannot
            // be picked as its own destination. For any other category, all four buttons stay
            // enabled.
            switch (ContentsManager.Contents.CurrentCategory)
            {
                case Category.Non:
                    BtnNon.IsEnabled = false;
                    break;
                case Category.Seiri:
                    BtnSeiri.IsEnabled = false;
                    break;
                case Category.Omoide:
                    BtnOmoide.IsEnabled = false;
                    break;
                case Category.Album:
                    BtnAlbum.IsEnabled = false;
                    break;
                default:break;
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in the order Non, Seiri, Omoide, Album, and each one overwrites Tag,
            // so if several are checked the last one wins. If none is checked, DialogResult stays
            // unset and the dialog remains open.
            if (BtnNon.IsChecked == true)
            {
                this.Tag = Category.Non;
                this.DialogResult = true;
            }
            if (BtnSeiri.IsChecked == true)
            {
                this.Tag = Category.Seiri;
                this.DialogResult = true;
            }
            if (BtnOmoide.IsChecked == true)
            {
                this.Tag = Category.Omoide;
                this.DialogResult = true;
            }
            if (BtnAlbum.IsChecked == true)
            {
                this.Tag = Category.Album;
                this.DialogResult = true;
            }
        }
    }

}
