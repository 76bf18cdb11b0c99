/*
 * Runs at WPF startup. It hands off to a copy that is already running, reads the target folder
 * from the command line into CooperativeManager, and rejects a launch that has no valid folder. On
 * the first start it also carries the earlier user settings and a connection file forward. The
 * single-instance check and the target check both call Shutdown.
 */
using System;
using System.Security.Principal;
using System.IO;
using System.Resources;
using System.Windows;
using System.Diagnostics;

using FennoTo.Classes;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace FennoTo
{
  /// <summary>
  /// App.xaml の相互作用ロジック
  /// </summary>
  public partial class App : Application
  {
    private const int SW_SHOWNORMAL = 1;

    /// <summary>
    /// Per-user folder under local application data. AppInfoManager also uses it, as the home of
    /// appinfo.xml; the first-start copy places connection.xml here.
    /// </summary>
    public static readonly string LocalUserAppDataPath =
      string.Format("{0}\\{1}\\{2}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelvoFen", "FennoTo");


    [DllImport("User32.dll")]
    private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("User32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      // Any other process with the same name is taken as an earlier copy: its main window is
      // restored and brought forward, and this copy shuts down.
      var myProcess = Process.GetCurrentProcess();
      Process[] myProcesses = Process.GetProcessesByName(myProcess.ProcessName);
      foreach (Process process in myProcesses)
      {
        if (process.Id != myProcess.Id)
        {
          ShowWindow(process.MainWindowHandle, SW_SHOWNORMAL);
          SetForegroundWindow(process.MainWindowHandle);
          Shutdown();
          return;
        }
      }

      // Only a single argument of the form /P:folder is read, and its quotes are stripped, so
      // /P:"C:\Scans" gives C:\Scans. SetTargetDir also accepts SELECT in place of a folder.
      if (e.Args.Length == 1)
      {
        if (e.Args[0].StartsWith("/P:"))
        {
          string path = e.Args[0].Substring(3);
          CooperativeManager.Target.SetTargetDir(path.Replace("\"", ""));
        }
      }
      // Available stays false when no argument came or the folder does not exist, so a launch
      // without /P: ends here.
      if (!CooperativeManager.Target.Available)
      {
        MessageBox.Show("このアプリケーションは単独で起動できません。"
                        , global::FennoTo.Properties.Resources.アプリ名
                        , MessageBoxButton.OK
                        , MessageBoxImage.Hand);

        Shutdown();
        return;
      }
      //初回起動のアップグレード
      if (!global::FennoTo.Properties.Settings.Default.IsUpgrade)
      {
        global::FennoTo.Properties.Settings.Default.Upgrade();
        global::FennoTo.Properties.Settings.Default.IsUpgrade = true;

        // The connection file is copied from a fixed older-version subfolder without overwrite, so
        // a missing source or an existing target throws, and the exception is ignored.
        try
        {
          string srcDir = Path.Combine(LocalUserAppDataPath, "1.0.0.0000");
          string fileName = "connection.xml";
          File.Copy(Path.Combine(srcDir, fileName), Path.Combine(LocalUserAppDataPath, fileName));
        }
        catch { }
        global::FennoTo.Properties.Settings.Default.Save();
      }

    }

    private void Application_Exit(object sender, ExitEventArgs e)
    {

    }
  }
}
