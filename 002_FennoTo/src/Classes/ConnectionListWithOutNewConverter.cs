/*
 * WPF value converter for the connection menus and the settings list: a live view of
 * ConnectionManager.Connections that holds only the saved connections, without the entries for a
 * new pairing, a new manual connection or the settings dialog. ConvertBack returns null.
 */
using System;
using System.Collections;
using System.Windows.Data;
using System.Globalization;

namespace FennoTo.Classes
{
  /// <summary>
  /// ObservableCollection&lt;Connection&gt; -> 保存済みの接続だけのビュー
  /// </summary>
  public class ConnectionListWithOutNewConverter : IValueConverter
  {
    #region IValueConverter メンバ
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return null;
      var view = new ListCollectionView((IList)value);
      view.Filter = x => ((Connection)x).IsExist;
      return view;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }
    #endregion
  }
}
