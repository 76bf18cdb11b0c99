/*
 * Dialog for entering an alphanumeric password. It starts with ConnectionManager's
 * DefaultPassword, whose getter clears it, so the prefill appears only once. Keys are filtered
 * while typing, the text is checked again on OK, and F1 opens the help file next to the
 * executable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using FennoTo.Properties;
using FennoTo.Classes;

namespace FennoTo
{
    /// <summary>
    /// DlgPassowrd.xaml の相互作用ロジック
    /// </summary>
    public partial class DlgPassowrd : System.Windows.Window
    {
        public DlgPassowrd()
        {
            InitializeComponent();
            TxtPassword.Text = ConnectionManager.Connection.DefaultPassword;
            TxtPassword.Focus();
            TxtPassword.SelectAll();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only input leaves the dialog open with no message. Non-blank
            // text is matched untrimmed, so " abc" fails the check while "abc" closes the dialog
            // with true.
            String password = TxtPassword.Text.Trim();
            if (password != "")
            {
                if (!Regex.IsMatch(TxtPassword.Text, @"^[a-zA-Z0-9]+$"))
                {
                    MessageBox.Show(Properties.Resources.合言葉は10桁以内の英数字で入力してください, Properties.Resources.合言葉);
                    return;
                }

                DialogResult = true;
            }
        }
        private void TxtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Deleteキーとbackspeaceキー、テンキーの数字と数字は通過させる
            if (e.Key == Key.F1 || e.Key == Key.Escape || e.Key == Key.Return)
                return;
            // Digits, keypad digits, Back, Delete and Tab pass unless Shift is held, while letters
            // A to Z always pass. So Shift+A still types and Shift+1 is blocked.
            if (!((Key.D0 <= e.Key && e.Key <= Key.D9) || (Key.NumPad0 <= e.Key && e.Key <= Key.NumPad9) || e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab) || (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                if (!(Key.A <= e.Key && e.Key <= Key.Z))
                {
                    //入力を中断する
                    e.Handled = true;
                }
            }
            base.OnKeyDown(e);
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                // The help path is the executable path with the extension changed to chm, so
                // app.exe becomes app.chm in the same folder.
                String path = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, path);
            }
        }
    }
}
