/*
 * Registers a first passphrase or changes an existing one, storing it with its hint in
 * AppInfoManager.Params. The constructor picks the mode once: if an empty string passes
 * CheckPassword, nothing is registered yet and the old-passphrase field is hidden. Otherwise that
 * field is shown, and it must hold either the current passphrase or the last six digits of the
 * registration number, as checked by MatchesSerialTail.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JalsaLia;
using FennoTo.Classes;
using FennoTo.License;

namespace FennoTo
{
    /// <summary>
    /// パスフレーズ登録ダイアログ
    /// </summary>
    [Label("パスフレーズ登録ダイアログ")]
    public partial class DlgPasswordSetup : BaseWindow
    {
        /// <summary>
        /// パスフレーズ変更かどうか
        /// </summary>
        private bool _ChangePassword;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DlgPasswordSetup()
        {
            InitializeComponent();

            //　空きでチェックを行い、パスフレーズ変更かどうか更新する。
            _ChangePassword = !AppInfoManager.Params.CheckPassword("");
            if (_ChangePassword)
            {
                // The taller height leaves room for the old-passphrase panel, which is collapsed
                // in the first-registration branch.
                this.Height = 400;
                this.DokLastPassword.Visibility = Visibility.Visible;
                this.LblDescription.Text = "パスフレーズを変更するには、旧パスフレーズもしくは製品シリアル番号の下６桁を入力してください。";
                this.LblPassword.Content = "新しいパスフレーズ";
                this.LblConfirmPassword.Content = "確認用にもう一度新しいパスフレーズを入力してください";
                this.TxtLastPassword.Focus();
            }
            else
            {
                this.Height = 340;
                this.DokLastPassword.Visibility = Visibility.Collapsed;
                this.LblDescription.Text = "保護モードを利用するにはパスフレーズの登録を行ってください。";
                this.LblPassword.Content = "パスフレーズ";
                this.LblConfirmPassword.Content = "確認用にもう一度パスフレーズを入力してください";
                this.TxtPassword.Focus();
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in a fixed order and each failure returns before anything is written,
            // so Params changes only when every check passes.
            if (_ChangePassword)
            {
                if (!AppInfoManager.Params.CheckPassword(TxtLastPassword.Password) &&
                    !MatchesSerialTail(TxtLastPassword.Password))
                {
                    MessageBox.Show("旧パスフレーズもしくは製品シリアル番号が違います。", "パスフレーズ設定", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            if (TxtPassword.Password == "")
            {
                MessageBox.Show("パスフレーズを入力してください。", "パスフレーズ設定", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (TxtPassword.Password != TxtConfirmPassword.Password)
            {
                MessageBox.Show("パスフレーズと確認用パスフレーズが違います。", "パスフレーズ設定", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // An empty hint is allowed, but only after the user answers Yes; any other answer
            // abandons the save.
            if (TxtHint.Text == "" && MessageBox.Show("パスフレーズのヒントが入力されていません。このまま登録しますか？", "パスフレーズ設定", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            AppInfoManager.Params.Password = TxtPassword.Password;
            AppInfoManager.Params.PasswordHint = TxtHint.Text;
            this.DialogResult = true;
        }

        /// <summary>
        /// 製品シリアル番号の下６桁と一致するかどうか
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static bool MatchesSerialTail(string input)
        {
            // Only the digits of the registration number count, kept in order. For example
            // "AB-1234-567890" gives "1234567890", whose last six are "567890", and the input must
            // equal that exactly. A number with fewer than six digits, or an empty input, never
            // matches.
            string regNo = Settings.PerMachine.RegistrationNo;
            if (string.IsNullOrEmpty(regNo) || string.IsNullOrEmpty(input))
                return false;

            System.Text.StringBuilder digits = new System.Text.StringBuilder();
            foreach (char c in regNo)
            {
                if (c >= '0' && c <= '9')
                    digits.Append(c);
            }
            if (digits.Length < 6)
                return false;

            string tail = digits.ToString(digits.Length - 6, 6);
            return string.Equals(tail, input, StringComparison.Ordinal);
        }
    }
}
