/*
 * Stand-in for OpenCvSharp.Extensions of OpenCvSharp 2.x: turns an 8-bit image of 1 or 3
 * channels into a WPF BitmapSource (Gray8 or Bgr24, 96 dpi) or a 24-bit System.Drawing Bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OpenCvSharp.Extensions {
    public static class BitmapSourceConverter {
        public static BitmapSource ToBitmapSource(this IplImage src) {
            System.Windows.Media.PixelFormat format = src.NChannels == 1 ? PixelFormats.Gray8 : PixelFormats.Bgr24;
            return BitmapSource.Create(src.Width, src.Height, 96, 96, format, null, src.Data, src.Width * src.NChannels);
        }
    }

    public static class BitmapConverter {
        /// <summary>A gray image comes out with its level in all three colours.</summary>
        public static Bitmap ToBitmap(this IplImage src) {
            Bitmap bmp = new Bitmap(src.Width, src.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            try {
                byte[] row = new byte[src.Width * 3];
                for (int y = 0; y < src.Height; y++) {
                    for (int x = 0; x < src.Width * 3; x++) {
                        row[x] = src.NChannels == 1 ? src.Data[y * src.Width + x / 3] : src.Data[y * src.Width * 3 + x];
                    }
                    Marshal.Copy(row, 0, bd.Scan0 + y * bd.Stride, row.Length);
                }
            } finally {
                bmp.UnlockBits(bd);
            }
            return bmp;
        }
    }
}
