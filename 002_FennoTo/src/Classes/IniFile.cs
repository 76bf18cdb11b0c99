/*
 * Thin wrapper over the Windows private profile API for one ini file path fixed at construction.
 * The indexer reads and writes section/key pairs, and GetValue reads with a default chosen by the
 * caller.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace FennoTo.Classes
{
  public class IniFile
  {
    private string filePath;

    [DllImport("kernel32.dll")]
    private static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, StringBuilder lpReturnedstring, int nSize, string lpFileName);

    [DllImport("kernel32.dll")]
    private static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpstring, string lpFileName);

    public IniFile(string filePath)
    {
      this.filePath = filePath;
    }

    public string this[string section, string key]
    {
      get
      {
        // Values are read into a 256-character buffer, so longer values come back truncated. A
        // missing key yields an empty string.
        StringBuilder sb = new StringBuilder(256);
        GetPrivateProfileString(section, key, string.Empty, sb, sb.Capacity, this.filePath);
        return sb.ToString();
      }
      set
      {
        // Each write goes through the API immediately, which creates the file or section if it
        // does not exist.
        WritePrivateProfileString(section, key, value, this.filePath);
      }
    }

    public string GetValue(string section, string key, string defaultvalue)
    {
      StringBuilder sb = new StringBuilder(256);
      // Same 256-character limit as the indexer; defaultvalue is returned when the key is missing.
      GetPrivateProfileString(section, key, defaultvalue, sb, sb.Capacity, this.filePath);
      return sb.ToString();
    }
  }
}
