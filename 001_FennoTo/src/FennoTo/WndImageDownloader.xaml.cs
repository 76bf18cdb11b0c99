/*
 * Shows a modal progress window while an image is downloaded through CaltaLiaUtils, then returns
 * the saved file path, or an empty string if the download fails or the window is closed first.
 * DownloadImage fetches a given file id; DownloadFirstImage first downloads the image list and
 * takes its first id. Window_Loaded_1 starts the chosen path. The callbacks end the dialog by
 * setting DialogResult, and closing the window aborts any running download.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using JalsaLia.WPF;
using FennoTo.Classes;
using JalsaLia;

namespace FennoTo
{
    /// <summary>
    /// WndImageDownloader.xaml の相互作用ロジック
    /// </summary>
    [Label("")]
    public partial class WndImageDownloader : BaseWindow
    {

        private Window _Owner = null;
        private string _FileId = string.Empty;
        private string _SavedFilePath = string.Empty;
        private bool _WithListDownload;
        /// <summary>
        /// Created on the UI thread, so its Tick runs there; it serves as a one-shot 100 ms delay
        /// before the list download is retried.
        /// </summary>
        private DispatcherTimer _Timer = new DispatcherTimer();

        /// <summary>
        /// Private: instances come only from the static helpers, which supply the owner and mode
        /// before ShowDialog.
        /// </summary>
        private WndImageDownloader()
        {
            InitializeComponent();
            _Timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _Timer.Tick += _Timer_Tick;
        }

        public static string DownloadImage(Window owner, string fileId)
        {
            WndImageDownloader dlg = new WndImageDownloader();
            return dlg.ShowDownloader(owner, false, fileId);
        }

        public static string DownloadFirstImage(Window owner)
        {
            WndImageDownloader dlg = new WndImageDownloader();
            return dlg.ShowDownloader(owner, true, "");
        }

        private string ShowDownloader(Window owner, bool withListDownload, string fileId)
        {
            _FileId = fileId;
            _Owner = owner;
            _WithListDownload = withListDownload;

            ShowDialog();
            return _SavedFilePath;
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            if (_WithListDownload)
            {
                DoDownloadWithList();
            }
            else
            {
                DoDownload();
            }
        }
        void _Timer_Tick(object sender, EventArgs e)
        {
            // Stopped first so that the timer fires only once per retry.
            _Timer.Stop();
            DoDownloadWithList();
        }

        private void DoDownloadWithList()
        {
            CaltaLiaUtils.DownloadImageList(imageList =>
            {
                // An empty list yields null as the file id.
                _FileId = imageList.FirstOrDefault();
                DoDownload();
            }, () =>
            {
                // ダウンロード失敗
                DlgConnectingFailed dlg = new DlgConnectingFailed();
                dlg.ShowDialog(this);
                if (dlg.ResultAction == DlgConnectingFailed.Action.Retry)
                {
                    // The retry is scheduled on the timer instead of being called from inside this
                    // failure callback.
                    _Timer.Start();
                }
                else
                {
                    DialogResult = false;
                }
            });
        }

        private void DoDownload()
        {
            // サービスからダウンロード
            CaltaLiaUtils.DownloadImage(_FileId, savedFile =>
            {
                // ダウンロード完了
                _SavedFilePath = savedFile;
                // Still shown, even behind another application's window; a closed dialog takes
                // no result.
                if (this.IsVisible)
                {
                    this.DialogResult = true;
                }

            }, () =>
            {
                // ダウンロード失敗
                _SavedFilePath = "";
                if (this.IsVisible)
                {
                    MessageBox.Show("ダウンロードが失敗しました。", "ダウンロード");
                    this.DialogResult = false;
                }
            }, progress =>
            {
                // 進捗バーを更新
                PrgDownloading.Maximum = progress.TotalBytesToReceive;
                // Maximum is set before Value so that the bar does not clamp the new byte count to
                // the previous maximum.
                PrgDownloading.Value = progress.BytesReceived;
            });
        }

        /// <summary>
        /// Also runs when a callback sets DialogResult, so the abort call is made on every close.
        /// </summary>
        private void Window_Closing_1(object sender, CancelEventArgs e)
        {
            // ダウンロード処理の強制終了
            CaltaLiaUtils.AbortDownload();
        }
    }
}
