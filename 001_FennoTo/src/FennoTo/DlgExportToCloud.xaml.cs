/*
 * Prepares the current selection for upload to Evernote or Dropbox and sends it from a tabbed
 * dialog. The constructor stages files in the temporary folder and renders one thumbnail that both
 * tabs share. For image export it stages a copy of every selected image, group members included.
 * For PDF it only reserves one target path, and the PDF is written when a send starts. Selecting a
 * tab checks the stored authorisation for that service, runs its sign-in flow if needed and fills
 * the preview fields. A send runs on a worker thread while SendingMode blocks closing, and the
 * staged files are deleted when the window closes.
 */
using JalsaLia;
using Dropbox.Api;
using Dropbox.Api.Users;
using ElriVia;
using FennoTo.Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using JalsaLia.WPF;
using GroupItem = FennoTo.Classes.GroupItem;

namespace FennoTo
{
    [Label("クラウドへ送信ダイアログ")]
    public partial class DlgExportToCloud : BaseWindow
    {
        private Action SendAction;
        private ENConnect _ENConnection;
        private DropboxClient _DropboxClient;
        private bool _Sending;
        /// <summary>
        /// Temporary files this dialog creates and deletes in Window_Closed; in PDF mode it holds
        /// exactly one path, which is created only when a send runs.
        /// </summary>
        private List<string> _FilePaths = new List<string>();
        private ExportFormat _ExportFormat;
        private BitmapSource _PreviewImage;
        /// <summary>
        /// Notebook GUID to display name, filled once per dialog by UpdateEvernoteBooks; the combo
        /// box shows Value and the send uses Key.
        /// </summary>
        private Dictionary<string, string> mEvernoteBooks;
        private string mEvernoteBookGuid;
        private string _ThumbPath;

