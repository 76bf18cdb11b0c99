/*
 * Keeps a queue of scanned images whose head is the current scan, held both at full size and as a
 * copy shrunk to the processing size. Recognition converts the shrunk copy to grayscale,
 * thresholds it, traces contours and keeps four-cornered outlines, once per entry in
 * Params.Recognize, collecting one RecognizedObject per entry. Each chosen outline is then warped
 * by a homography into an upright rectangle, turned in quarter steps, and passed through
 * brightness, contrast, colour and sharpness stages. SwitchActualMode must run before full-size
 * output, because every cut-out samples whatever image _CurrentIplImage holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;
using FennoTo.Properties;
using System.Threading.Tasks;
using JalsaLia.Draw;
using System.Windows.Media;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using static FennoTo.Classes.ParameterManager;
using System.ComponentModel;

namespace FennoTo.Classes {
    /// <summary>
    /// 読取画像編集器クラス
    /// </summary>
    public class ImageEditor : INotifyPropertyChanged {


        //表示用画像
        private IplImage _CurrentIplImage;
        //実寸用画像
        private IplImage _CurrentActualIplImage;
        //対象画像
        private List<ImageItem> _TargetItems;
        //自動認識範囲
        private List<RecognizedObject> _RecognizedObjectCandidates;

        //二値化反転の前回値
        private bool _LastReverseParameter;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when something is subscribed; every call site passes
        /// "TargetItems" after the queue changes.
        /// </summary>
        private void OnPropertyChanged(string name) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        //再取込パラメータ初期値保持
        private int _LastRecognitionParamIndex = -1;

        //コンストラクタ
        public ImageEditor() {
            this.InitImageEditor();
        }

        //編集器の初期化
        public void InitImageEditor() {
            // Releases both images of the last scan and clears the working image and the queue;
            // _CurrentActualIplImage keeps the released image until the next load replaces it.
            // MoveNext calls this when no further item is left.
            if (_CurrentIplImage != null) _CurrentIplImage.Dispose();
            if (_CurrentActualIplImage != null) _CurrentActualIplImage.Dispose();
            _CurrentIplImage = null;
            _TargetItems = new List<ImageItem>();
            _RecognizedObjectCandidates = new List<RecognizedObject>();
        }

        //表示画像の取得
        public BitmapSource GetCurrentDispImage() {
            // Converts the shrunk working copy, or the full-size one after SwitchActualMode, into
            // a WPF bitmap.
            return BitmapSourceConverter.ToBitmapSource(_CurrentIplImage);
        }

        //認識対象のクリア
        public void ClearRecognizedObjectCandidates() {
            // Dropping the candidates makes the next DoRecognition call run every recognition pass
            // again instead of returning at once.
            _RecognizedObjectCandidates = new List<RecognizedObject>();
        }

        //自動認識範囲
        public List<RecognizedObject> RecognizedObjectCandidates {
            get { return _RecognizedObjectCandidates; }
        }
        //画像を取得する
        public IplImage CurrentIplImage {
            private set {
                _CurrentIplImage = value;
                // Any image set through this setter also discards the candidates found on the
                // previous image, which MoveNext relies on.
                _RecognizedObjectCandidates = new List<RecognizedObject>();
            }
            get {
                return _CurrentIplImage;
            }
        }
        //対象画像
        public List<ImageItem> TargetItems {
            get { return _TargetItems; }
        }
        //対象画像　カレント
        public ImageItem CurrentItem {
            get {
                // The head of the queue is the item being edited; null when the queue is empty.
                return this._TargetItems.FirstOrDefault();
            }
        }
        //対象画像　残りチェック
        public bool IsLastItem {
            get {
                // True both when one item remains and when the queue is empty.
                return _TargetItems.Count <= 1;
            }
        }
        //再取込のパラメータインデックス
        public int LastRecognitionParamIndex {
            // Only stored here for callers; nothing in this class reads it. Starts at -1.
            get { return _LastRecognitionParamIndex;}
            set { _LastRecognitionParamIndex = value; }
        }
        //二値化反転の前回値
        public bool LastReverseParameter {
            // Only stored; recognition takes its reverse flag as an argument instead.
            get { return _LastReverseParameter; }
            set { _LastReverseParameter = value; }
        }
        //認識品を実寸返却用に切り替え
        public void SwitchActualMode(List<ExtractObject> objs,ParameterManager.ParamPaperSize page) {
            // From here on GetPerspectiveImage and GetRecognizedImage sample the full-size scan
            // instead of the shrunk copy, which is released, and CoordinateManager is pointed at
            // the same image.
            if (_CurrentIplImage != _CurrentActualIplImage) _CurrentIplImage.Dispose();
            _CurrentIplImage = _CurrentActualIplImage;
            CoordinateManager.Coordinate.SourceImage = _CurrentActualIplImage;
            objs.ForEach(x => {
                x.AdjustImagePoint();
                // The fresh ParamPaperSize is replaced at once, so every object ends up holding
                // the same page instance.
                x.PaperSize = new ParameterManager.ParamPaperSize();
                x.PaperSize = page;
            });
            
        }
        /// <summary>
        /// 画像の読み込み最初の1回
        /// </summary>
        /// <param name="items">対象画像のリスト</param>
        public void LoadImage(List<ImageItem> items) {
            lock(this._TargetItems){
                // The caller's list is copied, so later changes to it do not touch the queue.
                this._TargetItems = new List<ImageItem>(items);
            }
            // Requires at least one item: FirstOrDefault on an empty list gives null and the
            // FilePath access throws.
            this._CurrentActualIplImage = Cv.LoadImage(this._TargetItems.FirstOrDefault().FilePath);
            // The working copy is capped at Settings.Default.ProcessingImageSize on its longer
            // side; recognition and previews use it, while the full-size copy waits for
            // SwitchActualMode.
            _CurrentIplImage = GetResizeImage(_CurrentActualIplImage,Settings.Default.ProcessingImageSize);
            OnPropertyChanged("TargetItems");
        }
        /// <summary>
        /// 他読取品の追加
        /// </summary>
        /// <param name="items">対象画像</param>
        public void AddImage(List<ImageItem> items) {
            lock (this._TargetItems) {
                // An image is loaded only when the queue was empty; otherwise the new items wait
                // behind the current one.
                if (this._TargetItems == null || this._TargetItems.Count <= 0) {
                    _CurrentActualIplImage = Cv.LoadImage(items.FirstOrDefault().FilePath);
                    _CurrentIplImage = GetResizeImage(this._CurrentActualIplImage,Settings.Default.ProcessingImageSize);
                }
                this._TargetItems.AddRange(items);
                OnPropertyChanged("TargetItems");
            }
        }
        /// <summary>
        /// 次の対象品
        /// </summary>
        /// <returns>残画像の有無</returns>
        public bool MoveNext() {
            bool _ret = false;
            // With two or more items the head is dropped and the next file becomes current; with
            // one or none the whole editor is reset and false is returned.
            if (this._TargetItems.Count > 1) {
                lock (this._TargetItems) {
                    this._TargetItems.RemoveAt(0);
                }
                // The previous scan's images are released before the next file is loaded.
                this._CurrentIplImage.Dispose();
                this._CurrentActualIplImage.Dispose();
                this._CurrentActualIplImage = Cv.LoadImage(this._TargetItems[0].FilePath);
                // Goes through the property setter, which also clears the recognition candidates
                // of the previous scan.
                this.CurrentIplImage = GetResizeImage(_CurrentActualIplImage,Settings.Default.ProcessingImageSize);
                _ret = true;
            } else {
                this.InitImageEditor();
            }
            OnPropertyChanged("TargetItems");
            return _ret;
        }

        /// <summary>
        /// 認識後のBmpを出力する
        /// </summary>
        public List<Bitmap> GetRecognizedImage(List<ExtractObject> objs, ParamDpi targetDpi) {
            // Returns null when no scan is loaded.
            if (this._CurrentIplImage == null) {
                return null;
            }
            List<Bitmap> _retList = new List<Bitmap>();
            int _dpi = targetDpi.Dpi;
            foreach (ExtractObject obj in objs) {
                int _height, _width;
                // A positive target DPI with any paper size other than the first entry in
                // Params.PaperSize sizes the output from the DPI; otherwise the object's own
                // TargetHeight and TargetWidth are used.
                if (_dpi > 0 && !(obj.PaperSize.Equals(ParameterManager.Params.PaperSize[0]))) {
                    // A converted size of zero or less falls back to the matching dimension of the
                    // current image.
                    _height = obj.UpConvertHeight(_dpi) > 0 ? obj.UpConvertHeight(_dpi) : _CurrentIplImage.Height;
                    _width = obj.UpConvertWidth(_dpi) > 0 ? obj.UpConvertWidth(_dpi) : _CurrentIplImage.Width;
                } else {
                    _height = obj.TargetHeight;
                    _width = obj.TargetWidth;
                }
                // The warped image is converted to a Bitmap and then disposed, so only the Bitmap
                // outlives the loop.
                using (OpenCvSharp.IplImage _iplImage = GetPerspectiveImage(obj, _height, _width)) {
                    _retList.Add(_iplImage.ToBitmap());
                }

            }
            return _retList;
        }

        /// <summary>
        /// 回転
        /// </summary>
        public bool RotateImage(Rotate rotate) {
            // Returns false when there is nothing to rotate.
            if (this.CurrentItem == null) {
                return false;
            }
            bool _ret = this.CurrentItem.RotateImage(rotate);
            if (_ret) {
                // After the item reports success both copies are reloaded from its FilePath and
                // the working copy is shrunk again; the setter also drops the candidates found on
                // the unrotated image.
                _CurrentActualIplImage = Cv.LoadImage(this.CurrentItem.FilePath);
                this.CurrentIplImage = GetResizeImage(_CurrentActualIplImage,Settings.Default.ProcessingImageSize);
                OnPropertyChanged("TargetItems");
            }
            return _ret;
        }
        /// <summary>
        /// 切出画像を射影補正を行って取得する
        /// </summary>
        /// <param name="obj">射影変換対象</param>
        /// <returns>射影変換結果</returns>
        private OpenCvSharp.IplImage GetPerspectiveImage(ExtractObject obj, int targetH, int targetW) {
            // Vertexes must be in the order top-left, bottom-left, bottom-right, top-right to
            // match the corners in to; another order mirrors or twists the result.
            double[] from = new double[]{
                obj.Vertexes[0].X,obj.Vertexes[0].Y,
                obj.Vertexes[1].X,obj.Vertexes[1].Y,
                obj.Vertexes[2].X,obj.Vertexes[2].Y,
                obj.Vertexes[3].X,obj.Vertexes[3].Y
            };
            double[] to = new double[] { 
                0, 0,//左上
                0, targetH,//左下
                targetW, targetH,//右下
                targetW, 0//右上
            };
            // Depth and channel count follow the source image, and Math.Abs keeps the allocated
            // size positive.
            OpenCvSharp.IplImage _dDest = new OpenCvSharp.IplImage(new OpenCvSharp.CvSize(Math.Abs(targetW), Math.Abs(targetH)), this.CurrentIplImage.Depth, this.CurrentIplImage.NChannels);
            OpenCvSharp.CvMat _homography = new OpenCvSharp.CvMat(3, 3, OpenCvSharp.MatrixType.F64C1);
            OpenCvSharp.CvMat _fromMat = new OpenCvSharp.CvMat(4, 2, OpenCvSharp.MatrixType.F64C1, from);
            OpenCvSharp.CvMat _toMat = new OpenCvSharp.CvMat(4, 2, OpenCvSharp.MatrixType.F64C1, to);
            // Four point pairs fix the homography; WarpPerspective then fills _dDest with cubic
            // interpolation, so for a 400 wide, 600 high target the chosen quadrilateral becomes
            // an upright 400 by 600 image.
            Cv.FindHomography(_fromMat, _toMat, _homography);
            CurrentIplImage.WarpPerspective(_dDest, _homography, OpenCvSharp.Interpolation.Cubic);
            // A transpose followed by a flip about Y turns the image 90 degrees right, a transpose
            // with a flip about X turns it 270 degrees right, and flipping both axes gives 180
            // degrees. Any other RotateIndex leaves the image as warped.
            switch (obj.RotateIndex) {
                case 1://右90度回転
                    _dDest = _dDest.T();
                    _dDest.Flip(_dDest, OpenCvSharp.FlipMode.Y);
                    break;
                case 2://180度回転
                    _dDest.Flip(_dDest, OpenCvSharp.FlipMode.XY);
                    break;
                case 3://右270度回転
                    _dDest = _dDest.T();
                    _dDest.Flip(_dDest, OpenCvSharp.FlipMode.X);
                    break;
            }
            // Effects run in a fixed order: brightness, contrast, colour, then sharpen or blur; a
            // zero setting skips its stage.
            if (obj.Effect.Brightness != 0) {
                _dDest = GetBrightnessImage(_dDest, obj.Effect.Brightness);
            }
            if (obj.Effect.Contrast != 0) {
                _dDest = GetContrastAdjustmentImage(_dDest, obj.Effect.Contrast);
            }
            // A colour whose Name is "0" skips the colour stage.
            if (!obj.Effect.EffectColor.Name.Equals("0")) {
                _dDest = GetColorEffectedImage(_dDest, obj.Effect.EffectColor);
            }
            // Positive Focus sharpens with a kernel, negative Focus blurs with a Gaussian, and
            // zero does neither.
            if (obj.Effect.Focus > 0) {
                _dDest = GetUnsharpMaskingImage(_dDest, obj.Effect.Focus);
            } else if (obj.Effect.Focus < 0) {
                _dDest = GetGaussianFilterImage(_dDest, obj.Effect.Focus);
            }
            return _dDest;
        }

        /// <summary>
        /// 射影補正画像
        /// </summary>
        /// <param name="obj">射影変換対象</param>
        /// <param name="targetH">出力高さ</param>
        /// <param name="targetW">出力幅</param>
        /// <returns>射影変換結果</returns>
        public ImageSource GetPerspectiveDispImage(ExtractObject obj, int targetH, int targetW) {
            // The preview is converted to a WPF source before the native image is disposed.
            using (OpenCvSharp.IplImage _iplImage = GetPerspectiveImage(obj, targetH, targetW)) {
                return _iplImage.ToBitmapSource();
            }
        }
        /// <summary>
        /// 指定パラメータの輪郭抽出
        /// </summary>
        /// <param name="param">パラメータ</param>
        /// <returns>認識した輪郭一覧</returns>
        public RecognizedObject GetRecognizedObjects(ParameterManager.ParamRecognize param, bool reverse) {
            IplImage _reImage;
            // Runs one recognition pass synchronously on the current working image; the thumbnail
            // it also makes is not needed here and is disposed at once.
            List<List<System.Windows.Point>> _conts = GetRecognizedPoints(param.Threshold, param.AjustedAccuracy, reverse,  out _reImage);
            _reImage.Dispose();
            return new RecognizedObject { DrawObjects = this.MakeDrawObjects(_conts) };

        }
        /// <summary>
        /// 設定値に従った認識の実行
        /// </summary>
        public async void DoRecognition(Window owner, bool reverse, Action completeCallback, Action<int, int> progressCallback) {
            #region 認識対象

            //全認識処理結果
            if (this.RecognizedObjectCandidates.Count > 0) {
                // Candidates already found for this image are reused, so the callback runs at once
                // and no pass is repeated.
                completeCallback(); 
                return;
            }
            #region 認識処理
            // The passes run on a pool thread and the method returns straight away; nothing awaits
            // the task. Their candidates go only to the list this run started with.
            List<RecognizedObject> _candidates = this._RecognizedObjectCandidates;
            Task.Run(()=> {
                int _i = 0, _total = Params.Recognize.Count;
                bool _abort = false;
                foreach (var item in Params.Recognize) {
                    if (_abort) break;
                    IplImage _bmp;
                    // Contour finding runs off the UI thread; building the candidate and adding it
                    // to the list happen inside Dispatcher.Invoke, which blocks this loop until
                    // the UI thread has done them.
                    var conts = this.GetRecognizedPoints(item.Threshold, item.AjustedAccuracy, reverse, out _bmp);
                    owner.Dispatcher.Invoke(new Action(() => {
                        // If the editor was reset, moved to the next item, rotated or cleared its
                        // candidates meanwhile, this pass's result is dropped and no progress is
                        // reported.
                        if (this._CurrentIplImage == null || this._RecognizedObjectCandidates != _candidates) {
                            return;
                        }

                        RecognizedObject candidate = new RecognizedObject();
                        candidate.OriginalImageHeight = this._CurrentIplImage.Height;
                        candidate.OriginalImageWidth = this._CurrentIplImage.Width;
                        using (IplImage _thumbnail = GetResizeImage(_bmp, 180)) {
                            candidate.Image = _thumbnail.ToBitmapSource();
                        }
                        candidate.Caption = item.Caption;
                        candidate.DrawObjects = this.MakeDrawObjects(conts);
                        this._RecognizedObjectCandidates.Add(candidate);

                        // A disabled owner window stops the loop before the next pass; otherwise
                        // progress is reported as passes done out of Params.Recognize.Count, for
                        // example 2 of 5.
                        if (owner.IsEnabled) {
                            progressCallback(++_i, _total);
                        } else {
                            _abort = true;
                        }
                    }));
                    if (_bmp != null) _bmp.Dispose();
                }
                owner.Dispatcher.Invoke(new Action(() => {
                    // The completion callback fires while the owner window is shown, also behind
                    // another application's window, and not once it is closed.
                    if (owner.IsVisible) {
                        completeCallback(); 
                    }
                }));
            });
            #endregion
            #endregion

        }


        /// <summary>
        /// 輪郭抽出
        /// </summary>
        /// <param name="threshold">二値化パラメータ</param>
        /// <param name="accuracy">輪郭抽出パラメータ</param>
        /// <returns></returns>
        private List<List<System.Windows.Point>> GetRecognizedPoints(int threshold, int accuracy, bool reverse, out IplImage resultImage) {
            List<List<System.Windows.Point>> _ret = new List<List<System.Windows.Point>>();
            resultImage = null;
            IplImage _bmp = new IplImage();
            try {
                // Grayscale, threshold and contour stages each feed the next; a failure anywhere
                // is swallowed, leaving resultImage null and the contour list empty or partial.
                _bmp = GetGrayImage(this._CurrentIplImage);
                _bmp = GetBinarizeImage(_bmp, threshold, reverse);
                // The binary image is released once its contours are traced.
                using (IplImage _binary = _bmp) {
                    _bmp = GetExtractOutline(this._CurrentIplImage, _binary, accuracy, out _ret);
                }
                // The thumbnail is capped at 180 pixels on its longer side.
                resultImage = GetResizeImage(_bmp, 180);
            } catch {
                //エラーは無視
            } finally{
                // Disposes the clone that GetExtractOutline returned, after the thumbnail has been
                // made from it.
                _bmp.Dispose();
            }
            
            return _ret;
        }

        /// <summary>
        /// グレースケール化
        /// </summary>
        private IplImage GetGrayImage(IplImage src) {
            IplImage _dest = new IplImage(src.Size, OpenCvSharp.BitDepth.U8, 1);
            try {
                // The source is read as three-channel BGR; if the conversion throws, null is
                // returned instead of the gray image.
                src.CvtColor(_dest, OpenCvSharp.ColorConversion.BgrToGray);
            } catch {
                _dest = null;
            }
            return _dest;
        }

        /// <summary>
        /// 二値化イメージの作成
        /// </summary>
        /// <param name="src">元画像</param>
        /// <param name="threshold">閾値</param>
        /// <param name="reverse">反転するか</param>
        private IplImage GetBinarizeImage(IplImage src, int threshold, bool reverse) {
            IplImage _dest = new IplImage(src.Size, BitDepth.U8, 1);
            try {
                // _dest now refers to src (its own buffer is released), so the threshold and
                // optional inversion overwrite the input in place and that same image is returned.
                _dest.Dispose();
                _dest = src;
                // Levels above threshold become 255 and the rest 0: with threshold 128, a level of
                // 129 turns white and 128 turns black. reverse then swaps white and black.
                _dest.Threshold(_dest, threshold, 255, ThresholdType.Binary);
                if (reverse) {
                    _dest.Not(_dest);
                }
            } catch {
                _dest = null;
            }
            return _dest;
        }
        /// <summary>
        /// Traces contours of the binary image, simplifies each with Douglas-Peucker using param as
        /// the tolerance in pixels, and keeps those left with exactly four corners enclosing more
        /// than 10000 square pixels. The returned image is an unmarked clone of original.
        /// </summary>
        private IplImage GetExtractOutline(IplImage original, IplImage src, int param,
            out List<List<System.Windows.Point>> outLineContours) {
            outLineContours = new List<List<System.Windows.Point>>();
            IplImage _dest = original.Clone();
            try {
                CvSeq<CvPoint> _contours;
                using (CvMemStorage _storage = new CvMemStorage()) {
                    src.FindContours(_storage, out _contours, CvContour.SizeOf, ContourRetrieval.Tree, ContourChain.ApproxSimple);
                    CvSeq<CvPoint> _contoursDp = _contours.ApproxPoly(CvContour.SizeOf, _storage, ApproxPolyMethod.DP, param, true);
                    // HNext walks only the outermost contours of the tree, so quadrilaterals
                    // nested inside another contour are not visited.
                    for (CvSeq<CvPoint> i = _contoursDp; i != null; i = i.HNext) {
                        // The area limit is measured in pixels of the shrunk working image, so the
                        // smallest item accepted depends on ProcessingImageSize.
                        if (i.Total == 4 && Math.Abs(i.ContourArea()) > 10000) {
                            List<System.Windows.Point> _points = new List<System.Windows.Point>();
                            outLineContours.Add(_points);
                            for (int j = 0; j < i.Total; j++) {
                                _points.Add(new System.Windows.Point(i[j].Value.X, i[j].Value.Y));
                            }
                        }
                    }
                }
            } catch {
                //エラーは無視
            }
            return _dest;
        }

        /// <summary>
        /// 縮小した画像を取得する
        /// </summary>
        /// <param name="src">元画像</param>
        /// <param name="inSize">縮小サイズ(長辺)</param>
        /// <returns>縮小した画像</returns>
        private IplImage GetResizeImage(IplImage src, int inSize) {
            // Scales so the longer side equals inSize without ever enlarging: 3000 wide by 2000
            // high with inSize 1000 gives 1000 by 666, truncated. An inSize of 0 or less gives a
            // same-size copy.
            IplImage _dDest;
            int _size = inSize;
            if (_size <= 0) {
                _dDest = new IplImage(src.Width, src.Height, src.Depth, src.NChannels);
            } else if (src.Height > src.Width) {
                if (_size > src.Height) _size = src.Height;
                int _width = (int)(1.0 * _size * src.Width / src.Height);
                _dDest = new IplImage(_width, _size, src.Depth, src.NChannels);
            } else {
                if (_size > src.Width) _size = src.Width;
                int _height = (int)(1.0 * _size * src.Height / src.Width);
                _dDest = new IplImage(_size, _height, src.Depth, src.NChannels);
            }
            src.Resize(_dDest);
            return _dDest;
        }
        /// <summary>
        /// 座標群配列を描写オブジェクトに変換する
        /// </summary>
        /// <param name="conts">座標群配列</param>
        /// <returns>描写オブジェクト配列</returns>
        private List<DrawObject> MakeDrawObjects(List<List<System.Windows.Point>> conts) {
            List<DrawObject> _ret = new List<DrawObject>();
            foreach (List<System.Windows.Point> i in conts) {
                // Each four-point outline becomes one DrawObject, in the same order.
                _ret.Add(new DrawObject(i));
            }
            return _ret;
        }

        /// <summary>
        /// 明るさ
        /// </summary>
        private IplImage GetBrightnessImage(IplImage src, double param) {
            IplImage _dest = new IplImage(src.Size, src.Depth, src.NChannels);
            // The lookup table adds param to every level and clamps: param 30 maps 240 to 255 and
            // 10 to 40. The same table applies to every channel.
            byte[] _lut = new byte[256];
            for (int i = 0; i < 256; i++) {
                double _v = i + param;
                _lut[i] = AjustScale(_v);
            }
            src.LUT(_dest, _lut);
            return _dest;
        }

        /// <summary>
        /// コントラスト調整
        /// </summary>
        private IplImage GetContrastAdjustmentImage(IplImage src, double param) {
            IplImage _dest = new IplImage(src.Size, src.Depth, src.NChannels);
            byte[] _lut = new byte[256];
            // The slope is squared: param 20 gives 1.44, so level 0 maps to -56 and clamps to 0,
            // 128 stays 128, and 255 clamps to 255. param -100 gives slope 0 and flattens every
            // level to 128.
            double _tmp = (100.0 + param) / 100.0;
            _tmp *= _tmp;
            for (int i = 0; i < 256; i++) {
                double _v = (((i / 255.0) - 0.5) * _tmp + 0.5) * 255;
                _lut[i] = AjustScale(_v);
            }
            src.LUT(_dest, _lut);
            return _dest;
        }

        /// <summary>
        /// シャープ化
        /// </summary>
        private IplImage GetUnsharpMaskingImage(IplImage src, float param) {
            IplImage _dest = new IplImage(src.Size, src.Depth, src.NChannels);
            // Strength is clamped to 0..5 and the kernel weights sum to 1, so flat areas keep
            // their level; strength 4.5 gives a centre of 5 and neighbours of -0.5.
            float  _sharpness = param < 0 ? 0 : param > 5 ? 5 : param;
            float[] SHARP4_DATA = { 
                -_sharpness / 9, -_sharpness / 9, -_sharpness / 9,
                -_sharpness / 9, 1 + 8 * _sharpness / 9, -_sharpness / 9,
                -_sharpness / 9, -_sharpness / 9, -_sharpness / 9 };
            CvMat _param = new CvMat(3, 3, MatrixType.F32C1, SHARP4_DATA);
            src.Filter2D(_dest, _param);
            return _dest;
        }

        /// <summary>
        /// ガウシアンフィルタ
        /// </summary>
        private IplImage GetGaussianFilterImage(IplImage src, int param) {
            IplImage _dest = new IplImage(src.Size, src.Depth, src.NChannels);
            // Blur strength is the magnitude of Focus, capped at 5, turned into an odd kernel
            // width with a sigma of 2: -2 gives 5 and -8 gives 11.
            int _sharpness = Math.Abs(param);
            _sharpness = _sharpness < 0 ? 0 : _sharpness > 5 ? 5: _sharpness;
            _sharpness = Math.Abs(_sharpness)*2+1;
            src.Smooth(_dest, SmoothType.Gaussian, _sharpness, 0, 2, 0);
            return _dest;
        }
        private IplImage GetColorEffectedImage(IplImage src, System.Drawing.Color param) {
            // A colour named "ff000000" bypasses the tint and returns a single-channel grayscale
            // image.
            if (param.Name.Equals("ff000000")) {
                return GetGrayImage(src);
            }
            IplImage _dest = new IplImage(src.Size, src.Depth, src.NChannels);
            // Channels come in OpenCV's blue, green, red order; each is scaled by the matching
            // colour component over 255, so R 128 maps a red level of 200 to 100, and the three
            // are then merged back.
            var _channels = src.Split();
            byte[] _lutB = new byte[256];
            byte[] _lutG = new byte[256];
            byte[] _lutR = new byte[256];
            for (int i = 0; i < 256; i++) {
                _lutB[i] = AjustScale( i * ((1.0 * param.B) / 255.0));
                _lutG[i] = AjustScale( i * ((1.0 * param.G) / 255.0));
                _lutR[i] = AjustScale( i * ((1.0 * param.R) / 255.0));
            }
            _channels[0].LUT(_channels[0], _lutB);
            _channels[1].LUT(_channels[1], _lutG);
            _channels[2].LUT(_channels[2], _lutR);
            _dest.Merge(_channels[0], _channels[1], _channels[2], null);
            return _dest;
        }
        /// <summary>
        /// Clamps to 0..255 and rounds with Math.Round's default, which sends halves to the even
        /// neighbour: 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        private Byte AjustScale(double src) {
            Byte _ret;
            double _tmp = src;
            if (src < 0) {
                _tmp = 0;
            } else if (src > 255) {
                _tmp = 255;
            }
            _ret = (byte)System.Math.Round(_tmp);
            return _ret;
        }
    }


}
