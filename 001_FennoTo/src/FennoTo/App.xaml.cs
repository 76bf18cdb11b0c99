/*
 * Sets up per-user data paths, allows only one running copy, and recovers the contents information
 * file at startup. All storage paths are derived once, as static read-only fields under the user's
 * local application data folder. The Startup handler first reads the command-line arguments. It
 * then hands focus to an already running copy and exits. Otherwise, if the shared contents are
 * empty and a backup file exists, it copies the backup over the info file and checks the contents
 * again.
 */
using FennoTo.Classes;
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Management;
using System.Windows;
using System.Windows.Controls;

namespace FennoTo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Every path below is built from this folder, so changing it moves the contents,
        /// thumbnails, temp files, the info file and its backup together.
        /// </summary>
        public static readonly string LocalUserAppDataPath = string.Format("{0}\\{1}\\{2}",
                                                       Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                       "MelvoFen", "FennoTo");
        public static readonly string ContentsFolderPath = Path.Combine(LocalUserAppDataPath, "Contents");
        public static readonly string ThumbnailFolderPath = Path.Combine(LocalUserAppDataPath, "Thumbnail");
        public static readonly string TemporaryFolderPath = Path.Combine(LocalUserAppDataPath, "temp");
        public static readonly string ContentsInfoFilePath = Path.Combine(LocalUserAppDataPath, "contensinfo.xml");
        public static readonly string ContentsInfoBackupPath = Path.Combine(LocalUserAppDataPath, "contensinfo.bak");
        public static readonly string CooperativeFolderPath = Path.Combine(LocalUserAppDataPath, "cooperative");
        /// <summary>
        /// Uses the Windows Forms executable path, so this is the folder holding the running exe.
        /// </summary>
        public static readonly string ExecutableFolderPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath); 

        #region プロセスが二つ以上起動しない制御
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// Win32 ShowWindow command that restores a minimised window to its normal size and
        /// position.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        #endregion

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // 解析の送信はユーザー設定に従う
            JalsaLia.GoogleAnalyticsApi.Enabled = FennoTo.Properties.Settings.Default.GAEnabled;

            //起動パラメータ
            AppInfoManager.Params.LoadStartupArg(e.Args);

            #region プロセスが二つ以上起動しない制御
            Process myProcess = Process.GetCurrentProcess();
            // Any process with the same executable name counts as an earlier copy; the current
            // process is excluded only by comparing Ids below.
            Process[] processes = Process.GetProcessesByName(myProcess.ProcessName);
            foreach (Process process in processes)
            {
                if (process.Id != myProcess.Id)
                {
                    ShowWindow(process.MainWindowHandle, SW_SHOWNORMAL);
                    SetForegroundWindow(process.MainWindowHandle);

                    //二つ目以降は終了させる
                    Shutdown();
                    // Shutdown only queues the exit, so this return keeps the handler from going
                    // on to the contents restore check.
                    return;
                }
            }
            #endregion

            //Contents情報が正しく初期したか(＋バックアップからの復元)
            if (ContentsManager.Contents.Empty && File.Exists(ContentsInfoBackupPath))
            {
                MessageBox.Show("コンテンツ情報ファイルが正しく読み込めませんでした。\r\nバックアップから復元します。",
                    "想イデジタル", MessageBoxButton.OK, MessageBoxImage.Hand);

                //一応バックアップからも復元・・・
                try
                {
                    // Overwrites the info file with the backup. ContentsManager.Dispose then runs,
                    // and the Empty check below reads Contents again to judge whether the restore
                    // worked.
                    File.Copy(App.ContentsInfoBackupPath, App.ContentsInfoFilePath, true);
                    ContentsManager.Dispose();
                }
                catch (Exception)
                {
                    // Exceptions from the copy or Dispose are swallowed, so control always reaches
                    // the second Empty check.
                }
                // If the contents are still empty, only the user is told here; nothing else is
                // done in this handler.
                if (ContentsManager.Contents.Empty)
                {
                    MessageBox.Show("バックアップからの復元に失敗しました。\r\n保存された画像から復元します。",
                    "想イデジタル", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
        }
    }
}
