/*
 * WPF value converter that returns a top-left margin for an image inside a square frame of the
 * bound size. The image is centred along its shorter side with a fixed 15-unit inset. The bitmap
 * comes in as the converter parameter, and ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace FennoTo.Classes
{
  /// <summary>
  /// int -> Thickness
  /// </summary>
  [ValueConversion(typeof(DateTime), typeof(string))]
  public class MarginConverter : IValueConverter
  {
    #region IValueConverter メンバ
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var maxFrameSize = (int)value;
      var bitmap = (BitmapImage)parameter;

      double ratio;
      double left;
      double top;
      // Example: a frame of 200 and a bitmap 400 wide by 300 high give a ratio of 0.75 and a
      // scaled height of 150, so top = 15 + (200 - 150) / 2 = 40 and left = 15. A square bitmap
      // takes the else branch, with both values at 15.
      if(bitmap.Width > bitmap.Height)
      {
        ratio = bitmap.Height / bitmap.Width;
        left = 15;
        top = 15 + ((double)maxFrameSize - ((double)maxFrameSize * ratio)) / 2;
      }
      else
      {
        ratio = bitmap.Width / bitmap.Height;
        left = 15 + ((double)maxFrameSize - ((double)maxFrameSize * ratio)) / 2;
        top = 15;
      }

      return new Thickness(left, top, 0, 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }
    #endregion
  }
}
