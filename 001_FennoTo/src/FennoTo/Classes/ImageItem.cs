/*
 * Represents one image file on disk together with a JPEG thumbnail kept in a separate folder under
 * the image's base name. The two-argument constructor writes that thumbnail and reads the image's
 * date into _InfoDatetime. RotateImage rewrites the source file in place, then rebuilds the
 * thumbnail without touching the date. ExportFileName and ImageForGroupPreview derive a saveable
 * file name and a preview image from the same state.
 */
using System;
using System.IO;
using JalsaLia;

namespace FennoTo.Classes
{
    /// <summary>
    /// 画像クラスです
    /// </summary>
    public class ImageItem : SCSItem
    {
        #region メンバー変数

        /// <summary>
        /// オリジナル画像のパスです
        /// </summary>
        private string _FilePath;

        /// <summary>
        /// 画像ファイルを修正されているかどうか
        /// </summary>
        private bool _ModifySource;

        #endregion

        #region コンストラクタ

        public ImageItem()
            : base()
        {
        }

        /// <summary>
        /// ロード用
        /// </summary>
        /// <param name="file">画像ファイル名（フルパス）</param>
        /// <param name="thumbpath">サムネイル用名（フルパス）</param>
        public ImageItem(string file, string thumbpath)
        {
            _FilePath = file;
            // The thumbnail path has no extension of its own: photo.png with thumbnail folder T
            // becomes T\photo, and it holds JPEG data.
            _ThumbnailFilePath = Path.Combine(thumbpath, Path.GetFileNameWithoutExtension(_FilePath));
            CreateThumbnailImage(_FilePath, _ThumbnailFilePath, true);
        }

