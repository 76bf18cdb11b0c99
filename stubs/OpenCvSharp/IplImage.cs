/*
 * Stand-in for OpenCvSharp 2.x's IplImage: an 8-bit image of 1 or 3 channels (BGR order), rows
 * packed without padding, held in managed memory. Each operation writes into the destination the
 * caller allocated, which may be the image itself. Borders of filters reflect without repeating
 * the edge pixel (cba|abcd|dcb).
 */
using System;

namespace OpenCvSharp {
    public partial class IplImage : IDisposable {
        internal byte[] Data;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int NChannels { get; private set; }
        public BitDepth Depth { get; private set; }
        public CvSize Size { get { return new CvSize(Width, Height); } }

        /// <summary>An empty image, 0 by 0.</summary>
        public IplImage() {
            Data = new byte[0];
            Depth = BitDepth.U8;
        }
        public IplImage(CvSize size, BitDepth depth, int channels) : this(size.Width, size.Height, depth, channels) { }
        public IplImage(int width, int height, BitDepth depth, int channels) {
            Width = width;
            Height = height;
            Depth = depth;
            NChannels = channels;
            Data = new byte[width * height * channels];
        }

        public IplImage Clone() {
            IplImage c = new IplImage(Width, Height, Depth, NChannels);
            Buffer.BlockCopy(Data, 0, c.Data, 0, Data.Length);
            return c;
        }

        public void Dispose() {
            Data = null;
        }

        // ---- geometry ----

        /// <summary>Bilinear scaling onto dst's size, sampling at pixel centres.</summary>
        public void Resize(IplImage dst) {
            int ch = NChannels;
            double fx = (double)Width / dst.Width, fy = (double)Height / dst.Height;
            for (int y = 0; y < dst.Height; y++) {
                double sy = Math.Min(Math.Max((y + 0.5) * fy - 0.5, 0), Height - 1);
                int y0 = (int)sy, y1 = Math.Min(y0 + 1, Height - 1);
                double wy = sy - y0;
                for (int x = 0; x < dst.Width; x++) {
                    double sx = Math.Min(Math.Max((x + 0.5) * fx - 0.5, 0), Width - 1);
                    int x0 = (int)sx, x1 = Math.Min(x0 + 1, Width - 1);
                    double wx = sx - x0;
                    for (int c = 0; c < ch; c++) {
                        double top = At(x0, y0, c) * (1 - wx) + At(x1, y0, c) * wx;
                        double bottom = At(x0, y1, c) * (1 - wx) + At(x1, y1, c) * wx;
                        dst.Data[(y * dst.Width + x) * ch + c] = Saturate(top * (1 - wy) + bottom * wy);
                    }
                }
            }
        }

        /// <summary>
        /// Fills dst by taking each of its pixels back through the inverse of map (which takes this
        /// image onto dst) and sampling bicubically; pixels that fall outside this image stay as
        /// they were.
        /// </summary>
        public void WarpPerspective(IplImage dst, CvMat map, Interpolation flags) {
            double[] m = Invert3(map.Data);
            int ch = NChannels;
            for (int y = 0; y < dst.Height; y++) {
                for (int x = 0; x < dst.Width; x++) {
                    double w = m[6] * x + m[7] * y + m[8];
                    double sx = (m[0] * x + m[1] * y + m[2]) / w;
                    double sy = (m[3] * x + m[4] * y + m[5]) / w;
                    if (!(sx >= -0.5 && sy >= -0.5 && sx <= Width - 0.5 && sy <= Height - 0.5)) continue;
                    Bicubic(sx, sy, dst.Data, (y * dst.Width + x) * ch);
                }
            }
        }

        /// <summary>Transpose: a new image whose rows are this image's columns.</summary>
        public IplImage T() {
            IplImage t = new IplImage(Height, Width, Depth, NChannels);
            int ch = NChannels;
            for (int y = 0; y < Height; y++) {
                for (int x = 0; x < Width; x++) {
                    Buffer.BlockCopy(Data, (y * Width + x) * ch, t.Data, (x * Height + y) * ch, ch);
                }
            }
            return t;
        }

