/*
 * WPF value converters that give the shown width and height of a thumbnail bitmap stretched
 * Uniform into a square frame of the bound size, so that the selection check box covers the image
 * itself. The bitmap comes in as the converter parameter, as with MarginConverter, and ConvertBack
 * returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace FennoTo.Classes
{
  /// <summary>
  /// int -> 表示幅
  /// </summary>
  [ValueConversion(typeof(int), typeof(double))]
  public class WidthConverter : IValueConverter
  {
    #region IValueConverter メンバ
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var bitmap = (BitmapSource)parameter;
      // Example: a frame of 200 and a bitmap 300 wide by 400 high give 200 * 300 / 400 = 150.
      if (bitmap.Width >= bitmap.Height)
        return (double)(int)value;
      return (double)(int)value * bitmap.Width / bitmap.Height;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }
    #endregion
  }

  /// <summary>
  /// int -> 表示高さ
  /// </summary>
  [ValueConversion(typeof(int), typeof(double))]
  public class HeightConverter : IValueConverter
  {
    #region IValueConverter メンバ
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var bitmap = (BitmapSource)parameter;
      // Example: a frame of 200 and a bitmap 400 wide by 300 high give 200 * 300 / 400 = 150.
      if (bitmap.Height >= bitmap.Width)
        return (double)(int)value;
      return (double)(int)value * bitmap.Height / bitmap.Width;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }
    #endregion
  }
}
