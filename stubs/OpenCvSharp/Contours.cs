/*
 * Stand-in for OpenCvSharp 2.x's contour API: FindContours traces the borders of a binary
 * single-channel image by Suzuki and Abe's border following, ApproxPoly simplifies them by
 * Douglas-Peucker, ContourArea measures them. An outer border runs counter-clockwise on screen
 * (y down): from its top-left pixel it goes down the left side first, so a sheet's corners come as
 * top-left, bottom-left, bottom-right, top-right. Only the outermost borders (those lying in no
 * hole) are handed back, linked by HNext in raster order of their first pixel.
 */
using System;
using System.Collections.Generic;

namespace OpenCvSharp {
    public class CvSeq<T> where T : struct {
        internal readonly T[] Items;

        internal CvSeq(T[] items) {
            Items = items;
        }

        /// <summary>The next contour at the same level, or null.</summary>
        public CvSeq<T> HNext { get; internal set; }

        public int Total { get { return Items.Length; } }

        /// <summary>The element at index, or null outside 0..Total-1.</summary>
        public T? this[int index] {
            get { return index >= 0 && index < Items.Length ? Items[index] : (T?)null; }
        }
    }

    public static class CvSeqOfPoints {
        /// <summary>Area enclosed by the polygon of the points (shoelace), never negative.</summary>
        public static double ContourArea(this CvSeq<CvPoint> contour) {
            CvPoint[] p = contour.Items;
            double twice = 0;
            for (int i = 0; i < p.Length; i++) {
                CvPoint a = p[i], b = p[(i + 1) % p.Length];
                twice += (double)a.X * b.Y - (double)b.X * a.Y;
            }
            return Math.Abs(twice) / 2;
        }

        /// <summary>
        /// Douglas-Peucker simplification of the closed contour with tolerance epsilon (pixels),
        /// keeping its direction. With recursive the contours after it (HNext) are simplified too
        /// and linked the same way; otherwise the result stands alone.
        /// </summary>
        public static CvSeq<CvPoint> ApproxPoly(this CvSeq<CvPoint> contour, int headerSize, CvMemStorage storage,
            ApproxPolyMethod method, double epsilon, bool recursive) {
            CvSeq<CvPoint> first = null, last = null;
            for (CvSeq<CvPoint> s = contour; s != null; s = recursive ? s.HNext : null) {
                CvSeq<CvPoint> a = new CvSeq<CvPoint>(DouglasPeucker(s.Items, epsilon));
                if (first == null) first = a; else last.HNext = a;
                last = a;
            }
            return first;
        }

        // The closed curve is cut at two extreme points (the farthest from the first point, and
        // the farthest from that one), which are kept; each of the two arcs is then split at its
        // point farthest from its chord while that distance exceeds epsilon.
        private static CvPoint[] DouglasPeucker(CvPoint[] p, double epsilon) {
            int n = p.Length;
            if (n < 3) return (CvPoint[])p.Clone();
            int a = Farthest(p, p[0]), b = Farthest(p, p[a]);
            bool[] keep = new bool[n];
            keep[a] = keep[b] = true;
            int lo = Math.Min(a, b), hi = Math.Max(a, b);
            Stack<int[]> arcs = new Stack<int[]>();
            arcs.Push(new[] { lo, hi });
            arcs.Push(new[] { hi, lo + n });
            while (arcs.Count > 0) {
                int[] arc = arcs.Pop();
                CvPoint s = p[arc[0] % n], e = p[arc[1] % n];
                double best = -1;
                int at = -1;
                for (int i = arc[0] + 1; i < arc[1]; i++) {
                    double d = Distance(p[i % n], s, e);
                    if (d > best) { best = d; at = i; }
                }
                if (at >= 0 && best > epsilon) {
                    keep[at % n] = true;
                    arcs.Push(new[] { arc[0], at });
                    arcs.Push(new[] { at, arc[1] });
                }
            }
            List<CvPoint> kept = new List<CvPoint>();
            for (int i = 0; i < n; i++) if (keep[i]) kept.Add(p[i]);
            return kept.ToArray();
        }

        private static int Farthest(CvPoint[] p, CvPoint from) {
            int at = 0;
            double best = -1;
            for (int i = 0; i < p.Length; i++) {
                double dx = p[i].X - from.X, dy = p[i].Y - from.Y, d = dx * dx + dy * dy;
                if (d > best) { best = d; at = i; }
            }
            return at;
        }

