/*
 * Two WPF binding converters. One turns a System.Drawing.Bitmap into a frozen WPF bitmap by
 * encoding it to JPEG in memory and decoding it back. The other joins a list of strings with '、'
 * and splits the result back into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.IO;
using Win = System.Windows;
using WinM = System.Windows.Media;
using WinMI = System.Windows.Media.Imaging;
using Drawing = System.Drawing;

namespace JalsaLia.WPF
{
    public class WinFormBitmapConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Drawing.Bitmap img = value as Drawing.Bitmap;
            if (img == null) { return null; }

            try
            {
                using (MemoryStream memo = new MemoryStream())
                {
                    // JPEG is lossy and has no alpha channel, so transparency and exact pixels are
                    // not kept; any failure in encoding or decoding returns null.
                    img.Save(memo, System.Drawing.Imaging.ImageFormat.Jpeg);
                    // The stream is rewound so the decoder reads from the start.
                    memo.Seek(0, SeekOrigin.Begin);

                    return CreateBitmapSourceFromBitmap(memo);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static WinMI.BitmapSource CreateBitmapSourceFromBitmap(Stream stream)
        {
            // OnLoad reads all pixels immediately, so the result stays valid after the caller's
            // using block disposes the stream. Freeze makes the bitmap read-only and usable from
            // other threads.
            WinMI.BitmapDecoder decoder = WinMI.BitmapDecoder.Create(stream, WinMI.BitmapCreateOptions.PreservePixelFormat, WinMI.BitmapCacheOption.OnLoad);
            WinMI.WriteableBitmap writableBitmap = new WinMI.WriteableBitmap(decoder.Frames.Single());
            writableBitmap.Freeze();
            return writableBitmap;
        }
    }

    public class ListStringToInlineStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a string list, such as null before the data context is set,
            // shows as an empty string.
            return string.Join("、", (value as IEnumerable<string> ?? new string[0]).ToArray());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty entries are kept, so "a、、b" gives "a", "", "b".
            return (value as string).Split('、').ToList();
        }
    }
}