        public void Flip(IplImage dst, FlipMode mode) {
            byte[] src = (byte[])Data.Clone();
            bool rows = mode != FlipMode.Y, cols = mode != FlipMode.X;
            int ch = NChannels;
            for (int y = 0; y < Height; y++) {
                int sy = rows ? Height - 1 - y : y;
                for (int x = 0; x < Width; x++) {
                    int sx = cols ? Width - 1 - x : x;
                    Buffer.BlockCopy(src, (sy * Width + sx) * ch, dst.Data, (y * Width + x) * ch, ch);
                }
            }
        }

        // ---- pixel work ----

        /// <summary>BGR to gray: 0.114 B + 0.587 G + 0.299 R, rounded.</summary>
        public void CvtColor(IplImage dst, ColorConversion code) {
            for (int i = 0; i < Width * Height; i++) {
                dst.Data[i] = Saturate(0.114 * Data[3 * i] + 0.587 * Data[3 * i + 1] + 0.299 * Data[3 * i + 2]);
            }
        }

        /// <summary>Levels above threshold become maxValue, the rest 0.</summary>
        public void Threshold(IplImage dst, double threshold, double maxValue, ThresholdType type) {
            byte max = Saturate(maxValue);
            for (int i = 0; i < Data.Length; i++) dst.Data[i] = Data[i] > threshold ? max : (byte)0;
        }

        public void Not(IplImage dst) {
            for (int i = 0; i < Data.Length; i++) dst.Data[i] = (byte)~Data[i];
        }

        /// <summary>Maps every level of every channel through the 256-entry table.</summary>
        public void LUT(IplImage dst, byte[] lut) {
            for (int i = 0; i < Data.Length; i++) dst.Data[i] = lut[Data[i]];
        }

        /// <summary>Correlates each channel with the kernel, anchored at the kernel's centre.</summary>
        public void Filter2D(IplImage dst, CvMat kernel) {
            byte[] src = (byte[])Data.Clone();
            int ch = NChannels, ax = kernel.Cols / 2, ay = kernel.Rows / 2;
            for (int y = 0; y < Height; y++) {
                for (int x = 0; x < Width; x++) {
                    for (int c = 0; c < ch; c++) {
                        double sum = 0;
                        for (int ky = 0; ky < kernel.Rows; ky++) {
                            int sy = Reflect(y + ky - ay, Height);
                            for (int kx = 0; kx < kernel.Cols; kx++) {
                                sum += kernel.Data[ky * kernel.Cols + kx] * src[(sy * Width + Reflect(x + kx - ax, Width)) * ch + c];
                            }
                        }
                        dst.Data[(y * Width + x) * ch + c] = Saturate(sum);
                    }
                }
            }
        }

        /// <summary>
        /// Gaussian blur with an odd kernel of size1 by size2 (0: same as size1) and sigma1, sigma2
        /// (0: same as sigma1), run as a horizontal then a vertical pass.
        /// </summary>
        public void Smooth(IplImage dst, SmoothType type, int size1, int size2, double sigma1, double sigma2) {
            double[] kx = Gaussian(size1, sigma1);
            double[] ky = Gaussian(size2 == 0 ? size1 : size2, sigma2 == 0 ? sigma1 : sigma2);
            int ch = NChannels, rx = kx.Length / 2, ry = ky.Length / 2;
            double[] tmp = new double[Data.Length];
            for (int y = 0; y < Height; y++) {
                for (int x = 0; x < Width; x++) {
                    for (int c = 0; c < ch; c++) {
                        double sum = 0;
                        for (int k = 0; k < kx.Length; k++) sum += kx[k] * At(Reflect(x + k - rx, Width), y, c);
                        tmp[(y * Width + x) * ch + c] = sum;
                    }
                }
            }
            for (int y = 0; y < Height; y++) {
                for (int x = 0; x < Width; x++) {
                    for (int c = 0; c < ch; c++) {
                        double sum = 0;
                        for (int k = 0; k < ky.Length; k++) sum += ky[k] * tmp[(Reflect(y + k - ry, Height) * Width + x) * ch + c];
                        dst.Data[(y * Width + x) * ch + c] = Saturate(sum);
                    }
                }
            }
        }