        // Distance of q from the line through s and e (from s itself when they coincide).
        private static double Distance(CvPoint q, CvPoint s, CvPoint e) {
            double dx = e.X - s.X, dy = e.Y - s.Y, len = Math.Sqrt(dx * dx + dy * dy);
            if (len == 0) return Math.Sqrt((double)(q.X - s.X) * (q.X - s.X) + (double)(q.Y - s.Y) * (q.Y - s.Y));
            return Math.Abs(dx * (q.Y - s.Y) - dy * (q.X - s.X)) / len;
        }
    }

    public partial class IplImage {
        // Neighbour steps numbered counter-clockwise on screen, starting east.
        private static readonly int[] StepX = { 1, 1, 0, -1, -1, -1, 0, 1 };
        private static readonly int[] StepY = { 0, -1, -1, -1, 0, 1, 1, 1 };

        /// <summary>
        /// Traces every border of this binary image (nonzero is foreground; outside the image
        /// counts as background) and hands back the outermost ones, each as its corner points:
        /// runs of equal steps are reduced to their end points. The image is left unchanged.
        /// </summary>
        public void FindContours(CvMemStorage storage, out CvSeq<CvPoint> firstContour, int headerSize,
            ContourRetrieval mode, ContourChain method) {
            int w = Width + 2, h = Height + 2;
            int[] f = new int[w * h];
            for (int y = 0; y < Height; y++) {
                for (int x = 0; x < Width; x++) {
                    if (Data[(y * Width + x) * NChannels] != 0) f[(y + 1) * w + x + 1] = 1;
                }
            }
            int[] off = new int[8];
            for (int d = 0; d < 8; d++) off[d] = StepY[d] * w + StepX[d];
            // Per border number: its parent border and whether it is a hole. 1 is the frame.
            List<int> parent = new List<int> { 0, 0 };
            List<bool> isHole = new List<bool> { true, true };
            int nbd = 1;
            firstContour = null;
            CvSeq<CvPoint> last = null;
            for (int i = 1; i < h - 1; i++) {
                int lnbd = 1;
                for (int j = 1; j < w - 1; j++) {
                    int p = i * w + j;
                    if (f[p] == 0) continue;
                    bool outer = f[p] == 1 && f[p - 1] == 0;
                    if (outer || (f[p] >= 1 && f[p + 1] == 0)) {
                        if (!outer && f[p] > 1) lnbd = f[p];
                        nbd++;
                        int par = outer == isHole[lnbd] ? lnbd : parent[lnbd];
                        parent.Add(par);
                        isHole.Add(!outer);
                        List<int> border = Follow(f, off, p, outer ? 4 : 0, nbd);
                        if (outer && par == 1) {
                            CvSeq<CvPoint> s = new CvSeq<CvPoint>(Corners(border, w));
                            if (firstContour == null) firstContour = s; else last.HNext = s;
                            last = s;
                        }
                    }
                    if (f[p] != 1) lnbd = Math.Abs(f[p]);
                }
            }
        }

        // Follows one border from p0, whose background neighbour lies in direction d2, marking its
        // pixels with nbd (or -nbd where the pixel's east neighbour is background), and returns
        // its pixels in order.
        private static List<int> Follow(int[] f, int[] off, int p0, int d2, int nbd) {
            List<int> border = new List<int> { p0 };
            int d1 = -1;
            for (int k = 0; k < 8 && d1 < 0; k++) {
                int d = (d2 - k + 8) % 8;
                if (f[p0 + off[d]] != 0) d1 = d;
            }
            if (d1 < 0) {
                f[p0] = -nbd;
                return border;
            }
            int p1 = p0 + off[d1], p3 = p0, back = d1;
            while (true) {
                int p4 = -1, d4 = back;
                bool eastZero = false;
                for (int k = 1; k <= 8; k++) {
                    d4 = (back + k) % 8;
                    int q = p3 + off[d4];
                    if (f[q] != 0) { p4 = q; break; }
                    if (d4 == 0) eastZero = true;
                }
                if (eastZero) f[p3] = -nbd;
                else if (f[p3] == 1) f[p3] = nbd;
                if (p4 == p0 && p3 == p1) return border;
                border.Add(p4);
                back = (d4 + 4) % 8;
                p3 = p4;
            }
        }

        // Keeps the first pixel and each pixel where the step direction changes, in image
        // coordinates (the traced array has a one-pixel background frame).
        private static CvPoint[] Corners(List<int> border, int w) {
            int n = border.Count;
            List<CvPoint> pts = new List<CvPoint>();
            for (int k = 0; k < n; k++) {
                int prev = border[(k + n - 1) % n], cur = border[k], next = border[(k + 1) % n];
                if (k == 0 || n < 3 || cur - prev != next - cur) pts.Add(new CvPoint(cur % w - 1, cur / w - 1));
            }
            return pts.ToArray();
        }
    }
}