        /// <summary>
        /// サムネイル画像を生成する
        /// </summary>
        /// <param name="filepath">画像ファイル（フルパス）</param>
        /// <param name="thumbpath">サムネイル用名（フルパス）</param>
        /// <param name="withInfoDatatimeUpdate">情報日時を更新する必要があるかどうか</param>
        private void CreateThumbnailImage(string filepath, string thumbpath, bool withInfoDatatimeUpdate = true)
        {
            // The shorter side becomes 120 and the longer side keeps the aspect ratio. For
            // example, 4000×3000 gives 160×120, and 3000×4000 gives 120×160.
            int iWithMin = 120;
            using (FileStream reader = System.IO.File.OpenRead(_FilePath))
            {
                // The two false arguments turn off embedded colour management and image-data
                // validation for this load.
                using (var pic = System.Drawing.Image.FromStream(reader, false, false))
                {
                    // サムネイル画像の作成
                    int iWidth = 0;
                    int iHeight = 0;
                    if (pic.Height > pic.Width)
                    {
                        iWidth = iWithMin;
                        iHeight = (int)(iWithMin * ((double)pic.Height / (double)pic.Width));
                    }
                    else
                    {
                        iWidth = (int)(iWithMin * ((double)pic.Width / (double)pic.Height));
                        iHeight = iWithMin;
                    }
                    // The abort callback that GetThumbnailImage requires always returns false. The
                    // result is saved as JPEG whatever the source format.
                    using (System.Drawing.Image thumb = pic.GetThumbnailImage(
                        iWidth, iHeight, () => false, IntPtr.Zero))
                    {
                        thumb.Save(thumbpath, System.Drawing.Imaging.ImageFormat.Jpeg);
                        if (withInfoDatatimeUpdate)
                        {
                            try
                            {
                                // GetPropertyItem throws when the image has no property 36867, so
                                // that case lands in the catch and falls back to the file's
                                // creation date.
                                System.Drawing.Imaging.PropertyItem item = pic.GetPropertyItem(36867);
                                if (item != null)
                                {
                                    // In the first 11 bytes each ':' is replaced by '/', and the
                                    // next 8 bytes are appended unchanged. The string is parsed
                                    // with DateTime.Now passed as the default, then stored in
                                    // year-month-day form.
                                    _InfoDatetime = (System.Text.Encoding.ASCII.GetString(item.Value, 0, 11).Replace(':', '/') + System.Text.Encoding.ASCII.GetString(item.Value, 11, 8)).ToDateTimeDef(DateTime.Now).ToString("yyyy年MM月dd日");
                                }
                            }
                            catch
                            {
                                _InfoDatetime = File.GetCreationTime(filepath).ToString("yyyy年MM月dd日");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 画像ファイルを回転させます
        /// </summary>
        /// <param name="rotate">回転の向き</param>
        /// <returns>回転の成否</returns>
        public bool RotateImage(Rotate rotate)
        {
            // Returns false only when reading, rotating or saving the source throws. A failed
            // thumbnail rebuild further down is swallowed and doesn't change the result.
            bool result = true;
            System.Drawing.Bitmap image = null;
            try
            {
                try
                {
                    // GDI+ reads the image from its stream until it is saved, so the stream stays
                    // open past Save; it holds the file's bytes, so the file itself is free to be
                    // overwritten.
                    using (MemoryStream reader = new MemoryStream(File.ReadAllBytes(FilePath)))
                    {

                        image = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(reader);
                        // Any Rotate value other than Rotate90 and Rotate270 leaves the picture
                        // unrotated, yet the file is still re-saved and its thumbnail rebuilt.
                        System.Drawing.RotateFlipType type = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                        switch (rotate)
                        {
                            case Rotate.Rotate90:
                                type = System.Drawing.RotateFlipType.Rotate90FlipNone;
                                break;
                            case Rotate.Rotate270:
                                type = System.Drawing.RotateFlipType.Rotate270FlipNone;
                                break;
                        }
                        image.RotateFlip(type);
                        image.Save(FilePath);
                    }
                }
                catch
                {
                    result = false;
                }
            }
            finally
            {
                // Disposing in finally releases the bitmap even when RotateFlip or Save throws.
                if (image != null)
                {
                    image.Dispose();
                }
            }

            // サムネイル画像も回転
            if (result)
            {
                try
                {
                    // サムネイル画像の作成
                    File.Delete(_ThumbnailFilePath);
                    // The old thumbnail is deleted first, then rebuilt from the rotated file.
                    // Passing false for withInfoDatatimeUpdate keeps the stored date;
                    // ThumbnailImageChanged is called afterwards.
                    CreateThumbnailImage(_FilePath, _ThumbnailFilePath, false);
                    // サムネイルの変更通知
                    ThumbnailImageChanged();
                }
                catch { /*なにもしない*/ }
            }
            return result;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// オリジナル画像のパスです
        /// </summary>
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }

        /// <summary>
        /// エクスポート時のファイル名を取得します。
        /// </summary>
        public string ExportFileName
        {
            get
            {
                // Uses Title plus the source's extension when Title is not empty, otherwise the
                // source file name. It then replaces the nine characters Windows forbids in file
                // names with full-width look-alikes; e.g. Title "a:b" with photo.jpg gives
                // "a：b.jpg".
                var result = (Title != "" ? Title + Path.GetExtension(_FilePath) : Path.GetFileName(_FilePath))
                    .Replace('/', '／').Replace('\\', '￥').Replace('<', '＜')
                    .Replace('>', '＞').Replace('*', '＊').Replace(':', '：')
                    .Replace('|', '｜').Replace('?', '？').Replace('"', '”');
                return result;
            }
        }

        /// <summary>
        /// 画像ファイルを修正されているかどうか
        /// </summary>
        public bool ModifySource
        {
            get { return _ModifySource; }
            set { _ModifySource = value; }
        }

        /// <summary>
        /// プレビュー/サムネイル画像を取得します
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ImageForGroupPreview
        {
            get
            {
                System.Windows.Media.Imaging.BitmapImage result = null;
                // Protected images preview as the fixed Protected resource. Others load the
                // thumbnail file through an absolute Uri built from _ThumbnailFilePath.
                if (Protected)
                {
                    result = new System.Windows.Media.Imaging.BitmapImage(
                        new Uri("../Resources/Protected.png",
                        UriKind.Relative));
                }
                else
                {
                    result = new System.Windows.Media.Imaging.BitmapImage(new Uri(_ThumbnailFilePath));
                }
                return result;
            }
        }
        #endregion
    }
}
