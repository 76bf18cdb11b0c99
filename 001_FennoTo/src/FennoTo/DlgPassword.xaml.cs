/*
 * Asks for the protected-mode passphrase and shows the stored hint under the input. It closes with
 * a true result only when AppInfoManager.Params.CheckPassword accepts what was typed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JalsaLia;
using FennoTo.Classes;

namespace FennoTo
{
    /// <summary>
    /// パスフレーズ入力ダイアログ
    /// </summary>
    [Label("パスフレーズ入力ダイアログ")]
    public partial class DlgPassword : BaseWindow
    {
        public DlgPassword()
        {
            InitializeComponent();
            this.LblHint.Text = string.Format("ヒント：{0}", AppInfoManager.Params.PasswordHint);
            this.TxtPassword.Focus();
        }

        /// <summary>
        /// ＯＫボタン押下。パスフレーズのチェック。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // On a wrong entry the dialog stays open and the text is selected so the next
            // keystrokes replace it; cancelling is left to the IsCancel button.
            if (!AppInfoManager.Params.CheckPassword(this.TxtPassword.Password))
            {
                MessageBox.Show("パスフレーズが違います。", this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                this.TxtPassword.Focus();
                this.TxtPassword.SelectAll();
                return;
            }
            DialogResult = true;
        }
    }
}
