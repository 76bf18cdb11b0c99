/*
 * Extends a drawn region with output settings: a paper size, a scale ratio, an effect and a
 * rotation step. Setting PaperSize keeps the region's longer side as the target and derives the
 * other side from the paper's aspect ratio. It also stores the paper dimensions, oriented to match
 * the region, for conversion to pixels at a given dpi. The setter reads the base class's Actual
 * sizes, so the corners must be final before a paper size is set.
 */
namespace FennoTo.Classes
{
    using JalsaLia.Draw;
    using System.Collections.Generic;
    using System.Windows;

    public class ExtractObject : DrawObject
    {
        #region Param

        private ParameterManager.ParamPaperSize _PaperSize;
        private int _TargetHeight;
        private int _TargetWidth;
        private int _UpConvertHeight;
        private int _UpConvertWidth;
        private int _RotateIndex;
        private double _Ratio = 1;
        #endregion

        #region Constructor

        public ExtractObject()
        {
            // The default effect key from the settings must exist in
            // ParameterManager.Params.Effect.
            Effect = ParameterManager.Params.Effect[Properties.Settings.Default.DefaultEffect];
        }

        public ExtractObject(List<Point> points)
            : base(points)
        {
            Effect = ParameterManager.Params.Effect[Properties.Settings.Default.DefaultEffect];
        }

        #endregion

        public ExtractObject Clone()
        {
            // MemberwiseClone is shallow: the copy shares the base polygons and handle list, so
            // moving one moves the other.
            return (ExtractObject)this.MemberwiseClone();
        }

        #region Property

        /// <summary>
        /// 用紙サイズ
        /// </summary>
        public ParameterManager.ParamPaperSize PaperSize
        {
            get { return _PaperSize; }

            set
            {
                // Runs only for a different paper size; setting the same one again keeps the
                // earlier targets even if the region has changed.
                if (_PaperSize != value)
                {
                    _PaperSize = value;

                    // A paper with a non-positive area clears the conversion size and targets the
                    // region's own size.
                    if (value.Width * value.Height <= 0)
                    {
                        _UpConvertHeight = 0;
                        _UpConvertWidth = 0;
                        _TargetHeight = this.ActualHeight;
                        _TargetWidth = this.ActualWidth;
                        return;
                    }

                    // Paper dimensions are swapped when their orientation differs from the
                    // region's, judged by height against the narrower width.
                    if ((value.Height > value.Width) == (this.ActualHeight > this.ActualWidthSmall))
                    {
                        _UpConvertHeight = (int)value.Height;
                        _UpConvertWidth = (int)value.Width;
                    }
                    else
                    {
                        _UpConvertHeight = (int)value.Width;
                        _UpConvertWidth = (int)value.Height;
                    }

                    if (value.AspectRatio > 1)
                    {
                        // Keeps the region's longer side. With height 1000, narrower width 700 and
                        // AspectRatio 1.414, TargetHeight is 1000 and TargetWidth is (int)(1000 /
                        // 1.414) = 707.
                        if (this.ActualHeight > this.ActualWidthSmall)
                        {
                            _TargetHeight = this.ActualHeight;
                            _TargetWidth = (int)(_TargetHeight / value.AspectRatio);
                        }
                        else
                        {
                            _TargetWidth = this.ActualWidth;
                            _TargetHeight = (int)(_TargetWidth / value.AspectRatio);
                        }
                    }
                    else
                    {
                        if (this.ActualHeight > this.ActualWidthSmall)
                        {
                            _TargetHeight = this.ActualHeight;
                            _TargetWidth = (int)(_TargetHeight * value.AspectRatio);
                        }
                        else
                        {
                            _TargetWidth = this.ActualWidth;
                            _TargetHeight = (int)(_TargetWidth * value.AspectRatio);
                        }
                    }
                }
            }
        }

        public double Ratio
        {
            get { return _Ratio; }

            set
            {
                _Ratio = value;

                // Resets the paper size to the first entry without recomputing targets, so the
                // targets from the last paper size set remain.
                _PaperSize = ParameterManager.Params.PaperSize[0];
            }
        }

        /// <summary>
        /// エフェクト
        /// </summary>
        public ParameterManager.ParamEffect Effect { set; get; }

        #endregion

        /// <summary>
        /// 変換先の画像高さ
        /// </summary>
        /// <param name="dpi"></param>
        /// <returns></returns>
        public int UpConvertHeight(int dpi)
        {
            // Treats the stored size as millimetres: 210 at 300 dpi gives (int)(210 / 25.4 * 300)
            // = 2480.
            return (int)(_UpConvertHeight / 25.4 * dpi);
        }

        /// <summary>
        /// 変換先の画像幅
        /// </summary>
        /// <param name="dpi"></param>
        /// <returns></returns>
        public int UpConvertWidth(int dpi)
        {
            return (int)(_UpConvertWidth / 25.4 * dpi);
        }

        /// <summary>
        /// ターゲットの画像高さ
        /// </summary>
        public int TargetHeight
        {
            get
            {
                // Zero means no paper size has been applied, so the region's own height is
                // returned unscaled.
                if (_TargetHeight == 0)
                {
                    return this.ActualHeight;
                }
                return (int)(_TargetHeight * _Ratio);
            }
        }

        /// <summary>
        /// ターゲットの画像幅
        /// </summary>
        public int TargetWidth
        {
            get
            {
                if (_TargetWidth == 0)
                {
                    return this.ActualWidth;
                }
                return _TargetWidth;
            }
        }

        /// <summary>
        /// 回転
        /// </summary>
        public int RotateIndex
        {
            // Stays within 0 to 3 for non-negative input; the C# remainder keeps the sign, so -1
            // stays -1.
            set { _RotateIndex = value % 4; }
            get { return _RotateIndex; }
        }
    }
}
