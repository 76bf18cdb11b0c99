/*
 * Runs the main window: it connects to a saved or newly added connection, shows that connection's
 * content list in a navigation frame, and passes selected items to download, upload or a
 * cooperative-edit target. The constructor binds controls to the shared
 * ConnectionManager.Connection and ContentManager.Content objects, so their Connections,
 * Available, Uploading, ThumbnailSize and SelectMode properties fill, enable and drive the UI
 * without handler code. Connecting goes through StartConnection, which hands ConnectionManager one
 * success callback and two failure callbacks and can queue a retry through the 100 ms _Timer. Once
 * a connection is made, SelectContent fetches the list and navigates the frame. A 10 ms timer
 * polls selection and toggle state to refresh labels and buttons, and closing the window clears
 * the temp folder, saves connections and settings, and ends the process.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using FennoTo.Classes;
using FennoTo.DataItem;
using Settings = FennoTo.Properties.Settings;
using File = System.IO.File;
using Input = System.Windows.Input;
using Directory = System.IO.Directory;
using MessageBox = System.Windows.MessageBox;
using Process = System.Diagnostics.Process;

namespace FennoTo
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 変数・定数定義
        #region 変数定義
        /// <summary>
        /// Win32 key-state query used by BtnCoHelp_Click; the 0x8000 bit of the result is set while
        /// the key is held down.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetKeyState(int nVirtKey);
        /// <summary>
        /// One-shot retry timer: every Tick handler stops it first, and its Tag carries the
        /// Connection to reconnect to, or null to restart the add-new flow instead.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _Timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Navigation service of FrmImageListContainer, captured once in the constructor and reused
        /// by SelectContent to navigate or refresh the list page.
        /// </summary>
        private NavigationService _Navi = null;
        /// <summary>
        /// Non-null only while an upload dialog is open; DoUpload uses it to refuse a second
        /// dialog, and the dialog's Closing handler sets it back to null.
        /// </summary>
        private DlgUploader _DlgUploader = null;
        #endregion
        #endregion
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public MainWindow()
        {
            // 共同編集ターゲットとあわせて表示切替え
            InitializeComponent();
            // Runs before the bindings below. SetBinding replaces local values, so the Available
            // bindings later take over the IsEnabled values set here, while the Collapsed
            // visibilities stay in place.
            InitDisplayControl();

            // ダミータイマー制御
            System.Windows.Threading.DispatcherTimer _DispTimer = new System.Windows.Threading.DispatcherTimer();
            // Fires every 10 ms for the whole lifetime of the window. _DispTimer_Tick polls state
            // on each tick instead of reacting to change events.
            _DispTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            _DispTimer.Tick += new EventHandler(_DispTimer_Tick);
            _DispTimer.Start();

            // _ConnectionManager.Connections や View.ConnectionManager.CurrentConnection
            // の変更を即座に反映
            this.DataContext = ConnectionManager.Connection;
            // Bindings given an explicit Source read that object directly; the ones without a
            // Source (Connections for the menus, Available) resolve against the DataContext set
            // just above.
            System.Windows.Data.Binding binding;
            binding = new System.Windows.Data.Binding("Connections");
            binding.Source = ConnectionManager.Connection;
            this.CmbConnection.SetBinding(ComboBox.ItemsSourceProperty, binding);
            this.CmbConnection.DisplayMemberPath = "Name";

            // The connection combo is disabled while an upload runs; the binding is one-way, so
            // the combo never writes back to Uploading.
            binding = new System.Windows.Data.Binding("Uploading");
            binding.Source = ContentManager.Content;
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            binding.Converter = new NotConverter();
            this.CmbConnection.SetBinding(ComboBox.IsEnabledProperty, binding);

            binding = new System.Windows.Data.Binding("AddNewActions");
            binding.Source = ConnectionManager.Connection;
            this.CmbAddNew.SetBinding(ComboBox.ItemsSourceProperty, binding);
            this.CmbAddNew.DisplayMemberPath = "Name";

            // Two-way by the Slider default, so moving the slider writes ThumbnailSize, and the
            // plus/minus borders change it through the slider value.
            binding = new System.Windows.Data.Binding("ThumbnailSize");
            binding.Source = ContentManager.Content;
            this.SldSize.SetBinding(Slider.ValueProperty, binding);

            binding = new System.Windows.Data.Binding("SelectMode");
            binding.Source = ContentManager.Content;
            this.BtnSelect.SetBinding(ToggleButton.IsCheckedProperty, binding);

            // Both menus share one Binding object; SetBinding is allowed to reuse it as long as
            // its properties are not changed afterwards.
            binding = new System.Windows.Data.Binding("Connections");
            binding.Converter = new ConnectionListWithOutNewConverter();
            this.MenuConnect.SetBinding(MenuItem.ItemsSourceProperty, binding);
            this.MenuConnect.DisplayMemberPath = "Name";
            this.MenuRemoveConnect.SetBinding(MenuItem.ItemsSourceProperty, binding);
            this.MenuRemoveConnect.DisplayMemberPath = "Name";

            // View.ConnectionManager.Available の変更を即座に反映
            binding = new System.Windows.Data.Binding("Available");
            // Available is switched false by ShowWaitingDialog and InitDisp and true by
            // HideWaitingDialog, which disables and re-enables every control listed here together.
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            this.BtnImage.SetBinding(RadioButton.IsEnabledProperty, binding);
            this.BtnMovie.SetBinding(RadioButton.IsEnabledProperty, binding);
            this.BtnSound.SetBinding(RadioButton.IsEnabledProperty, binding);
            this.BtnSelect.SetBinding(ToggleButton.IsEnabledProperty, binding);
            this.BtnUpload.SetBinding(Button.IsEnabledProperty, binding);
            this.SldSize.SetBinding(Slider.IsEnabledProperty, binding);
            this.BtnDownload.SetBinding(Button.IsEnabledProperty, binding);
            this.MenuEdit.SetBinding(MenuItem.IsEnabledProperty, binding);
            this.MenuDisplay.SetBinding(MenuItem.IsEnabledProperty, binding);
            this.MenuDownload.SetBinding(MenuItem.IsEnabledProperty, binding);
            this.MenuUpload.SetBinding(MenuItem.IsEnabledProperty, binding);

            // An empty resource string hides the registration menu item entirely rather than
            // leaving an item that opens nothing.
            if(Properties.Resources.ユーザー登録サイトへ == "")
            {
                this.MenuUserRegHP.Visibility = System.Windows.Visibility.Collapsed;
            }
            // 初期化処理
            HideConnectionDialog();
            _Navi = FrmImageListContainer.NavigationService;
            _Navi.Navigate(new Uri(@"PageBlank.xaml", UriKind.Relative));
                        // The toggle starts checked when no current connection exists; checked
                        // shows the disconnect caption (see _DispTimer_Tick), and a later
                        // selection in CmbConnection connects immediately while it stays checked.
                        BtnConnection.IsChecked = ConnectionManager.Connection.CurrentConnection == null;
            CmbConnection.SelectedItem = ConnectionManager.Connection.CurrentConnection;

            // Only configured here and not started; the failure callbacks in StartConnection start
            // it when the user asks to retry.
            this._Timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            this._Timer.Tick += new EventHandler(_Timer_Tick);
        }

        /// <summary>
        /// Deletes every file directly in the temp folder on a worker thread. A file that fails to
        /// delete is skipped silently so the rest are still attempted, and subfolders are left
        /// alone because GetFiles lists files only.
        /// </summary>
        private void ClearCacheFiles()
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                string[] files = Directory.GetFiles(ContentManager.Content.TempFolderPath);
                foreach (string file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch { }
                }
            }));
            // The calling UI thread blocks in Join until all deletions finish.
            th.Start();
            // 終了時に強制終了されるため削除の完了を待つ
            th.Join();
        }
        /// <summary>
        /// ダミータイマーによる定期制御
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _DispTimer_Tick(object sender, EventArgs e)
        {
            // Refreshes the status label, the cooperative OK button and the connect toggle caption
            // and visibility from current state on each 10 ms tick.
            ContentManager.ContentKind kind = ContentManager.Content.CurrentKind;

            if (kind == ContentManager.ContentKind.Non)
            {
                this.LblContentStatus.Content = "";
            }
            else if(ContentManager.Content.ContentItems.ContainsKey(kind))
            {
                // Builds text like "<kind>：<選択> 3／10 <点>" when 3 of 10 listed items are selected;
                // the label is left unchanged if the kind has no loaded list yet.
                this.LblContentStatus.Content = string.Format("{0}：{1} {2}／{3} {4}", ContentManager.GetContentKindString(kind), Properties.Resources.選択, ContentManager.Content.CurrentContent.Where(x => x.Selected).Count(), ContentManager.Content.CurrentContent.Count(), Properties.Resources.点);
            }

            // 共同編集時の[OK]ボタンの制御
            if (CooperativeManager.Target.Available == true)
            {
                // Reset to disabled first, so OK is enabled only when an image list is loaded and
                // at least one image in it is selected.
                BtnCoOk.IsEnabled = false;
                if (ContentManager.Content.ContentItems.ContainsKey(kind) && ContentManager.Content.CurrentKind == ContentManager.ContentKind.Image)
                {
                    if (ContentManager.Content.CurrentContent.Where(x => x.Selected).Count() > 0)
                    {
                        BtnCoOk.IsEnabled = true;
                    }
                }
            }
            //接続状態によって[接続]→[切断]ボタンの表示制御
            if ((bool)this.BtnConnection.IsChecked)
            {
                this.BtnConnection.Content = Properties.Resources.切断;
            }
            else
            {
                this.BtnConnection.Content = Properties.Resources.接続;
            }
            //操作対象が未選択の場合は[接続]ボタン非表示に
            if (this.CmbConnection.SelectedIndex < 0)
            {
                this.BtnConnection.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.BtnConnection.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// Returns the window to its not-connected state: Available goes false, which disables the
        /// bound controls, the content is reset, the kind toggles are cleared, the frame is emptied
        /// and the description text is blanked.
        /// </summary>
        private void InitDisp()
        {
            ConnectionManager.Connection.Available = false;
            ContentManager.Content.InitContent();
            BtnImage.IsChecked = false;
            BtnMovie.IsChecked = false;
            BtnSound.IsChecked = false;
            FrmImageListContainer.Source = null;
            ShowAfterConnectionMessage(false);
        }
        /// <summary>
        /// By the time Click runs the toggle has already flipped, so checked means the user asked
        /// to connect to the selected item and unchecked means disconnect.
        /// </summary>
        private void BtnConnection_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)BtnConnection.IsChecked)
            {
                StartConnection((Connection)this.CmbConnection.SelectedItem);
            }
            else
            {
                ConnectionManager.Connection.AbortConnection();

                InitDisp();
            }
        }
        /// <summary>
        /// Selecting the current connection again, or a change that adds no item, is ignored so the
        /// same connection is not restarted.
        /// </summary>
        private void cmbConnection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0 || e.AddedItems[0].Equals(ConnectionManager.Connection.CurrentConnection))
            {
                return;
            }
            Connection connection = (Connection)e.AddedItems[0];
            // An entry flagged IsEdit opens settings instead of connecting. The previous selection
            // is then restored, or cleared if none existed, so that entry never stays selected;
            // the restore raises this event again and the guard above returns.
            if (connection.IsEdit) // 接続設定の変更
            {
                DoSetting();
                if (e.RemovedItems.Count > 0)
                {
                    this.CmbConnection.SelectedItem = ((Connection)e.RemovedItems[0]);
                }
                else
                {
                    this.CmbConnection.SelectedIndex = -1;
                }
                return;
            }
            // With the toggle unchecked, a selection only changes the chosen item and waits for
            // the user to press connect.
            if (BtnConnection.IsChecked == false)
            {
                return;
            }
            StartConnection(connection);
        }
        private void CmbAddNew_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // LblAddNew acts as a placeholder over the combo: it is hidden while an action is
            // chosen and shown again when the index returns to -1.
            if( CmbAddNew.SelectedIndex > -1 )
            {
                LblAddNew.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                LblAddNew.Visibility = System.Windows.Visibility.Visible;
            }

            // Resetting SelectedIndex to -1 raises this event again with no added items; it stops
            // here after updating the placeholder.
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            Connection connection = (Connection)e.AddedItems[0];
            // For manual entry, a confirmed dialog checks the toggle and then selects the new
            // connection in CmbConnection. Because the toggle is checked,
            // cmbConnection_SelectionChanged starts the connection.
            if (connection.IsManual) // 手動登録
            {
                EditConnection dlg = new EditConnection(connection);
                dlg.Owner = this;
                dlg.ShowDialog();
                if (dlg.Result == EditConnection.EditResult.Cancel)
                {
                    this.CmbAddNew.SelectedIndex = -1;
                    return;
                }
                BtnConnection.IsChecked = true;
                this.CmbConnection.SelectedItem = dlg.TargetConnection;
            }
            else if (connection.IsPairing) // 初回接続
            {
                DlgPassowrd dlg = new DlgPassowrd();
                dlg.Owner = this;
                dlg.ShowDialog();
                if (dlg.DialogResult == true)
                {
                    connection.Password = dlg.TxtPassword.Text;
                    StartConnection(connection);
                }
                else
                {
                    this.CmbAddNew.SelectedIndex = -1;
                }
            }
        }
        /// <summary>
        /// Called with false by InitDisp to blank the hint, and with true by SelectContent once a
        /// list has loaded.
        /// </summary>
        private void ShowAfterConnectionMessage(bool isVisible = true)
        {
            if (isVisible == false)
            {
                TxtDescription.Text = "";
                return;
            }

            TxtDescription.Text = "想イデジタルに貼る写真を選択して\r\n[OK]ボタンをクリックします。";
            TxtDescription.ToolTip = TxtDescription.Text;
        }
        /// <summary>
        /// Connects to con while a blocking message shows. Both combos stay disabled until one of
        /// the callbacks runs EndProcess, which hides the message, records the connection as
        /// current, selects it and re-enables the combos.
        /// </summary>
        private void StartConnection(Connection con)
        {
            InitDisp();
            CmbAddNew.IsEnabled = false;
            CmbConnection.IsEnabled = false;

            ShowConnectionDialog(con);

            Action<Connection> EndProcess = (Connection connection) =>
            {
                HideConnectionDialog();

                // Passing null here clears the current connection; the pairing-failure callback
                // always does this.
                ConnectionManager.Connection.CurrentConnection = connection;
                CmbConnection.SelectedItem = connection;
                CmbConnection.IsEnabled = true;
                CmbAddNew.SelectedIndex = -1;
                CmbAddNew.IsEnabled = true;
            };

            ConnectionManager.Connection.StartConnection(con, this,
                // 全工程正常終了時に実行されるメソッド。
                (Connection connection) =>
                {
                    EndProcess(connection);

                    // A null result from the success path still unlocks the combos but loads no
                    // content.
                    if (connection == null)
                    {
                        return;
                    }

                    // ルートにいる可能性も高いので画像の内容を表示する
                    BtnConnection.IsChecked = true;
                    BtnImage.IsChecked = true;
                    SelectContent(ContentManager.ContentKind.Image);
                },
                // コンテンツの取得に失敗したときに実行されるメソッド
                (Connection connection) =>
                {
                    // A null connection ends the attempt, keeps con as the combo selection and
                    // unchecks the toggle.
                    if (connection == null)
                    {
                        EndProcess(con);
                        BtnConnection.IsChecked = false;
                        return;
                    }

                    DlgConnectingFailed dlg = new DlgConnectingFailed(connection);
                    dlg.Owner = this;
                    dlg.ShowDialog();
                    switch (dlg.ResultAction)
                    {
                        // Retry stores the password as the default for the next attempt and
                        // reconnects to the same connection from _Timer_Tick 100 ms later, after
                        // this callback has returned; any other result ends the attempt and
                        // unchecks the toggle.
                        case DlgConnectingFailed.Action.Retry:
                            ConnectionManager.Connection.DefaultPassword = connection.Password;
                            _Timer.Tag = connection;
                            _Timer.Start();
                            break;
                        default:
                            EndProcess(con);
                            BtnConnection.IsChecked = false;
                            break;
                    }
                },
                // ペアリングに失敗したときに実行されるメソッド
                (Connection connection) =>
                {
                    // Retry clears the timer Tag, so _Timer_Tick restarts the add-new flow rather
                    // than reconnecting; OK opens the manual-connection help page. Every result
                    // then calls EndProcess(null), which leaves no current connection.
                    DlgPairingFailed dlg = new DlgPairingFailed(connection.Password);
                    System.Windows.Forms.DialogResult ret = dlg.ShowDialog();
                    if (ret == System.Windows.Forms.DialogResult.Retry)
                    {
                        ConnectionManager.Connection.DefaultPassword = connection.Password;
                        _Timer.Tag = null;
                        _Timer.Start();
                    }
                    else if (ret == System.Windows.Forms.DialogResult.OK)
                    {
                        ShowHelp(Properties.Resources.ヘルプ手動接続ページ);
                    }
                    EndProcess(null);
                }
            );
        }
        /// <summary>
        /// Stops first so each Start gives exactly one tick. A null Tag selects add-new index 0,
        /// the same entry MenuNewConnect chooses, which reruns CmbAddNew_SelectionChanged.
        /// </summary>
        private void _Timer_Tick(object sender, EventArgs e)
        {
            _Timer.Stop();
            if (_Timer.Tag == null)
            {
                CmbAddNew.SelectedIndex = 0;
                return;

            }
            StartConnection((Connection)_Timer.Tag);
        }

        /// <summary>
        /// Preview windows are closed while the window is still closing, before Window_Closed saves
        /// state and ends the process.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ContentManager.Content.ClosePreviewWindows();
        }
        /// <summary>
        /// Order matters here: the uploader is closed and the cache emptied before connections and
        /// settings are saved, and Environment.Exit comes last because nothing after it runs.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            if (_DlgUploader != null)
            {
                _DlgUploader.Close();
            }

            ClearCacheFiles();
            ConnectionManager.Connection.Save();
            Properties.Settings.Default.Save();

            // システム的に残っているスレッドが終了できていないケースがあるため強制的に終了させる
            System.Environment.Exit(0);
        }
        private void BtnImage_Click(object sender, RoutedEventArgs e)
        {
            SelectContent(ContentManager.ContentKind.Image);
        }
        private void BtnMovie_Click(object sender, RoutedEventArgs e)
        {
            SelectContent(ContentManager.ContentKind.Movie);
        }
        private void BtnSound_Click(object sender, RoutedEventArgs e)
        {
            SelectContent(ContentManager.ContentKind.Sound);
        }

        /// <summary>
        /// Shows the waiting message, asks ContentManager for the list and, in the completion
        /// callback, shows PageImage.xaml: refreshing it if already current, otherwise navigating
        /// to it.
        /// </summary>
        private void SelectContent(ContentManager.ContentKind kind)
        {
            string path = string.Empty;

			path = @"PageImage.xaml";
			// The kind argument is replaced with Image here, so callers passing Movie or Sound
			// also load the image list and page.
			kind = ContentManager.ContentKind.Image;

            // The frame is emptied first so the old list is not visible while the new one loads.
            FrmImageListContainer.Source = null;
            ShowWaitingDialog(kind);
            ContentManager.Content.GetContentList(kind, new Action(() =>
            {
                if (_Navi.CurrentSource == new Uri(path, UriKind.Relative))
                {
                    _Navi.Refresh();
                }
                else
                {
                    _Navi.Navigate(new Uri(path, UriKind.Relative));
                }
                HideWaitingDialog();
                ShowAfterConnectionMessage(true);
            }));
        }
        private void BtnDownload_Click(object sender, RoutedEventArgs e)
        {
            DoDownload();
        }
        /// <summary>
        /// Does nothing unless the content reports itself downloadable. The folder dialog opens at
        /// the last download path, and only an OK choice stores the new path and opens the modal
        /// downloader.
        /// </summary>
        private static void DoDownload()
        {
            if (ContentManager.Content.Downloadable == false)
            {
                return;
            }

            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.Description = Properties.Resources.保存先のフォルダを選択してください;

                dlg.SelectedPath = ContentManager.Content.DownloadFilePath;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ContentManager.Content.DownloadFilePath = dlg.SelectedPath;
                    DlgDownloader downloader = new DlgDownloader();
                    downloader.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Opens one modeless upload dialog at a time. Dropped files are passed in directly; with
        /// no files the dialog opens without starting an upload.
        /// </summary>
        private void DoUpload(string[] files = null)
        {
            //
            // 二重起動禁止
            //
            if (_DlgUploader != null)
            {
                return;
            }

            //
            // アップロード開始
            //
            BtnUpload.IsEnabled = false;
            CmbConnection.IsEnabled = false;        // ドラッグアンドドロップしてから切り替える可能性があるのでIsEnabledを切り替える
            // Drops are refused while the dialog is open, so FrmImageListContainer_Drop cannot
            // reach this method then.
            AllowDrop = false;
            _DlgUploader = new DlgUploader();
            _DlgUploader.Show();
            if (files != null && files.Length > 0)
            {
                _DlgUploader.DoUpload(files);
            }
            // On close, the controls and dropping are restored, the list is reloaded so uploaded
            // items appear, and the field is cleared so the next DoUpload can open a new dialog.
            _DlgUploader.Closing += (s, de) =>
            {
                BtnUpload.IsEnabled = true;
                CmbConnection.IsEnabled = true;    // ドラッグアンドドロップしてから切り替える可能性があるのでIsEnabledを切り替える
                AllowDrop = true;

                SelectContent(ContentManager.Content.CurrentKind);

                _DlgUploader = null;
            };
        }
        /// <summary>
        /// Reuses the connection message border without its cancel button, using a shorter height
        /// (150 versus 200). Setting Available false disables every control bound to it until
        /// HideWaitingDialog sets it back to true.
        /// </summary>
        private void ShowWaitingDialog(FennoTo.Classes.ContentManager.ContentKind kind)
        {
            var txt = FennoTo.Classes.ContentManager.GetContentKindString(kind);
            ConnectionManager.Connection.Available = false;
            WindowUtils.StartBlink(this.TxtConnectionMsg);
            this.TxtConnectionMsg.Text = string.Format(Properties.Resources.のリストを取得中です, txt);
            this.BrdConnectionDialog.Height = 150;
            this.BtnConnectionCancel.Visibility = System.Windows.Visibility.Hidden;
            this.BrdConnectionDialog.Visibility = System.Windows.Visibility.Visible;
        }
        private void HideWaitingDialog()
        {
            WindowUtils.EndBlink(this.TxtConnectionMsg);
            this.BrdConnectionDialog.Visibility = System.Windows.Visibility.Hidden;
            ConnectionManager.Connection.Available = true;
        }
        /// <summary>
        /// Same border as the waiting message, but taller and with the cancel button shown so the
        /// user can abort the connection.
        /// </summary>
        private void ShowConnectionDialog(Connection con)
        {
            WindowUtils.StartBlink(this.TxtConnectionMsg);
            this.TxtConnectionMsg.Text = string.Format(Properties.Resources.に接続中です, con.Name);
            this.BrdConnectionDialog.Height = 200;
            this.BtnConnectionCancel.Visibility = System.Windows.Visibility.Visible;
            this.BrdConnectionDialog.Visibility = System.Windows.Visibility.Visible;
        }
        private void HideConnectionDialog()
        {
            WindowUtils.EndBlink(this.TxtConnectionMsg);
            this.BrdConnectionDialog.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Cancelling only aborts on the manager's side; the connection callbacks passed in
        /// StartConnection still run to restore the UI.
        /// </summary>
        private void CancelConnection()
        {
            ConnectionManager.Connection.AbortConnection();
        }


        private void BtnUpload_Click(object sender, RoutedEventArgs e)
        {
            DoUpload();
        }

        private void BrdPlus_MouseDown(object sender, Input.MouseButtonEventArgs e)
        {
            // Slider coerces Value into its Minimum to Maximum range, so repeated clicks stop at
            // the end; the change flows to ThumbnailSize through the binding.
            SldSize.Value += SldSize.SmallChange;
        }

        private void BrdMinus_MouseDown(object sender, Input.MouseButtonEventArgs e)
        {
            SldSize.Value -= SldSize.SmallChange;
        }

        private void FrmImageListContainer_Drop(object sender, DragEventArgs e)
        {
            // The as-cast yields null for data that is not a file drop, and DoUpload then opens
            // the dialog without files.
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            DoUpload(files);
        }

        /// <summary>
        /// Accepts a drag only when every dragged path is an existing file. File.Exists is false
        /// for directories, so a drag that includes a folder is rejected as a whole.
        /// </summary>
        private void FrmImageListContainer_DragOver(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            foreach (string f in files)
            {
                if (!File.Exists(f))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }
            }
            e.Effects = DragDropEffects.Move;
            e.Handled = true;
        }

        private void BtnConnectionCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelConnection();
        }

        /// <summary>
        /// One handler serves both the main and context menus and dispatches on the sender's Name.
        /// Clicks on the generated connection sub-items bubble up here with the parent menu as
        /// sender and the clicked sub-item as OriginalSource.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as MenuItem).Name)
            {
                case "MenuNewConnect":
                    // These indexes refer to the order of AddNewActions; setting them runs
                    // CmbAddNew_SelectionChanged as if the user had picked from the combo.
                    this.CmbAddNew.SelectedIndex = 0;
                    break;
                case "MenuManualConnect":
                    this.CmbAddNew.SelectedIndex = 1;
                    break;
                case "MenuConnect":
                    if ((sender as MenuItem).HasItems)
                    {
                        // The generated sub-item's Header is the bound Connection itself;
                        // selecting it runs the normal connect path in
                        // cmbConnection_SelectionChanged.
                        this.CmbConnection.SelectedItem = (Connection)((HeaderedItemsControl)e.OriginalSource).Header;
                    }
                    break;
                case "MenuRemoveConnect":
                    if (!(sender as MenuItem).HasItems)
                    {
                        break;
                    }
                    Connection connection = (Connection)((HeaderedItemsControl)e.OriginalSource).Header;
                    // Entries not marked IsExist are ignored and never offered for removal.
                    if (!connection.IsExist)
                    {
                        break;
                    }
                    if (ConnectionManager.Connection.CurrentConnection == connection)
                    {
                        // 接続中なら…
                        string msg = string.Format(Properties.Resources.は現在接続中です, connection.Name);
                        MessageBoxResult ret = MessageBox.Show(msg, "", MessageBoxButton.OKCancel);
                        if (ret != MessageBoxResult.OK)
                        {
                            break;
                        }
                        // Removing the current connection resets the display first, so no list
                        // from the removed connection stays shown.
                        InitDisp();
                        ConnectionManager.Connection.RemoveConnection(connection);
                        ConnectionManager.Connection.Save();
                    }
                    else
                    {
                        string msg = string.Format(Properties.Resources.を削除します, connection.Name);
                        MessageBoxResult ret = MessageBox.Show(msg, "", MessageBoxButton.OKCancel);
                        if (ret != MessageBoxResult.OK)
                        {
                            break;
                        }
                        ConnectionManager.Connection.RemoveConnection(connection);
                        ConnectionManager.Connection.Save();
                    }
                    break;
                case "MenuAppEnd":
                    Close();
                    break;
                case "MenuSelectAll":
                case "ContextMenuSelectAll":
                    // SelectMode is turned on first (it drives BtnSelect through its binding) and
                    // then every listed item is marked selected.
                    ContentManager.Content.SelectMode = true;
                    ContentManager.Content.CurrentContent.ForEach(x => x.Selected = true);
                    break;
                case "MenuReleaseAll":
                case "ContextMenuReleaseAll":
                    ContentManager.Content.CurrentContent.ForEach(x => x.Selected = false);
                    break;
                case "MenuShowImage":
                    BtnImage.IsChecked = true;
                    SelectContent(ContentManager.ContentKind.Image);
                    break;
                case "MenuShowMovie":
                    BtnMovie.IsChecked = true;
                    SelectContent(ContentManager.ContentKind.Movie);
                    break;
                case "MenuShowSound":
                    BtnSound.IsChecked = true;
                    SelectContent(ContentManager.ContentKind.Sound);
                    break;
                case "MenuDownload":
                case "ContextMenuDownload":
                    DoDownload();
                    break;
                case "MenuUpload":
                case "ContextMenuUpload":
                    DoUpload();
                    break;
                case "MenuOption":
                    DoSetting();
                    break;
                case "MenuHelp":
                    ShowHelp();
                    break;
                case "MenuSmartphoneHP":
                    System.Diagnostics.Process.Start(Properties.Resources.URLSmartphoneHP);
                    break;
                case "MenuMelvoFenHP":
                    System.Diagnostics.Process.Start(Properties.Resources.URLMediaNaviHP);
                    break;
                case "MenuUserRegHP":
                    System.Diagnostics.Process.Start(Properties.Resources.URLUserRegHP);
                    break;
                case "MenuSupportHP":
                    System.Diagnostics.Process.Start(Properties.Resources.URLSupportHP);
                    break;
                case "MenuBuyHP":
                    System.Diagnostics.Process.Start(Properties.Resources.URLBuyHP);
                    break;
                case "MenuLicense":
                    {
                        License.frmLicense dlg = new FennoTo.License.frmLicense();
                        dlg.ShowDialog();
                        break;
                    }
                case "MenuVersion":
                    {
                        // バージョン情報を表示
                        PrVersionForm frm = new PrVersionForm();
                        frm.ShowDialog();
                        break;
                    }
            }
        }
        /// <summary>
        /// Opens settings modally; only on OK does it warn that the URL or passphrase changed and
        /// reset the display, which leaves the user to reconnect.
        /// </summary>
        private void DoSetting()
        {
            DlgSettings dlg = new DlgSettings();
            dlg.Owner = this;
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                System.Windows.MessageBox.Show(FennoTo.Properties.Resources.現在の接続先URLまたは合言葉が変更されました, FennoTo.Properties.Resources.オプション);
                InitDisp();
            }
        }
        /// <summary>
        /// Looks for a .chm file beside the executable with the same base name. An empty targetPage
        /// opens the file at its default page, and any exception shows an error box instead.
        /// </summary>
        private void ShowHelp(string targetPage = "")
        {
            try
            {
                string path = Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                if (targetPage == "")
                {
                    System.Windows.Forms.Help.ShowHelp(null, path);
                }
                else
                {
                    System.Windows.Forms.Help.ShowHelp(null, path, targetPage);
                }
            }
            catch
            {
                MessageBox.Show("CaltaLiaTransferForPC.chmが開けません。", "エラー", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        /// <summary>
        /// The license menu item is enabled only in trial mode.
        /// </summary>
        private void SetupRegistrationStatus()
        {
            MenuLicense.IsEnabled =
                License.Common.IsTrialMode();
        }
        /// <summary>
        /// Runs the update check once the window first renders; an Invalid result ends the process
        /// immediately.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (License.UpdateChecker.UpdateResult.Invalid == License.UpdateChecker.UpdateCheck(true))
            {
                //アプリケーションを終了
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// An expired license shows the expiry dialog and ends the process unless it returns OK.
        /// Trial mode shows the same dialog with the remaining days and does not exit on cancel.
        /// Otherwise the update check runs with false and exits on Invalid.
        /// </summary>
        private void ShowExpiredDlg()
        {
            SetupRegistrationStatus();

            if (true == License.Common.IsExpired())
            {
                using (License.frmExpired dlg = new FennoTo.License.frmExpired())
                {
                    if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
                    {
                        SetupRegistrationStatus();
                    }
                    else
                    {
                        Environment.Exit(0);
                    }
                }
            }
            else if (License.Common.IsTrialMode())
            {
                using (License.frmExpired dlg = new FennoTo.License.frmExpired())
                {
                    string remainday = License.Common.GetRemainDayStr();
                    dlg.SetRemainString(remainday);
                    if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
                    {
                        SetupRegistrationStatus();
                    }
                }
            }
            else
            {
                //アップデートチェック
                if (License.UpdateChecker.UpdateResult.Invalid == License.UpdateChecker.UpdateCheck(false))
                {
                    //アプリケーションを終了
                    Environment.Exit(0);
                }
            }
        }

        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            DoSetting();
        }

        /// <summary>
        /// F1 opens the same help file as ShowHelp, without its fallback error message.
        /// </summary>
        private void Window_KeyDown(object sender, Input.KeyEventArgs e)
        {
            if (e.Key == Input.Key.F1)
            {
                string path = Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");

                System.Windows.Forms.Help.ShowHelp(null, path);
                return;
            }
        }

        /// <summary>
        /// Cooperative mode shows the cooperative bar and collapses download, upload, sound and the
        /// tools separator. Normal mode does the reverse.
        /// </summary>
        private void InitDisplayControl()
        {
            if (CooperativeManager.Target.Available == true)
            {
                this.DockCooperative.IsEnabled = true;
                this.DockCooperative.Visibility = System.Windows.Visibility.Visible;

                this.BtnDownload.IsEnabled = false;
                this.BtnDownload.Visibility = System.Windows.Visibility.Collapsed;
                this.BtnSound.IsEnabled = false;
                this.BtnSound.Visibility = System.Windows.Visibility.Collapsed;
                this.BtnUpload.IsEnabled = false;
                this.BtnUpload.Visibility = System.Windows.Visibility.Collapsed;

                this.MenuDownload.IsEnabled = false;
                this.MenuDownload.Visibility = System.Windows.Visibility.Collapsed;
                this.MenuUpload.IsEnabled = false;
                this.MenuUpload.Visibility = System.Windows.Visibility.Collapsed;
                this.MenuShowSound.IsEnabled = false;
                this.MenuShowSound.Visibility = System.Windows.Visibility.Collapsed;

                this.SrtMenuTools.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.DockCooperative.IsEnabled = false;
                this.DockCooperative.Visibility = System.Windows.Visibility.Collapsed;

                this.BtnDownload.IsEnabled = true;
                this.BtnDownload.Visibility = System.Windows.Visibility.Visible;
                this.BtnSound.IsEnabled = true;
                this.BtnSound.Visibility = System.Windows.Visibility.Visible;
                this.BtnUpload.IsEnabled = true;
                this.BtnUpload.Visibility = System.Windows.Visibility.Visible;

                this.MenuDownload.IsEnabled = true;
                this.MenuDownload.Visibility = System.Windows.Visibility.Visible;
                this.MenuUpload.IsEnabled = true;
                this.MenuUpload.Visibility = System.Windows.Visibility.Visible;
                this.MenuShowSound.IsEnabled = true;
                this.MenuShowSound.Visibility = System.Windows.Visibility.Visible;

                this.SrtMenuTools.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void BtnCoCancel_Click(object sender, RoutedEventArgs e)
        {
            CooperativeManager.Target.SendCancel();
        }

        /// <summary>
        /// The selection sent is the one _DispTimer_Tick required before enabling this button: at
        /// least one image selected.
        /// </summary>
        private void BtnCoOk_Click(object sender, RoutedEventArgs e)
        {
            CooperativeManager.Target.SendImage();
        }

        private void BtnCoSettings_Click(object sender, RoutedEventArgs e)
        {
            DoSetting();
        }

        private void BtnCoHelp_Click(object sender, RoutedEventArgs e)
        {
		// 同時にctrl+shift+alt がおされているようであれば、フラグをクリアする
		bool b_clear = (0x8000 == (0x8000 & GetKeyState((int)System.Windows.Forms.Keys.LMenu) & 
											 GetKeyState((int)System.Windows.Forms.Keys.LControlKey) &
											 GetKeyState((int)System.Windows.Forms.Keys.LShiftKey)));
		// True only if left Alt, left Ctrl and left Shift are all held, because the high bit
		// survives the AND of all three states only then. It resets IsFirst and saves the settings
		// before the guide page opens.
		if (b_clear)
		{
			Properties.Settings.Default.IsFirst = true;
			Properties.Settings.Default.Save();
			MessageBox.Show("アプリの起動履歴をクリアしました。");
		}
		
            Process.Start("http://www.vendorsite.example/omoid/guide_caltalia_import.html");
        }

        /// <summary>
        /// Each time a context menu opens, its download and upload items and the separator named
        /// SrtContextMenu are collapsed, whatever mode the window is in.
        /// </summary>
        private void Window_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement src = e.Source as FrameworkElement;
            ContextMenu cm = src.ContextMenu;
            if (cm == null)
            {
                return;
            }
            foreach (var item in cm.Items)
            {
                MenuItem menuItem;
                Separator separator;
                if (item is MenuItem)
                {
                    menuItem = (item as MenuItem);
                    if (menuItem.Name == "ContextMenuDownload" || menuItem.Name == "ContextMenuUpload")
                    {
                        menuItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                if (item is Separator)
                {
                    separator = (item as Separator);
                    if (separator.Name == "SrtContextMenu")
                    {
                        separator.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        private void LblAddNew_MouseDown(object sender, Input.MouseButtonEventArgs e)
        {
            // Clicking the placeholder label toggles the drop-down it covers, so the label does
            // not block opening the combo.
            CmbAddNew.IsDropDownOpen = CmbAddNew.IsDropDownOpen == false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