        public DlgExportToCloud(ExportFormat exportformat)
        {
            InitializeComponent();
            _ExportFormat = exportformat;

            switch (exportformat)
            {
                case ExportFormat.Image:
                    this.Title += " - イメージファイルで送信";
                    break;
                case ExportFormat.Pdf:
                    this.Title += " - PDFで送信";
                    break;
            }
                
            var tempfolder = ContentsManager.GetTemporaryFolderPath();

            // Each selected item and each member of a selected group is copied, so a group is sent
            // as its separate image files.
            if (_ExportFormat == ExportFormat.Image)
            {
                foreach (ImageItem item in ContentsManager.Contents.SelectedItemsWithGroupMember)
                {
                    string tmp_path = Path.Combine(tempfolder, Path.GetFileName(item.ExportFileName)).ValidFilePath();
                    File.Copy(item.FilePath, tmp_path, true);
                    _FilePaths.Add(tmp_path);
                }
            }
            else
            {
                string file = string.Empty;
                try
                {
                    // The PDF is named after the first selection, or after the first member when
                    // that selection is a group; any failure (empty selection, failed cast) falls
                    // back to the current tick count as the name.
                    if (ContentsManager.Contents.SelectedItems[0] is ImageItem)
                    {
                        file = (ContentsManager.Contents.SelectedItems[0] as ImageItem).ExportFileName;
                    }
                    else
                    {
                        file = (ContentsManager.Contents.GetGroupMember(ContentsManager.Contents.SelectedItems[0].GroupId)[0] as ImageItem).ExportFileName;
                    }
                }
                catch
                {
                    file = DateTime.Now.Ticks.ToString();
                }

                string tmp_path = Path.Combine(tempfolder, Path.GetFileNameWithoutExtension(file) + ".pdf");
                _FilePaths.Add(tmp_path.ValidFilePath());
            }

            // サムネイルを作成
            _ThumbPath = Path.Combine(tempfolder, System.DateTime.Now.Ticks.ToString()).ValidFilePath();
            // The thumbnail file name is also a tick count, so each dialog opened writes its own
            // file in the temporary folder.
            GroupItem.MakeGroupThumbnail(ContentsManager.Contents.SelectedItemsWithGroupMember, _ThumbPath, false);
            // Read at once (OnLoad), so the file is not held open and Window_Closed can delete it.
            _PreviewImage = BitmapFrame.Create(new Uri(_ThumbPath), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

            this.SendingMode(false);
            // Restores the last used service tab; this can raise TabCloud_SelectionChanged before
            // the window is shown.
            TabCloud.SelectedIndex = Properties.Settings.Default.DefaultExportCloud;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Builds the default note text as five labelled sections, each label on its own line and
        /// the value below it; tags are joined with the Japanese comma, so tags a and b become
        /// "a、b".
        /// </summary>
        private string MakePostscript(SCSItem item)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("【日付】");
            sb.AppendLine(item.InfoDatetime);
            sb.AppendLine("【コメント】");
            sb.AppendLine(item.InfoComment);
            sb.AppendLine("【タグ】");
            sb.AppendLine(string.Join("、", item.InfoTags.ToArray()));
            sb.AppendLine("【場所】");
            sb.AppendLine(item.InfoPlace);
            sb.AppendLine("【種類】");
            sb.AppendLine(item.InfoKind);
            return sb.ToString();
        }

        /// <summary>
        /// Clears the list first, so it stays empty while loading or when loading fails. The await
        /// resumes on the UI thread, which allows the combo box to be set after the worker
        /// finishes.
        /// </summary>
        private async void UpdateNotebookList()
        {
            CmbNotebookListEN.ItemsSource = null;
            await Task.Run(this.UpdateEvernoteBooks);
            if (mEvernoteBooks != null)
            {
                CmbNotebookListEN.ItemsSource = mEvernoteBooks;
                CmbNotebookListEN.DisplayMemberPath = "Value";
                try
                {
                    // Selects the pair whose key is the remembered GUID; when none matches,
                    // FirstOrDefault yields an empty pair and nothing in the list is chosen.
                    CmbNotebookListEN.SelectedItem = mEvernoteBooks.Where(x => x.Key == mEvernoteBookGuid).FirstOrDefault();
                }
                catch
                {
                }

            }
        }

        private void UpdateEvernoteBooks()
        {
            // Fetches at most once per dialog. A failed verification leaves the list null, so the
            // next call tries again.
            if (mEvernoteBooks == null)
            {
                var en = OAuth.EvernoteAuth.StandardENConnect();
                if (en.CanUseAPI() && en.VerifyUser())
                {
                    string defaultGuid;
                    mEvernoteBooks = en.GetNoteList(out defaultGuid);
                    // A notebook the user already chose is kept; only when none is set does the
                    // account's default notebook become the preselection.
                    if (mEvernoteBookGuid.IsEmptyString())
                    {
                        mEvernoteBookGuid = defaultGuid;
                    }
                }
            }
        }

        private void InitEvernote()
        {
            // The send button stays disabled on every early return below, so sending is possible
            // only after a verified or freshly authorised connection.
            BtnSendEN.IsEnabled = false;

            // プレビュー用
            var item = ContentsManager.Contents.SelectedItems[0];
            ImgPreviewEN.Source = _PreviewImage;
            TxtTitleEN.Text = item.Title;
            TxtPostscriptEN.Text = MakePostscript(item);

            _ENConnection = OAuth.EvernoteAuth.StandardENConnect();
            if (!_ENConnection.VerifyUser())
            {
                MessageBox.Show(this, "Evernoteへの送信が許可されていません。\n次の画面でEvernoteにログインし、アクセスを承認してください。", "クラウドへ送信");
                if (OAuth.EvernoteAuth.AuthToEvernote(this))
                {
                    // Authorisation can complete without storing a token; that case is treated as
                    // access refused.
                    if (string.IsNullOrEmpty(Properties.Settings.Default.EvernoteToken))
                    {
                        MessageBox.Show(this, "Evernoteへのアクセスが拒否されました。", "クラウドへ送信");
                        return;
                    }
                    else
                    {
                        _ENConnection = OAuth.EvernoteAuth.StandardENConnect();
                    }
                }
                else
                {
                    return;
                }
            }

            // Not awaited: the button is enabled before the notebook list arrives, and a send made
            // before then passes an empty notebook GUID.
            UpdateNotebookList();
            BtnSendEN.IsEnabled = true;

        }

        private async void InitDropbox()
        {
            BtnSendDB.IsEnabled = false;
            BtnFolderSelectDB.IsEnabled = false;

            //プレビュー用
            var item = ContentsManager.Contents.SelectedItems[0];
            ImgPreviewDB.Source = _PreviewImage;
            TxtTitleDB.Text = item.Title;
            TxtPostscriptDB.Text = MakePostscript(item);

            _DropboxClient = OAuth.DropboxAuth.StandardConnect();

            FullAccount account = null;
            try
            {
                // Any failure of the account lookup, not only a missing token, leads to the
                // authorisation prompt.
                account = await _DropboxClient.Users.GetCurrentAccountAsync();
            }
            catch { }
            if (account == null)
            {
                MessageBox.Show(this, "Dropboxへの送信が許可されていません。\n次の画面の指示に従って、アクセス許可を与えてください。", "クラウドへ送信");
                if (OAuth.DropboxAuth.DoAuth(this))
                {
                    if (string.IsNullOrEmpty(Properties.Settings.Default.DropboxToken))
                    {
                        MessageBox.Show(this, "Dropboxへのアクセスが拒否されました。", "クラウドへ送信");
                        return;
                    }
                    else
                    {
                        // The new client is not checked again; a failure with it shows up as a
                        // failed upload.
                        _DropboxClient = OAuth.DropboxAuth.StandardConnect();
                    }
                }
                else
                {
                    return;
                }
            }


            BtnSendDB.IsEnabled = true;
            BtnFolderSelectDB.IsEnabled = true;
        }

        private void SendingMode(bool sending)
        {
            // Window_Closing reads this flag to refuse closing while an upload is running.
            _Sending = sending;

            if (sending)
            {
                TabCloud.IsEnabled = false;
                ProgressBar1.IsIndeterminate = true;
                PnlProgress.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ProgressBar1.IsIndeterminate = false;
                PnlProgress.Visibility = System.Windows.Visibility.Collapsed;
                TabCloud.IsEnabled = true;
            }

        }

        private async void SendEvernote()
        {
            if (!_ENConnection.CanUseAPI())
            {
                MessageBox.Show(this, "Evernoteへの接続に失敗しました。", "クラウドへ送信");
                return;
            }

            this.SendingMode(true);

            // Stays true only while every note is sent.
            bool success = true;
            string notebookGuid = "";
            // Control values are read here on the UI thread because the worker task below cannot
            // touch WPF controls.
            string title = TxtTitleEN.Text;
            string note = TxtPostscriptEN.Text;
            if (CmbNotebookListEN.SelectedItem != null)
            {
                notebookGuid = ((KeyValuePair<string, string>)CmbNotebookListEN.SelectedItem).Key;
            }

            try
            {
                await Task.Run(() =>
                {
                    if (_ExportFormat == ExportFormat.Pdf)
                    {
                        ContentsManager.Contents.ExportToFolderSelectedItems(_FilePaths[0], ExportFormat.Pdf, null);
                    }
                    foreach (string file_path in _FilePaths)
                    {
                        // The &= keeps sending the remaining files after a failure, yet a single
                        // failed note marks the whole send as failed.
                        success &= _ENConnection.SendNote(
                            file_path, title, note,
                            "", "想イデジタル",
                            notebookGuid
                            );
                    }
                });
            }
            catch
            {
                // The PDF could not be made: reported as a failed send below.
                success = false;
            }

            // The flag must be cleared before DialogResult is set, or Window_Closing would cancel
            // the close that DialogResult triggers.
            this.SendingMode(false);

            if (success)
            {
                MessageBox.Show(this, "Evernoteへの送信が完了しました。", "クラウドへ送信");
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show(this, "Evernoteへの送信に失敗しました。", "クラウドへ送信");
            }
        }

        private async void SendDropbox()
        {
            this.SendingMode(true);

            // Stays true only while every file is sent.
            bool success = true;

            // With no folder chosen the Tag is null and the path is just "/", the Dropbox root;
            // Tag "/Photos" and file a.jpg give "/Photos/a.jpg".
            string path = LblFolder.Tag + "/";

            try
            {
                // Task.Run unwraps the async lambda, so the await waits until the last upload has
                // finished, not only until its first await.
                await Task.Run(async () =>
                {
                    if (_ExportFormat == ExportFormat.Pdf)
                    {
                        ContentsManager.Contents.ExportToFolderSelectedItems(_FilePaths[0], ExportFormat.Pdf, null);
                    }
                    foreach (string file_path in _FilePaths)
                    {
                        using (FileStream fs = new FileStream(file_path, FileMode.Open))
                        {
                            try
                            {
                                // Overwrite mode replaces a Dropbox file of the same name instead
                                // of failing or renaming.
                                await _DropboxClient.Files.UploadAsync(path + Path.GetFileName(file_path), Dropbox.Api.Files.WriteMode.Overwrite.Instance, body: fs);
                            }
                            catch (Exception)
                            {
                                // A failed upload is recorded and the loop goes on to the next
                                // file.
                                success = false;
                            }
                        }
                    }
                });
            }
            catch
            {
                // The PDF could not be made or a file could not be opened: reported as a failed
                // send below.
                success = false;
            }

            this.SendingMode(false);

            if (success)
            {
                MessageBox.Show(this, "Dropboxへの送信が完了しました。", "クラウドへ送信");
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show(this, "Dropboxへの送信に失敗しました。", "クラウドへ送信");
            }
        }

        private void TabCloud_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The wait cursor covers only the synchronous part: InitDropbox continues after its
            // first await, and InitEvernote is queued for later.
            System.Windows.Input.Cursor oldcursor = Cursor;
            Cursor = System.Windows.Input.Cursors.Wait;
            string tabname = (TabCloud.SelectedItem as TabItem).Name;
            switch (tabname)
            {
                case "TabDropbox":
                    this.InitDropbox();
                    break;
                case "TabEvernote":
                    // 後で実行: 既定のタブはコンストラクタで選ばれ、未表示のこの画面は認証ダイアログの Owner になれない
                    Dispatcher.BeginInvoke(new Action(this.InitEvernote));
                    break;
            }
            // A negative index (no tab selected) is never saved as the default.
            if (Properties.Settings.Default.DefaultExportCloud != TabCloud.SelectedIndex && TabCloud.SelectedIndex >= 0)
            {
                Properties.Settings.Default.DefaultExportCloud = TabCloud.SelectedIndex;
                Properties.Settings.Default.Save();
            }

            Cursor = oldcursor;
        }

