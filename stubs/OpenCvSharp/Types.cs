/*
 * Stand-in for OpenCvSharp 2.x: the small types and enum members that 001's ImageEditor names.
 * Only 8-bit images exist here; the enums hold just the members the editor passes.
 */
using System;

namespace OpenCvSharp {
    public enum BitDepth { U8 = 8 }
    public enum MatrixType { F32C1, F64C1 }
    public enum Interpolation { Cubic }
    /// <summary>X flips rows (upside down), Y flips columns (mirror), XY both.</summary>
    public enum FlipMode { X, Y, XY }
    public enum ColorConversion { BgrToGray }
    public enum ThresholdType { Binary }
    public enum ContourRetrieval { Tree }
    public enum ContourChain { ApproxSimple }
    public enum ApproxPolyMethod { DP }
    public enum SmoothType { Gaussian }

    public struct CvSize {
        public int Width;
        public int Height;
        public CvSize(int width, int height) { Width = width; Height = height; }
    }

    public struct CvPoint {
        public int X;
        public int Y;
        public CvPoint(int x, int y) { X = x; Y = y; }
    }

    /// <summary>Row-major matrix of one channel; float data is held as double.</summary>
    public class CvMat {
        internal readonly int Rows;
        internal readonly int Cols;
        internal readonly double[] Data;

        public CvMat(int rows, int cols, MatrixType type) {
            Rows = rows;
            Cols = cols;
            Data = new double[rows * cols];
        }
        public CvMat(int rows, int cols, MatrixType type, double[] data) : this(rows, cols, type) {
            Array.Copy(data, Data, Data.Length);
        }
        public CvMat(int rows, int cols, MatrixType type, float[] data) : this(rows, cols, type) {
            Array.Copy(data, Data, Data.Length);
        }
    }

    /// <summary>Contours here live in managed memory, so the storage holds nothing.</summary>
    public class CvMemStorage : IDisposable {
        public void Dispose() { }
    }

    /// <summary>Header size argument of FindContours and ApproxPoly; accepted and not used.</summary>
    public static class CvContour {
        public const int SizeOf = 128;
    }
}
