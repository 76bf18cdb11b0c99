/*
 * WPF value converter that turns a bool into its negation, both ways (an upload in progress
 * disables the connection list).
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace FennoTo.Classes
{
  /// <summary>
  /// bool -> !bool
  /// </summary>
  [ValueConversion(typeof(bool), typeof(bool))]
  public class NotConverter : IValueConverter
  {
    #region IValueConverter メンバ
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return !(bool)value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return !(bool)value;
    }
    #endregion
  }
}