        private void BtnSendEvernote_Click(object sender, RoutedEventArgs e)
        {
            this.SendEvernote();
        }

        private void BtnSendDB_Click(object sender, RoutedEventArgs e)
        {
            this.SendDropbox();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_Sending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Deletes the staged files and the thumbnail. Deleting a file that does not exist, such as
        /// a PDF that was never exported, does not throw. All deletes share one lambda, so an
        /// exception stops the remaining deletes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // 一時ファイル削除
            JalsaLia.Common.IgnoreError(() =>
            {
                foreach (var file in _FilePaths)
                {
                    File.Delete(file);
                }

                File.Delete(_ThumbPath);
            });

        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the shell's default handler and marks the event handled so the
            // hyperlink itself does not navigate.
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void BtnFolderSelectDB_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new DlgSelectDBFolder(_DropboxClient);
            dlg.ShowDialog(this);
            // Tag keeps the raw folder path that SendDropbox uploads to; Text and ToolTip only
            // display it with a "Dropbox" prefix.
            LblFolder.Tag = dlg.SelectedFolder;
            LblFolder.Text = "Dropbox" + dlg.SelectedFolder;
            LblFolder.ToolTip = LblFolder.Text;
        }

        private void CmbNotebookListEN_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event. Marking it handled keeps a notebook
            // change from reaching selection handlers on enclosing elements, such as the tab
            // control's, where it would rerun tab initialisation.
            e.Handled = true;
        }
    }
}
