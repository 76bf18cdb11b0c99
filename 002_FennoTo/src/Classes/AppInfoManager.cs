/*
 * Holds per-user parameters (threshold, effect depth, service URL and password) as a lazily loaded
 * singleton backed by appinfo.xml. Params reads the file on first access. It falls back to empty
 * values when the file is unreadable, and creates an empty file when it is absent. Refresh drops
 * the cached instance so the next Params access reloads from disk. Clone returns a shallow copy;
 * because every field is a string, changing the copy leaves the shared instance untouched.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace FennoTo.Classes
{
  public class AppInfoManager : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Only CaltaLiaURL and CaltaLiaPassword raise this; DefaultThreshold and EffectDepth change
    /// without notification.
    /// </summary>
    private void OnPropertyChanged(String name)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }

    private static AppInfoManager _Instance = null;
    private static readonly string _XmlFile = App.LocalUserAppDataPath + "\\appinfo.xml";

    private string _DefaultThreshold = string.Empty;
    private string _EffectDepth = string.Empty;
    private string _CaltaLiaURL = string.Empty;
    private string _CaltaLiaPassword = string.Empty;

    private AppInfoManager() { }

    public string DefaultThreshold
    {
      get { return _DefaultThreshold; }
      set { _DefaultThreshold = value; }
    }

    public string EffectDepth
    {
      get { return _EffectDepth; }
      set { _EffectDepth = value; }
    }

    public string CaltaLiaURL
    {
      get { return _CaltaLiaURL; }
      set
      {
        _CaltaLiaURL = value;
        OnPropertyChanged("CaltaLiaURL");
      }
    }

    public string CaltaLiaPassword
    {
      get { return _CaltaLiaPassword; }
      set
      {
        _CaltaLiaPassword = value;
        OnPropertyChanged("CaltaLiaPassword");
      }
    }



    public static AppInfoManager Params
    {
      get
      {
        if (_Instance == null)
        {
          // An empty or malformed file makes Deserialize throw, which lands in the catch and
          // yields an instance with empty values.
          if (File.Exists(_XmlFile))
          {
            try
            {
              XmlSerializer serializer = new XmlSerializer(typeof(AppInfoManager));
              using (FileStream fs = new FileStream(_XmlFile, FileMode.Open))
              {
                _Instance = (AppInfoManager)serializer.Deserialize(fs);
              }
            }
            catch
            {
              _Instance = new AppInfoManager();
            }
          }
          else
          {
            // Creates the folder and an empty file, disposing the handle at once so the file is
            // not held open. The next load of that empty file falls into the catch above.
            if (!Directory.Exists(App.LocalUserAppDataPath))
            {
              Directory.CreateDirectory(App.LocalUserAppDataPath);
            }
            File.Create(_XmlFile).Dispose();
            _Instance = new AppInfoManager();
          }
        }
        return _Instance;
      }
    }

    public AppInfoManager Clone()
    {
      return (AppInfoManager)MemberwiseClone();
    }

    public static void Refresh()
    {
      _Instance = null;
    }

    public void Save()
    {
      XmlSerializer serializer = new XmlSerializer(typeof(AppInfoManager));
      // Truncate fails if the file is missing, so Save relies on Params having created or found
      // appinfo.xml first.
      using (FileStream fs = new FileStream(_XmlFile, FileMode.Truncate))
      {
        serializer.Serialize(fs, this);
      }
    }
  }
}
