/*
 * Edits the name, URL and password of one connection, or fills in a new one, and saves it through
 * ConnectionManager. The caller reads Result after the window closes. Result tells apart no save,
 * a save, and a save that changed the URL or password of the current connection. Input is checked
 * only after the user confirms the save, and the password box filters keystrokes as they are
 * typed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using FennoTo.Classes;
using System.Windows.Input;
using System.IO;

namespace FennoTo
{
    /// <summary>
    /// 接続先の編集画面
    /// </summary>
    public partial class EditConnection : Window
    {

        #region プロパティ

        private Connection _Connection;
        /// <summary>
        /// 対象となる接続。
        /// </summary>
        public Connection TargetConnection { get { return _Connection; } }

        /// <summary>
        /// Cancel is the first member, so it is also the value Result has when nothing assigns it.
        /// </summary>
        public enum EditResult
        {
            Cancel,
            Changed,
            CurrentChanged
        }

        public EditResult Result { get; set; }

        #endregion


        /// <summary>
        /// 接続先の編集画面
        /// </summary>
        public EditConnection(Connection conn)
        {
            InitializeComponent();

            _Connection = conn;

            // For a connection not yet stored, it proposes the first free name from the prefix
            // plus 1 to 99. For example, it picks prefix3 when prefix1 and prefix2 are taken.
            if (!conn.IsExist)
            {
                // 名称の決定。
                String name = "";
                for (int i = 1; i < 100; i++)
                {
                    name = String.Format("{0}{1}", Properties.Resources.接続デバイス, i);
                    if (ConnectionManager.Connection.Connections.Where(x => x.Name == name).Any() == false)
                    {
                        break;
                    }
                    
                }
                // If all 99 names are taken, the loop ends on prefix99, which exists, so the
                // current tick count is used as the suffix instead.
                if (ConnectionManager.Connection.Connections.Where(x => x.Name == name).Any() == true)
                {
                    name = String.Format("{0}{1}", Properties.Resources.接続デバイス, DateTime.Now.Ticks);
                }
                TxtName.Text = name;
            }
            else
            {
                TxtName.Text = _Connection.Name;
            }
            TxtUrl.Text = _Connection.Url;
            TxtPassword.Text = _Connection.Password;

            TxtUrl.Focus();
        }

        /// <summary>
        /// OK
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // If nothing was edited, the window closes without a save, and Result keeps its
            // earlier value.
            if (_Connection.Name == TxtName.Text &&
                _Connection.Url == TxtUrl.Text &&
                _Connection.Password == TxtPassword.Text)
            {
                Close();
                return;
            }

            if (MessageBox.Show(Properties.Resources.変更を保存します, Properties.Resources.接続先設定, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            
            // 入力値チェック
            // デバイス名
            if (TxtName.Text.Trim() == "")
            {
                MessageBox.Show(Properties.Resources.接続名を入力してください, Properties.Resources.接続先設定);
                TxtName.Focus();
                return;
            }

            // URL
            try
            {
                // The Uri constructor throws for relative or malformed text, such as "example",
                // and that rejects the input.
                new Uri(TxtUrl.Text);
            }
            catch
            {
                MessageBox.Show(Properties.Resources.正しいURLを入力してください, Properties.Resources.接続先設定);
                return;
            }

            // 合言葉
            if (!System.Text.RegularExpressions.Regex.IsMatch(TxtPassword.Text, "^[a-zA-Z0-9]+$"))
            {
                MessageBox.Show(Properties.Resources.合言葉は10桁以内の英数字で入力してください, Properties.Resources.接続先設定);
                return;
            }

            // A connection that was never stored is replaced with a new instance, which is
            // registered before the fields are copied into it.
            if (!_Connection.IsExist)
            {
                _Connection =  new Connection();
                ConnectionManager.Connection.AddNew(_Connection);
            }

            // 変更を反映。
            Result = EditResult.Changed;
            if (ConnectionManager.Connection.CurrentConnection != null && ConnectionManager.Connection.CurrentConnection.Equals(_Connection))
            // そもそもCurrentConnectionが無い場合もある。
            {
                // This check must come before the field assignments below. After them, the old and
                // new values would always match. A change to the name alone stays Changed.
                if (_Connection.Url != TxtUrl.Text ||
                    _Connection.Password != TxtPassword.Text)
                {
                    Result = EditResult.CurrentChanged;
                }
            }

            _Connection.Name = TxtName.Text;
            _Connection.Url = TxtUrl.Text;
            _Connection.Password = TxtPassword.Text;
            // The new values are persisted only here, after every check has passed.
            ConnectionManager.Connection.Save();

            Close();
        }

        /// <summary>
        /// Cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = EditResult.Cancel;
            Close();
        }

        /// <summary>
        /// 合言葉に入力できるのはASCII文字。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // These keys pass through untouched, so help, cancel and default-button handling still
            // work from this box.
            if (e.Key == Key.F1 ||
                e.Key == Key.Escape ||
                e.Key == Key.Return)
            {
                return;
            }

            // Letters always pass, even with Shift, which gives capitals. Digits, Back, Delete and
            // Tab pass only without Shift, so Shift+1 is blocked. Any other key, such as an arrow
            // key or a symbol, is swallowed. The range checks depend on A–Z, D0–D9 and
            // NumPad0–NumPad9 being contiguous in the Key enum.
            if (!(((Key.D0 <= e.Key) && (e.Key <= Key.D9)) ||
                ((Key.NumPad0 <= e.Key) && (e.Key <= Key.NumPad9)) ||
                (Key.Back == e.Key) ||
                (Key.Delete == e.Key) ||
                (Key.Tab == e.Key)) ||
                ((Keyboard.Modifiers & ModifierKeys.Shift) > 0))
            {
                // 半角英数文字、BackSpace、デリート、TAB以外が押下された場合は無効化
                if ((e.Key < Key.A) || (Key.Z < e.Key))
                {
                    e.Handled = true;
                }
            }

            base.OnKeyDown(e);
        }



        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.F1 == e.Key)
            {
                // This is the same help lookup as in the upload window: a .chm file with the
                // executable's name, next to it.
                string helpFile = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, helpFile);
            }
        }
    }
}
