/*
 * Maps between source-image pixel coordinates and coordinates in a WPF Panel that shows the image
 * centred and scaled to fit. A single lazily created instance keeps the image size from
 * SourceImage and the Panel from DisplayTarget; both should be set before the instance conversions
 * are used. Each conversion rebuilds a System.Drawing Matrix from the panel's current ActualWidth
 * and ActualHeight, and inverts it for display-to-image. The static overload takes the size and
 * panel directly and leaves the stored state untouched.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Media.Effects;
using JalsaLia;
using OpenCvSharp;
using DrawPoint = System.Drawing.Point;
using WinPoint = System.Windows.Point;
using WinControls = System.Windows.Controls;
using FennoTo.Classes;

namespace JalsaLia.Draw
{
    class CoordinateManager
    {
        private static CoordinateManager _Instance;
        private float _ImageWidth = 0;
        private float _ImageHeight = 0;
        private WinControls.Panel _TargetControl;

        private CoordinateManager()
        {
        }

        public static CoordinateManager Coordinate
        {
            get
            {
                // The instance is created on first access and shared by every caller afterwards.
                if (_Instance == null)
                {
                    _Instance = new CoordinateManager();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 映像表示先コントロール
        /// </summary>
        public WinControls.Panel DisplayTarget { set { _TargetControl = value; } }

        /// <summary>
        /// 変換元のイメージ情報
        /// </summary>
        public IplImage SourceImage
        {
            set
            {
                // Only the size is kept; the image itself is not stored.
                _ImageWidth = value.Width;
                _ImageHeight = value.Height;
            }
        }

        // --------------------------------------------------------------------------
        // ■GetLocalMatrixFromImage 関数
        // [機能]
        //  画像⇒表示領域の座標変換行列を求める関数
        // [引数]
        //  imageHeight = 変換元の画像の高さ [pixel]
        //  imageWidth = 変換元の画像の幅 [pixel]
        //  dispTarget = 表示先の Panel
        // --------------------------------------------------------------------------
        private static Matrix GetLocalMatrixFromImage(float imageHeight, float imageWidth, WinControls.Panel dispTarget)
        {
            float coef = 0;

            // Without a panel the identity matrix is returned, so points pass through unchanged.
            if (dispTarget == null) { return new Matrix();}
            float targetH = (float)dispTarget.ActualHeight;
            float targetW = (float)dispTarget.ActualWidth;

            // A non-positive size is replaced by the panel's size, which makes the scale 1 along
            // that side.
            if (imageHeight <= 0) { imageHeight = targetH; }
            if (imageWidth <= 0) { imageWidth = targetW; }

            // ウィンドウはみだし防止の処理
            if ((targetH / targetW) > (imageHeight / imageWidth))
            {
                coef = targetW / imageWidth;
            }
            else
            {
                coef = targetH / imageHeight;
            }
            
            // In that example, image point (0,0) goes to (-400,-200), then to (-200,-100), then to
            // (0,50), so the image's top-left corner sits 50 units down with the image centred
            // vertically.
            Matrix mtx = new Matrix();
            mtx.Translate(-imageWidth / 2, -imageHeight / 2, MatrixOrder.Append);       //s-->t : 原点移動
            mtx.Scale(coef, coef, MatrixOrder.Append);                                  //t-->r : 画面アスペクトに合わせてCenter中心に拡縮
            mtx.Translate(targetW / 2, targetH / 2, MatrixOrder.Append);                //r-->v : 画面座標へ平行移動

            return mtx;
        }

        private static WinPoint TransformPoint(WinPoint inPoint, Matrix inMatrix)
        {
            DrawPoint[] tempPtArray = new DrawPoint[1];
            // System.Drawing.Point holds integers, so fractional coordinates do not survive the
            // round trip.
            tempPtArray[0] = inPoint.ToDrawingPoing();
            inMatrix.TransformPoints(tempPtArray);
            return tempPtArray[0].ToWindowsPoint();
        }

        /// <summary>
        /// 画面の点を JTrim の pixel座標に変換する処理
        /// </summary>
        /// <param name="displayPoint">画面の座標</param>
        /// <returns>変換後の座標</returns>
        public WinPoint DisplayPoint2ImagePoint(WinPoint displayPoint)
        {
            using (Matrix mtx = GetLocalMatrixFromImage(_ImageHeight, _ImageWidth, _TargetControl))
            {
                // The inverse maps panel points back to pixels; in the example above, (0,50)
                // returns to (0,0).
                mtx.Invert();
                return TransformPoint(displayPoint, mtx);
            }
        }

        /// <summary>
        /// JTrim の pixel 点を画面の座標に変換する処理
        /// </summary>
        /// <param name="imagePoint">JTrim の pixel 座標系</param>
        /// <returns>変換後の座標</returns>
        public WinPoint ImagePoint2DisplayPoint(WinPoint imagePoint)
        {
            using (Matrix mtx = GetLocalMatrixFromImage(_ImageHeight, _ImageWidth, _TargetControl))
            {
                return TransformPoint(imagePoint, mtx);
            }
        }

        /// <summary>
        /// JTrim の pixel 点を画面の座標に変換する処理
        /// </summary>
        /// <param name="imagePoint">JTrim の pixel 座標系</param>
        /// <returns>変換後の座標</returns>
        public static WinPoint ImagePoint2DisplayPoint(int imageHeight, int imageWidth, WinControls.Panel dispTarget, WinPoint imagePoint)
        {
            using (Matrix mtx = GetLocalMatrixFromImage(imageHeight, imageWidth, dispTarget))
            {
                return TransformPoint(imagePoint, mtx);
            }
        }
    }
}