        /// <summary>One single-channel image per channel, in channel order.</summary>
        public IplImage[] Split() {
            IplImage[] planes = new IplImage[NChannels];
            for (int c = 0; c < NChannels; c++) {
                planes[c] = new IplImage(Width, Height, Depth, 1);
                for (int i = 0; i < Width * Height; i++) planes[c].Data[i] = Data[i * NChannels + c];
            }
            return planes;
        }

        /// <summary>Fills channel k of this image from the k-th single-channel image; null skips it.</summary>
        public void Merge(IplImage src0, IplImage src1, IplImage src2, IplImage src3) {
            IplImage[] planes = { src0, src1, src2, src3 };
            for (int c = 0; c < NChannels; c++) {
                if (planes[c] == null) continue;
                for (int i = 0; i < Width * Height; i++) Data[i * NChannels + c] = planes[c].Data[i];
            }
        }

        // ---- helpers ----

        private int At(int x, int y, int c) {
            return Data[(y * Width + x) * NChannels + c];
        }

        // Writes the bicubic sample at (sx, sy) of every channel to dst from index at.
        private void Bicubic(double sx, double sy, byte[] dst, int at) {
            int x0 = (int)Math.Floor(sx), y0 = (int)Math.Floor(sy);
            double[] wx = CubicWeights(sx - x0), wy = CubicWeights(sy - y0);
            for (int c = 0; c < NChannels; c++) {
                double sum = 0;
                for (int j = 0; j < 4; j++) {
                    int yy = Math.Min(Math.Max(y0 - 1 + j, 0), Height - 1);
                    for (int i = 0; i < 4; i++) {
                        int xx = Math.Min(Math.Max(x0 - 1 + i, 0), Width - 1);
                        sum += wy[j] * wx[i] * At(xx, yy, c);
                    }
                }
                dst[at + c] = Saturate(sum);
            }
        }

        // Cubic convolution (a = -0.75) weights of the taps at -1, 0, 1, 2 from a point t in [0, 1).
        private static double[] CubicWeights(double t) {
            const double a = -0.75;
            double[] d = { 1 + t, t, 1 - t, 2 - t };
            double[] w = new double[4];
            for (int i = 0; i < 4; i++) {
                double s = d[i];
                w[i] = s <= 1 ? ((a + 2) * s - (a + 3)) * s * s + 1 : ((a * s - 5 * a) * s + 8 * a) * s - 4 * a;
            }
            return w;
        }

        private static double[] Gaussian(int size, double sigma) {
            double[] k = new double[size];
            double sum = 0;
            for (int i = 0; i < size; i++) {
                double d = i - size / 2;
                k[i] = Math.Exp(-d * d / (2 * sigma * sigma));
                sum += k[i];
            }
            for (int i = 0; i < size; i++) k[i] /= sum;
            return k;
        }

        private static int Reflect(int p, int n) {
            if (n == 1) return 0;
            while (p < 0 || p >= n) p = p < 0 ? -p : 2 * n - 2 - p;
            return p;
        }

        private static double[] Invert3(double[] m) {
            double a = m[0], b = m[1], c = m[2], d = m[3], e = m[4], f = m[5], g = m[6], h = m[7], i = m[8];
            double det = a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
            return new[] {
                (e * i - f * h) / det, (c * h - b * i) / det, (b * f - c * e) / det,
                (f * g - d * i) / det, (a * i - c * g) / det, (c * d - a * f) / det,
                (d * h - e * g) / det, (b * g - a * h) / det, (a * e - b * d) / det
            };
        }

        private static byte Saturate(double v) {
            return v <= 0 ? (byte)0 : v >= 255 ? (byte)255 : (byte)Math.Round(v);
        }
    }
}
