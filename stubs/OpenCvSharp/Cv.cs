/*
 * Stand-in for OpenCvSharp 2.x's static Cv class: loading an image file as 8-bit BGR through
 * System.Drawing, and the homography of four point pairs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp {
    public static class Cv {
        /// <summary>Reads any format System.Drawing reads into a 3-channel BGR image.</summary>
        public static IplImage LoadImage(string fileName) {
            using (Bitmap bmp = new Bitmap(fileName)) {
                IplImage img = new IplImage(bmp.Width, bmp.Height, BitDepth.U8, 3);
                BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try {
                    int row = bmp.Width * 3;
                    for (int y = 0; y < bmp.Height; y++) {
                        Marshal.Copy(bd.Scan0 + y * bd.Stride, img.Data, y * row, row);
                    }
                } finally {
                    bmp.UnlockBits(bd);
                }
                return img;
            }
        }

        /// <summary>
        /// Writes into h the 3x3 map (h33 = 1) taking the 4 points of src (rows of x, y) onto the
        /// 4 points of dst, solving the 8 linear equations by elimination with pivoting.
        /// </summary>
        public static void FindHomography(CvMat src, CvMat dst, CvMat h) {
            double[,] a = new double[8, 9];
            for (int k = 0; k < 4; k++) {
                double x = src.Data[2 * k], y = src.Data[2 * k + 1];
                double u = dst.Data[2 * k], v = dst.Data[2 * k + 1];
                double[] r1 = { x, y, 1, 0, 0, 0, -u * x, -u * y, u };
                double[] r2 = { 0, 0, 0, x, y, 1, -v * x, -v * y, v };
                for (int c = 0; c < 9; c++) {
                    a[2 * k, c] = r1[c];
                    a[2 * k + 1, c] = r2[c];
                }
            }
            for (int col = 0; col < 8; col++) {
                int piv = col;
                for (int r = col + 1; r < 8; r++) {
                    if (Math.Abs(a[r, col]) > Math.Abs(a[piv, col])) piv = r;
                }
                for (int c = 0; c < 9; c++) {
                    double t = a[col, c]; a[col, c] = a[piv, c]; a[piv, c] = t;
                }
                for (int r = 0; r < 8; r++) {
                    if (r == col) continue;
                    double f = a[r, col] / a[col, col];
                    for (int c = col; c < 9; c++) a[r, c] -= f * a[col, c];
                }
            }
            for (int i = 0; i < 8; i++) h.Data[i] = a[i, 8] / a[i, i];
            h.Data[8] = 1;
        }
    }
}
