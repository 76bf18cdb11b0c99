/*
 * Connects the launching application's request to the downloads. SetTargetDir runs at startup and
 * decides Available and the destination folder. Each image Send method then downloads through
 * DlgDownloader into that folder and closes the main window when the dialog returns true.
 * SendMovie instead downloads into a temporary subfolder, starts the installed capture tool with
 * the target folder, and drops the file onto its window. It then waits for the tool to exit and
 * reads the pressed button from the ini file to decide whether to close or restore the main
 * window.
 */
using System;
using System.IO;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;

using FennoTo.License;
using JalsaLia;

namespace FennoTo.Classes
{
  public class CooperativeManager
  {
    private const string INI_FILE_NAME = "setting.ini";

    private static CooperativeManager _Instance = null;
    private IniFile _Ini = null;
    private string _TargetDir = "";
    private CooperativeManager()
    {
      this.Available = false;
    }

    public static CooperativeManager Target
    {
      get
      {
        if (_Instance == null)
        {
          _Instance = new CooperativeManager();
        }
        return _Instance;

      }
    }

    public bool SingleSelect
    {
      // True only when launched with a real folder; SELECT leaves _TargetDir empty.
      get { return Available && _TargetDir != ""; }
    }

    public bool Available { get; set; }

    /// <summary>
    /// The numbers match the ClickedButton ini value read back in SendMovie; Cancel is 1.
    /// </summary>
    private enum ClickButton
    {
      OK = 0,
      Cancel,
      Image,
      BackgroundImage,
      MultiImage,
      Movie
    }

    /// <summary>
    /// Looks under the native registry view first, then the 32-bit view under Wow6432Node. The
    /// empty starting value is the default handed to Common.ReadStringDef.
    /// </summary>
    private string GetCaptMoviePath()
    {
      string progPath = "";
      RegistryKey Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\MELVOFEN,Inc.\\CaptMovie", false);
      if (Key == null)
      {
        Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\MELVOFEN,Inc.\\CaptMovie", false);
      }
      progPath = License.Common.ReadStringDef(Key, "AppPath", progPath);
      if (Key != null)
      {
        Key.Close();
      }
      return progPath;
    }

    private bool? DoDownloadImage()
    {
      // Returns false without showing a dialog when the content is not downloadable or the path
      // read back is empty, as in the SELECT case. Otherwise it returns the dialog result, where
      // null and false both leave the window open.
      bool? ret = false;

      if (!ContentManager.Content.Downloadable)
        return ret;

      //保存先を指定する
      ContentManager.Content.DownloadFilePath = string.Empty;
      ContentManager.Content.DownloadFilePath = _TargetDir;

      if (ContentManager.Content.DownloadFilePath != string.Empty)
      {

        DlgDownloader dlg = new DlgDownloader();
        ret = dlg.ShowDialog();
      }

      return ret;
    }

    private string DoDownloadMovie()
    {
      string path = "";
      // Any earlier tmp folder is deleted with its contents, so only this download is found
      // afterwards. The first file listed is returned, or an empty string when the dialog did not
      // return true or no file arrived.
      string tmpPath = Path.Combine(_TargetDir, "tmp");
      if (Directory.Exists(tmpPath))
      {
        Directory.Delete(tmpPath, true);
      }
      Directory.CreateDirectory(tmpPath);

      ContentManager.Content.DownloadFilePath = tmpPath;
      DlgDownloader dlg = new DlgDownloader();
      bool? dlgResult = dlg.ShowDialog();
      if(dlgResult == true)
      {
        var files = Directory.GetFiles(tmpPath);
        if(files.Length > 0)
        {
          path = files[0];
        }
      }
      return path;
    }

    public void SetTargetDir(string strDir)
    {
      this.Available = true;

      // SELECT, in any letter case, marks the manager available with no folder. A folder that does
      // not exist leaves Available false, which App treats as an invalid launch.
      if (strDir.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
      {
        _TargetDir = string.Empty;
        return;
      }
      if (Directory.Exists(strDir))
      {
        _TargetDir = strDir;
        return;
      }

      this.Available = false;
    }

    public void SendCancel()
    {
      Application.Current.MainWindow.Close();
    }

    public void SendImage()
    {
      if (!Available)
      {
        return;
      }

      bool? dlrRet = DoDownloadImage();

      if(dlrRet == true)
      {
        Application.Current.MainWindow.Close();
      }

    }

    public void SendBackgroundImage()
    {
      if (!Available)
      {
        return;
      }

      bool? dlgRet = DoDownloadImage();
      if(dlgRet == true)
      {
        Application.Current.MainWindow.Close();
      }
    }

    public void SendMultiImage()
    {
      if (!Available)
      {
        return;
      }

      bool? dlrRet = DoDownloadImage();

      if (dlrRet == true)
      {
        Application.Current.MainWindow.Close();
      }

    }

    public void SendMovie()
    {
      // A movie needs an existing target folder, so nothing happens in the SELECT case.
      if (!Available || !Directory.Exists(_TargetDir))
      {
        return;
      }
      string captMoviePath = GetCaptMoviePath();
      // An empty registry path also fails File.Exists, so a missing install shows the information
      // dialog.
      if (!File.Exists(captMoviePath))
      {
        DlgCaptMovieInfo info = new DlgCaptMovieInfo();
        info.ShowDialog();
        return;
      }

      string movieFile = DoDownloadMovie();
      if (File.Exists(movieFile))
      {
        // ButtonMode is written to the tool's ini file beside it before the tool starts. The main
        // window is then hidden from the taskbar and minimised while the tool runs.
        _Ini = new IniFile(Path.Combine(Path.GetDirectoryName(captMoviePath), INI_FILE_NAME));
        _Ini["Setting", "ButtonMode"] = "1";
        Application.Current.MainWindow.ShowInTaskbar = false;
        Application.Current.MainWindow.WindowState = WindowState.Minimized;
        using (Process proc = Process.Start(captMoviePath, "\"" + this._TargetDir + "\""))
        {
          // Polls every millisecond until the tool has a main window or has exited, because the
          // drop needs a window to receive it.
          while (proc.MainWindowHandle == IntPtr.Zero && !proc.HasExited)
          {
            Thread.Sleep(1);
            proc.Refresh();
          }
          DropToCaptMovie.DropFile(proc.MainWindowHandle, movieFile);
          proc.WaitForExit();
        }

        // ClickedButton is read only after the tool exits, with -1 passed to ToIntDef as the
        // fallback. Only Cancel (1) restores the window; any other value marks SourceApp and
        // closes it.
        var clickedButton = _Ini["Setting", "ClickedButton"].ToIntDef(-1);
        if (clickedButton == (int)ClickButton.Cancel)
        {
          Application.Current.MainWindow.ShowInTaskbar = true;
          Application.Current.MainWindow.WindowState = WindowState.Normal;
          return;
        }
        _Ini["Setting", "SourceApp"] = "1";
        Application.Current.MainWindow.Close();
      }
    }

  }
}
