/*
 * Runs the options window: the pairing UDP port, the orientation option and the list of saved
 * connections. The list is bound to the Connections of ConnectionManager.Connection through a
 * converter and shows each item's Name. Deleting saves the connection list at once, while the port
 * and orientation are written only by OK. Every edit dialog opened here folds into _DialogResult
 * whether it changed the current connection, and Window_Closing hands that to DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using FennoTo.Classes;
using System.IO;
using JalsaLia;

namespace FennoTo
{
    /// <summary>
    /// Settings.xaml の相互作用ロジック
    /// </summary>
    public partial class Settings : Window
    {
        /// <summary>
        /// Starts false, and a single edit that changes the current connection sets it to true for
        /// the rest of the window's life.
        /// </summary>
        bool? _DialogResult = false;

        public Settings()
        {
            InitializeComponent();

            TxtPort.Text = Properties.Settings.Default.UdpPort.ToString();

            Binding binding = new Binding("Connections");
            binding.Converter = new FennoTo.Classes.ConnectionListWithOutNewConverter();
            LstConnection.SetBinding(ListBox.ItemsSourceProperty, binding);
            LstConnection.DataContext = ConnectionManager.Connection;
            LstConnection.DisplayMemberPath = "Name";

            ChkOptimizeOrientation.IsChecked = Properties.Settings.Default.OptimizeOrientation;
        }

        void ShowEditConnectionDialog(Connection conn)
        {
            EditConnection dialog = new EditConnection(conn);
            dialog.Owner = this;
            dialog.ShowDialog();
            // The OR keeps any earlier true, so editing a second connection without changes cannot
            // reset the result.
            _DialogResult |= dialog.Result == EditConnection.EditResult.CurrentChanged;
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            var conn = LstConnection.SelectedItem as Connection;
            // Only saved (exist) connections can be deleted; placeholder kinds and an empty
            // selection are ignored.
            if (conn == null || conn.IsExist == false)
                return;

            // Both branches remove and save the same way; only the confirmation message differs
            // when the connection is the current one.
            if (ConnectionManager.Connection.CurrentConnection == conn)
            {
                var message = string.Format(Properties.Resources.は現在接続中です, conn.Name);
                var result = MessageBox.Show(message, "", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    ConnectionManager.Connection.RemoveConnection(conn);
                    ConnectionManager.Connection.Save();
                }
            }
            else
            {
                var message = string.Format(Properties.Resources.を削除します, conn.Name);
                var result = MessageBox.Show(message, "", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    ConnectionManager.Connection.RemoveConnection(conn);
                    ConnectionManager.Connection.Save();
                }
            }
        }

        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (LstConnection.SelectedItem != null)
                ShowEditConnectionDialog(LstConnection.SelectedItem as Connection);
        }

        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            ShowEditConnectionDialog(ConnectionManager.Connection.AddNewActions[0]);
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // When neither the port nor the checkbox changed, the window closes without asking to
            // save.
            if (Properties.Settings.Default.UdpPort == TxtPort.Text.ToIntDef(0) &&
                Properties.Settings.Default.OptimizeOrientation == ChkOptimizeOrientation.IsChecked)
            {
                Close();
                return;
            }

            if (MessageBox.Show(Properties.Resources.変更を保存します, Properties.Resources.オプション, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                return;

            // This check comes after the save confirmation, so a rejected port leaves the window
            // open with nothing saved. Here -1 is passed as the fallback, so text that ToIntDef
            // turns into a negative number is refused.
            if (TxtPort.Text.ToIntDef(-1) < 0)
            {
                MessageBox.Show(Properties.Resources.ペアリング用ポートは半角の数字を入力してください, Properties.Resources.オプション);
                return;
            }

            Properties.Settings.Default.UdpPort = TxtPort.Text.ToIntDef(0);
            // The image cache is cleared only when the orientation option actually changes, not on
            // every save.
            if (Properties.Settings.Default.OptimizeOrientation != ChkOptimizeOrientation.IsChecked)
            {
                Properties.Settings.Default.OptimizeOrientation = ChkOptimizeOrientation.IsChecked.Value;
                ContentManager.Content.ClearImageCacheInfo();
            }
            Properties.Settings.Default.Save();
            Close();
        }

        private void LstConnection_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (LstConnection.SelectedItem != null)
                ShowEditConnectionDialog(LstConnection.SelectedItem as Connection);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TxtPort_KeyDown(object sender, KeyEventArgs e)
        {
        }


        private void TxtPort_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
                return;
            // The && operators bind tighter than ||, so a key is blocked either when it is not a
            // top-row or keypad digit, Back, Delete or Tab, or whenever Shift is held. F1 returns
            // earlier so it still reaches Window_KeyDown for help.
            if ((Key.D0 > e.Key || e.Key > Key.D9) && (Key.NumPad0 > e.Key || e.Key > Key.NumPad9)
                && Key.Back != e.Key && Key.Delete != e.Key && Key.Tab != e.Key ||
                (Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every way of closing, including Cancel and the title bar, reports _DialogResult, so
            // the caller learns of a changed current connection even when the options themselves
            // were not saved.
            DialogResult = _DialogResult;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                var fn = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, fn);
            }
        }
    }
}
