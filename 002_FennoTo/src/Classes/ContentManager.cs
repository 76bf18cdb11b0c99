/*
 * Keeps one shared store of media items (image, movie, sound) fetched from the currently connected
 * server. It drives list retrieval, thumbnail loading, downloads, uploads and preview windows
 * against that store, and reports progress and flags to a WPF view through property-change
 * notifications. Every request builds a query URL from ConnectionManager's current connection URL
 * and escaped password, and runs asynchronously through WebClient, continuing in completion
 * handlers. Batch downloads and uploads handle one item at a time: each completion handler starts
 * the next index by calling the same method again and moves the total progress bar, while per-file
 * progress feeds the file progress bar. DownloadContent is the shared path both for saving a
 * download and for filling the cache file that image and media previews then read. Abort flags are
 * read inside progress handlers, so a cancellation takes effect on the next progress event.
 */
using JalsaLia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Drawing.Imaging;
using FennoTo.DataItem;
using FennoTo.Controls;

namespace FennoTo.Classes
{
    /// <summary>
    /// Singleton reached through Content; the private constructor leaves that property as the only
    /// way to get an instance.
    /// </summary>
    public class ContentManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Kind of media; Non means no kind chosen and is what GetContentKind returns for an
        /// unlisted extension. The enum name is also sent as the kind query value, e.g. Image
        /// becomes kind=Image.
        /// </summary>
        public enum ContentKind
        {
            Non = 0,
            [EnumLabel("写真")]
            Image,
            [EnumLabel("動画")]
            Movie,
            [EnumLabel("音声")]
            Sound,
        }

        /// <summary>
        /// Values of the orientation property read in OptimizeOrientation; they are compared
        /// against the raw stored number, so they must keep their assigned values.
        /// </summary>
        private enum ExifOrientation
        {
            /// <summary>水平</summary>
            Horizontal_Normal = 1,
            /// <summary>水平・左右反転</summary>
            Mirror_Horizontal = 2,
            /// <summary>水平・180°回転</summary>
            Rotate_180 = 3,
            /// <summary>水平・上下反転</summary>
            Mirror_Vertical = 4,
            /// <summary>水平・左右反転・270°回転</summary>
            Mirror_Horizontal_Rotate_270 = 5,
            /// <summary>水平・90°回転</summary>
            Rotate_90 = 6,
            /// <summary>水平・左右反転・90°回転</summary>
            Mirror_Horizontal_Rotate_90 = 7,
            /// <summary>水平・270°回転</summary>
            Rotate_270 = 8,
        }

        /// <summary>
        /// Created lazily by the Content getter.
        /// </summary>
        static ContentManager _Instance;

        /// <summary>
        /// Backs Uploading; true while a single file's upload request is in flight.
        /// </summary>
        bool _Uploading;

        /// <summary>
        /// Key into the per-kind dictionaries below; Non until a list is requested or CurrentKind
        /// is set.
        /// </summary>
        ContentKind _CurrentKind;

        /// <summary>
        /// Item lists per kind, filled and merged by GetContentList and replaced by InitContent.
        /// </summary>
        Dictionary<ContentKind, List<ContentItem>> _ContentItems = new Dictionary<ContentKind, List<ContentItem>>();

        /// <summary>
        /// Output folder per kind; an entry must exist for CurrentKind before the DownloadFilePath
        /// getter is read.
        /// </summary>
        Dictionary<ContentKind, string> _DownloadFilePath = new Dictionary<ContentKind, string>();

        Dictionary<ContentKind, bool> _ContentInfoLoading = new Dictionary<ContentKind, bool>();

        int _ThumbnailSize = 150;

        bool _SelectMode = true;

        /// <summary>
        /// Range and value for the overall bar; DoUpload and DoDownload set the maximum to the
        /// number of files and the value to the count finished.
        /// </summary>
        double _Minimum_PrgTotal = 0;

        double _Maximum_PrgTotal = 100;

        double _Value_PrgTotal = 0;

        /// <summary>
        /// Range and value for the current file's bar, in bytes during a transfer.
        /// </summary>
        double _Minimum_PrgFile = 0;

        double _Maximum_PrgFile = 100;

        double _Value_PrgFile = 0;

        /// <summary>
        /// Set by AbortDownload; cleared at the start of each DownloadContent and of a batch at
        /// index 0, and checked on each progress event and between batch items.
        /// </summary>
        bool _AbortDownload = false;

        /// <summary>
        /// Set by AbortUpload and cleared when DoUpload starts at index 0.
        /// </summary>
        bool _AbortUpload = false;

        /// <summary>
        /// One-shot flag read through WithoutMessage, which clears it on every read.
        /// </summary>
        bool _WithoutMessage = false;

        /// <summary>
        /// Open preview windows; each one removes itself when closed, see SetPreviewWindow.
        /// </summary>
        List<Window> _PreviewWindows = new List<Window>();

        private ContentManager() { }

        #region INotifyPropertyChanged メンバ
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged synchronously on the caller's thread; every notifying setter
        /// below goes through here.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion


        #region プロパティ

        /// <summary>
        /// コンテンツマネージャー
        /// </summary>
        public static ContentManager Content
        {
            // Creates the instance on first access and hands back the same one on every later
            // access.
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ContentManager();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// コンテンツ情報を初期化する
        /// </summary>
        public void InitContent()
        {
            // Clears the current kind and all per-kind state so a new connection starts empty;
            // progress values, flags and the thumbnail size keep their values.
            _CurrentKind = ContentKind.Non;
            _ContentItems = new Dictionary<ContentKind, List<ContentItem>>();
            _DownloadFilePath = new Dictionary<ContentKind, string>();
            _ContentInfoLoading = new Dictionary<ContentKind, bool>();
        }

        /// <summary>
        /// コンテンツ情報
        /// </summary>
        public Dictionary<ContentKind, List<ContentItem>> ContentItems { get { return _ContentItems; } }

        /// <summary>
        /// サムネイルサイズ
        /// </summary>
        public int ThumbnailSize
        {
            get { return _ThumbnailSize; }
            set
            {
                _ThumbnailSize = value;
                OnPropertyChanged("ThumbnailSize");
            }
        }

        /// <summary>
        /// 選択モード
        /// </summary>
        public bool SelectMode
        {
            get { return _SelectMode; }
            set
            {
                _SelectMode = value;
                OnPropertyChanged("SelectMode");
                // CheckBoxVisibility is derived from SelectMode, so its change is raised as well.
                OnPropertyChanged("CheckBoxVisibility");
                // Changing the mode clears every selection in the current kind's list; with Non
                // there is no list to clear.
                if (_CurrentKind != ContentKind.Non)
                {
                    CurrentContent.ForEach(item => { item.Selected = false; });
                }
            }
        }

        /// <summary>
        /// アップロード中フラグ
        /// </summary>
        public bool Uploading
        {
            get { return _Uploading; }
            set
            {
                _Uploading = value;
                OnPropertyChanged("Uploading");
            }
        }

        /// <summary>
        /// ダウンロード可能フラグ
        /// </summary>
        public bool Downloadable
        {
            get
            {
                // True only when the current kind has at least one selected item; with Non, or
                // before any list has been loaded, it stays false.
                bool ret = false;
                if (_CurrentKind != ContentKind.Non)
                {
                    if ((from x in CurrentContent where x.Selected select x).Any()) ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// チェックボックスの表示状態
        /// </summary>
        public Visibility CheckBoxVisibility
        {
            get
            {
                if (!_SelectMode) return Visibility.Hidden;
                else return Visibility.Visible;
            }
        }

        /// <summary>
        /// 現状選択されているコンテンツの種類
        /// </summary>
        public ContentKind CurrentKind
        {
            get { return _CurrentKind; }
            set
            {
                _CurrentKind = value;
                // The chosen kind is also written to the default-content setting; this setter does
                // not call Save.
                FennoTo.Properties.Settings.Default.DefaultContent = (int)_CurrentKind;
            }
        }

        /// <summary>
        /// 現状選択されているコンテンツの種類に応じたコンテンツ情報（一覧の取得前は空）
        /// </summary>
        public List<ContentItem> CurrentContent { get { return _ContentItems.ContainsKey(CurrentKind) ? _ContentItems[CurrentKind] : new List<ContentItem>(); } }

        /// <summary>
        /// ダウンロードファイルパス
        /// </summary>
        public string DownloadFilePath
        {
            // Throws KeyNotFoundException when no path has been stored for CurrentKind;
            // GetContentList adds an empty entry, and the setter adds one if it is missing.
            get { return _DownloadFilePath[CurrentKind]; }
            set
            {
                // Adds the key first so the assignment also works before any list was fetched for
                // this kind.
                if (!_DownloadFilePath.ContainsKey(CurrentKind)) _DownloadFilePath.Add(CurrentKind, "");
                _DownloadFilePath[CurrentKind] = value;
            }
        }

        /// <summary>プログレスバー(トータル)最小値</summary>
        public double Minimum_PrgTotal
        {
            get { return _Minimum_PrgTotal; }
            set
            {
                _Minimum_PrgTotal = value;
                OnPropertyChanged("Minimum_PrgTotal");
            }
        }

        /// <summary>プログレスバー(トータル)最大値</summary>
        public double Maximum_PrgTotal
        {
            get { return _Maximum_PrgTotal; }
            set
            {
                _Maximum_PrgTotal = value;
                OnPropertyChanged("Maximum_PrgTotal");
            }
        }

        /// <summary>プログレスバー(トータル)値</summary>
        public double Value_PrgTotal
        {
            get { return _Value_PrgTotal; }
            set
            {
                _Value_PrgTotal = value;
                OnPropertyChanged("Value_PrgTotal");
            }
        }

        /// <summary>プログレスバー(個別)最小値</summary>
        public double Minimum_PrgFile
        {
            get { return _Minimum_PrgFile; }
            set
            {
                _Minimum_PrgFile = value;
                OnPropertyChanged("Minimum_PrgFile");
            }
        }

        /// <summary>プログレスバー(個別)最大値</summary>
        public double Maximum_PrgFile
        {
            get { return _Maximum_PrgFile; }
            set
            {
                _Maximum_PrgFile = value;
                OnPropertyChanged("Maximum_PrgFile");
            }
        }

        /// <summary>プログレスバー(個別)値</summary>
        public double Value_PrgFile
        {
            get { return _Value_PrgFile; }
            set
            {
                _Value_PrgFile = value;
                OnPropertyChanged("Value_PrgFile");
            }
        }

        /// <summary>
        /// 一時保存フォルダパス
        /// </summary>
        public string TempFolderPath
        {
            get
            {
                // Resolved under the app's local data folder on each read, creating the folder if
                // it is missing, so callers can write into it directly.
                var ret = Path.Combine(App.LocalUserAppDataPath, "temp");
                if (!Directory.Exists(ret))
                {
                    Directory.CreateDirectory(ret);
                }
                return ret;
            }
        }

        /// <summary>
        /// メッセージなしフラグ(1回使用で自動リセット)
        /// </summary>
        public bool WithoutMessage
        {
            get
            {
                // Reading consumes the flag: the first read returns the stored value and every
                // later read returns false until it is set again. DownloadContent reads it once
                // per failure.
                bool ret = _WithoutMessage;
                _WithoutMessage = false;
                return ret;
            }
            set { _WithoutMessage = value; }
        }

        /// <summary>
        /// ダブルクリックのイベントキャンセルフラグ
        /// </summary>
        public bool DoubleClickInvalid { get; set; }
        #endregion

        #region メソッド



        /// <summary>
        /// プログレスバーの値初期化
        /// </summary>
        public void InitProgressValues()
        {
            // Only the values are reset; minimums and maximums keep their last setting.
            Value_PrgTotal = 0;
            Value_PrgFile = 0;
        }


        /// <summary>
        /// ダウンロードを中止する
        /// </summary>
        public void AbortDownload(bool withMessage = false)
        {
            // Aborting without a message sets the one-shot suppression, so the failure dialog that
            // the cancelled transfer would trigger is skipped; with withMessage true the flag is
            // cleared instead. The progress handler picks up _AbortDownload on the next progress
            // event.
            WithoutMessage = !withMessage;
            _AbortDownload = true;
        }


        /// <summary>
        /// アップロードを中止する
        /// </summary>
        public void AbortUpload()
        {
            // Takes effect on the next upload progress event, which cancels the request, and stops
            // DoUpload from starting further files.
            _AbortUpload = true;
        }


        /// <summary>
        /// コンテンツ一覧を取得する
        /// </summary>
        public void GetContentList(ContentKind contentKind, Action callback)
        {
            // Fixes the kind before the request, so later property reads use it; the setter also
            // stores it in the settings.
            CurrentKind = contentKind;

            WebClient wc = new WebClient();
            // The kind is sent as the enum name and the password is percent-escaped; the
            // connection URL is used as it stands.
            var uri = new Uri(String.Format("{0}/?action=getlist&kind={1}&password={2}", ConnectionManager.Connection.CurrentConnection.Url, CurrentKind.ToString(), Uri.EscapeDataString(ConnectionManager.Connection.CurrentConnection.Password)));
            wc.Headers["content-type"] = "application/x-www-form-urlencoded";
            wc.Encoding = System.Text.Encoding.UTF8;
            wc.DownloadStringAsync(uri, CurrentKind);
            wc.DownloadStringCompleted += (s, e) =>
            {
                // A failed request shows the disconnected message and returns without calling
                // callback.
                if (e.Error != null)
                {
                    MessageBox.Show(Properties.Resources.接続が切れました, Properties.Resources.接続);
                    return;
                }

                // 一覧がXMLでない応答は接続切れと同じ扱い
                XElement res = null;
                try
                {
                    res = XElement.Parse(e.Result);
                }
                catch (System.Xml.XmlException)
                {
                }
                if (res == null)
                {
                    MessageBox.Show(Properties.Resources.接続が切れました, Properties.Resources.接続);
                    return;
                }

                // Reuses the existing list for the kind so repeated fetches merge into it;
                // otherwise a new list is registered first, so the kind has an entry even when the
                // response holds no content.
                List<ContentItem> items = new List<ContentItem>();
                if (_ContentItems.ContainsKey(contentKind)) items = _ContentItems[contentKind];
                else _ContentItems.Add(contentKind, items);
                // Ensures DownloadFilePath can be read for this kind afterwards.
                if (!_DownloadFilePath.ContainsKey(contentKind)) _DownloadFilePath.Add(contentKind, "");

                string errorText = "";
                // When several error elements are present, the text of the last one wins.
                foreach (var err in res.Elements("error"))
                {
                    errorText = err.TryGetValueDef("");
                }

                // Any error text replaces list processing; callback still runs afterwards.
                if (errorText != "")
                {
                    MessageBox.Show(errorText, Properties.Resources.接続);
                }
                else
                {
                    ContentItem item = null;
                    foreach (var content in res.Elements("content"))
                    {
                        // Items are identified by their id element; an id already in the list is
                        // skipped, so a refetch adds only new entries.
                        var fileId = content.Element("id").TryGetValueDef("");
                        if (!items.Where(x => x.FileId == fileId).Any())
                        {
                            switch (contentKind)
                            {
                                case ContentKind.Image:
                                    item = new ImageItem(content);
                                    break;
                                case ContentKind.Movie:
                                    item = new MovieItem(content);
                                    break;
                                case ContentKind.Sound:
                                    item = new SoundItem(content);
                                    break;
                                default:
                                    break;
                            }
                            // Each new entry goes to the front, so new items appear ahead of older
                            // ones in reverse response order; e.g. response ids A then B on an
                            // empty list give B, A.
                            items.Insert(0, item);
                        }
                    }

                }

                // Runs after both a successful merge and a server-reported error.
                callback();
            };
        }

        /// <summary>
        /// Loads thumbnails for one kind strictly one after another: each item is added to the list
        /// box, and the next index is requested only after the current item finishes, either from
        /// its existing thumbnail or from the server. Callers start it with idx 0.
        /// </summary>
        public static void LoadThumnailImage(ListBox loadTarget, ContentKind contentKind, int idx = 0)
        {
            // Only the first call of a chain clears the list, so later recursive calls append.
            if (idx == 0) loadTarget.Items.Clear();

            // Ends the chain when no list exists for the kind or idx has passed its last item;
            // e.g. with 3 items the call with idx 3 returns here.
            if (Content.ContentItems.Count <= 0 || !Content.ContentItems.ContainsKey(contentKind) || Content.ContentItems[contentKind].Count <= idx) return;
            ContentItem item = Content.ContentItems[contentKind][idx];
            var thumbnailRenderer = new ThumbnailRenderer(Content, item);
            loadTarget.Items.Add(thumbnailRenderer);

            // When the renderer reports no thumbnail yet, it is fetched from the server.
            if (thumbnailRenderer.Thumbnail == null)
            {
                WebClient wc = new WebClient();
                wc.Encoding = System.Text.Encoding.UTF8;
                // The tick count makes each URL distinct, so a cached response is not reused.
                var uri = new Uri(String.Format("{0}/?action=getthumbnail&imageid={1}&kind={2}&t={3}&password={4}"
                                                , ConnectionManager.Connection.CurrentConnection.Url
                                                , item.FileId
                                                , contentKind.ToString()
                                                , DateTime.Now.Ticks, Uri.EscapeDataString(ConnectionManager.Connection.CurrentConnection.Password)));
                wc.DownloadDataAsync(uri);
                wc.DownloadDataCompleted += (sender, e) =>
                {
                    if (e.Error != null)
                    {
                        // A failed fetch shows the bundled placeholder image and continues with
                        // the next item instead of ending the chain.
                        thumbnailRenderer.Thumbnail = new BitmapImage(new Uri(@"../Resources/NoFile.png", UriKind.Relative));
                        LoadThumnailImage(loadTarget, contentKind, ++idx);
                    }
                    else
                    {
                        BitmapImage bitmap = new BitmapImage();
                        using (MemoryStream ms = new MemoryStream(e.Result))
                        {
                            ms.Seek(0, SeekOrigin.Begin);
                            bitmap.BeginInit();
                            bitmap.StreamSource = ms;
                            // OnLoad decodes the whole stream during EndInit, so the memory stream
                            // can be disposed when the using block ends.
                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                            bitmap.EndInit();
                            // Freezing makes the bitmap read-only and usable from other threads.
                            bitmap.Freeze();
                        }
                        thumbnailRenderer.Thumbnail = bitmap;

                        LoadThumnailImage(loadTarget, contentKind, ++idx);
                    }
                };
            }
            else
            {
                // An existing thumbnail is only initialised on the renderer before the chain moves
                // on.
                thumbnailRenderer.InitThumbnailImage();
                LoadThumnailImage(loadTarget, contentKind, ++idx);
            }
        }


        /// <summary>
        /// サウンド情報読み込み
        /// </summary>
        public void LoadSoundInfo(ListBox loadTarget)
        {
            // Sound items get renderers without any thumbnail request. A sound list must already
            // be loaded, since the dictionary indexer throws otherwise, and every entry is cast to
            // SoundItem.
            loadTarget.Items.Clear();
            foreach (SoundItem item in ContentItems[ContentKind.Sound])
            {
                var thumbnailRenderer = new ThumbnailRenderer(Content, item);
                loadTarget.Items.Add(thumbnailRenderer);
                thumbnailRenderer.InitThumbnailImage();
            }
        }

        /// <summary>
        /// コンテンツをダウンロードする
        /// </summary>
        private void DownloadContent(ContentItem item, string outputPath, Action<bool, string> completeCallback, Action<DownloadProgressChangedEventArgs> progressCallback, bool cache = false)
        {
            // Each single download clears the abort flag, so an abort only affects the transfer
            // running when it was set.
            _AbortDownload = false;

            // A cached copy short-circuits the request. It is copied to the output folder unless
            // this is a cache fill or the target is the cache file itself; the file bar is then
            // set full and success is reported at once, with no progress callback.
            if (File.Exists(item.CacheFile))
            {
                string filePath = Path.Combine(outputPath, Path.GetFileName(item.CacheFile));
                filePath = Common.ValidFilePath(filePath);
                if (!cache && filePath != item.CacheFile)
                {
                    File.Copy(item.CacheFile, filePath, true);
                }
                FileInfo fInfo = new FileInfo(item.CacheFile);
                Maximum_PrgFile = fInfo.Length;
                Value_PrgFile = fInfo.Length;
                completeCallback(true, "");
                return;
            }
            WebClient webClient = new WebClient();
            webClient.Encoding = System.Text.Encoding.UTF8;

            // The kind comes from the item itself rather than from CurrentKind.
            var uri = new Uri(String.Format("{0}/?action=getcontent&kind={1}&contentid={2}&password={3}"
                                                , ConnectionManager.Connection.CurrentConnection.Url
                                                , item.ContentKind.ToString()
                                                , item.FileId, Uri.EscapeDataString(ConnectionManager.Connection.CurrentConnection.Password)));

            webClient.DownloadDataAsync(uri);
            webClient.DownloadDataCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    // Reading WithoutMessage consumes the one-shot flag set by AbortDownload.
                    if (!WithoutMessage)
                    {
                        MessageBox.Show(Properties.Resources.接続が切れました, Properties.Resources.ダウンロード);
                    }
                    // The caller gets false with the error text; no file has been written at this
                    // point.
                    completeCallback(false, e.Error.Message);
                    return;
                }

                // ヘッダが無い応答はファイル名が空になり、保存に失敗する
                string fileName = (sender as WebClient).ResponseHeaders["Content-Disposition"] ?? "";
                // Strips the prefix, unescapes the name, then keeps only the last path part; e.g.
                // "attachment;filename=my%20photo.jpg" becomes "my photo.jpg". A header in another
                // format keeps its extra text.
                fileName = fileName.Replace(@"attachment;filename=", "");
                fileName = Path.GetFileName(Uri.UnescapeDataString(fileName));
                string filePath = Path.Combine(outputPath, fileName);
                filePath = Common.ValidFilePath(filePath);

                try
                {
                    // Only .jpg, .jpeg, .tif and .tiff names (matched by extension,
                    // case-insensitive) take the re-encoding path, and only when the orientation
                    // setting is on; everything else is written byte for byte.
                    ImageFormat imageFormat = GetImageFormat(filePath);
                    if (Properties.Settings.Default.OptimizeOrientation && imageFormat != null)
                    {
                        // The image is decoded from the downloaded bytes, turned in memory, then
                        // saved again, so the saved file is a re-encode rather than the server's
                        // bytes.
                        using (var bmp = new System.Drawing.Bitmap(new MemoryStream(e.Result)))
                        {
                            OptimizeOrientation(bmp);
                            if (imageFormat == ImageFormat.Jpeg)
                            {
                                // JPEGのときは保存パラメータに品質を指定
                                var encParams = new EncoderParameters(1);
                                // Requests maximum quality from the JPEG encoder for the
                                // re-encode.
                                var encParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                                encParams.Param[0] = encParam;

                                var encs = ImageCodecInfo.GetImageEncoders();
                                ImageCodecInfo enc = null;
                                // Looks up the installed JPEG encoder by format id; if none is
                                // found, the image is saved with the format's default settings.
                                foreach (var c in encs)
                                {
                                    if (c.FormatID == ImageFormat.Jpeg.Guid)
                                    {
                                        enc = c;
                                        break;
                                    }
                                }

                                if (enc != null)
                                {
                                    bmp.Save(filePath, enc, encParams);
                                }
                                else
                                {
                                    bmp.Save(filePath, imageFormat);
                                }
                            }
                            else
                            {
                                bmp.Save(filePath, imageFormat);
                            }
                        }
                    }
                    else
                    {
                        // FileMode.Create overwrites any existing file at the validated path.
                        FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                        using (fs)
                        {
                            fs.Write(e.Result, 0, e.Result.Length);
                        }
                    }

                    // For a cache fill, the saved path becomes the item's cache file. LoadImage
                    // and LoadMediaData read it, and the next DownloadContent call finds and
                    // reuses it.
                    if (cache)
                    {
                        item.CacheFile = filePath;
                    }
                }
                catch (Exception ex)
                {
                    // Removes a partly written file so a failed save leaves nothing at the target
                    // path.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    if (!WithoutMessage)
                    {
                        MessageBox.Show(ex.Message, Properties.Resources.ダウンロード);
                    }
                    completeCallback(false, ex.Message);
                    return;
                }

                completeCallback(true, "");
            };
            // Abort is polled here: the next progress event after AbortDownload cancels the
            // request, and the completion handler then reports the failure.
            webClient.DownloadProgressChanged += (sender, e) =>
            {
                if (_AbortDownload)
                {
                    (sender as WebClient).CancelAsync();
                }
                progressCallback(e);
            };
        }

        /// <summary>
        /// ピクチャイメージのフォーマットをファイル名から取得する
        /// </summary>
        private ImageFormat GetImageFormat(string fileName)
        {
            // Maps by extension only, case-insensitive; null means no re-encoding. E.g. "a.JPEG"
            // gives Jpeg and "a.png" gives null.
            string ext = Path.GetExtension(fileName).ToLower();
            if (ext == ".tiff" || ext == ".tif")
            {
                return ImageFormat.Tiff;
            }
            else if (ext == ".jpg" || ext == ".jpeg")
            {
                return ImageFormat.Jpeg;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// ピクチャイメージの向きを正規化する
        /// </summary>
        private void OptimizeOrientation(System.Drawing.Bitmap bmp)
        {
            // プロパティから向き情報を取得し，Orientation値に画像を正転させる
            int[] ids = bmp.PropertyIdList;

            // Returns unchanged when property 0x112 is absent from the image.
            int index = Array.IndexOf(ids, 0x112);
            if (index < 0)
                return;
            PropertyItem itm = bmp.GetPropertyItem(0x112);
            if (itm == null)
                return;
            // Reads the orientation value from the property's first two bytes.
            Int16 orientVal = BitConverter.ToInt16(itm.Value, 0);

            // Each case applies the rotation or flip that brings the pixels upright for that
            // stored value; e.g. value 6 rotates 90 degrees clockwise with no flip. Value 1 and
            // values outside 2 to 8 leave the pixels as they are.
            switch (orientVal)
            {
                case (int)ExifOrientation.Mirror_Horizontal:
                    bmp.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                    break;
                case (int)ExifOrientation.Rotate_180:
                    bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                    break;
                case (int)ExifOrientation.Mirror_Vertical:
                    bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
                    break;
                case (int)ExifOrientation.Mirror_Horizontal_Rotate_270:
                    bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipX);
                    break;
                case (int)ExifOrientation.Rotate_90:
                    bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                    break;
                case (int)ExifOrientation.Mirror_Horizontal_Rotate_90:
                    bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipX);
                    break;
                case (int)ExifOrientation.Rotate_270:
                    bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                    break;

            }

            // After the pixels are turned, the stored value is reset to normal so viewers do not
            // apply the rotation a second time; this also runs when no case matched. Only the
            // first byte is written.
            itm.Value[0] = (byte)ExifOrientation.Horizontal_Normal;
            bmp.SetPropertyItem(itm);
        }

        /// <summary>
        /// ダウンロードを行い、一時フォルダに保存します
        /// </summary>
        public void DoDownload(Action completeCallback, int idx = 0)
        {
            // Index 0 starts a new batch and clears any earlier abort; later indexes stop as soon
            // as an abort has been requested.
            if (idx <= 0)
            {
                _AbortDownload = false;
            }
            else if (_AbortDownload)
            {
                // ダウンロード中止時は何もしない
                return;
            }

            // The selection is re-read on every step, so the index refers to the items selected at
            // that moment.
            var selectlist = (from x in CurrentContent
                              where x.Selected == true
                              select x).ToList();

            // With nothing selected, or idx past the end, the call returns without touching
            // progress or calling completeCallback; e.g. 2 selected items and idx 2 end the chain.
            int selectCount = selectlist.Count();

            // 選択されていない場合は何もしない
            if (selectCount <= 0) return;

            // 対象外idxが指定された場合は何もしない
            if (selectCount <= idx) return;

            // 選択されていない場合は、次のインデックスで呼び出す
            if (!selectlist[idx].Selected)
            {
                DoDownload(completeCallback, ++idx);
            }

            // プログレスバーのトータル最小値・最大値を設定
            Maximum_PrgTotal = selectCount;

            // コンテンツのダウンロード
            ContentItem item = selectlist[idx];
            // Saves into the current kind's DownloadFilePath, which must already have an entry for
            // CurrentKind.
            DownloadContent(item, DownloadFilePath
            , (status, msg) =>
            {
                // Only a successful download continues the chain; a failure leaves the remaining
                // items unprocessed and completeCallback uncalled.
                if (status)
                {
                    // 次のインデックスでコールバックを指定して処理を呼び出す
                    DoDownload(completeCallback, ++idx);

                    // The next download starts before the total bar moves. With 3 selected, the
                    // third success calls DoDownload with idx 3, which returns at once; the total
                    // is then set to 3 and completeCallback fires.
                    Value_PrgTotal = idx;

                    if (selectCount <= idx)
                    {
                        // コンテンツのダウンロードが終了したら、コールバックを実行
                        completeCallback();
                    }
                }
            }
            , (e) =>
            {
                // プログレスバーの最大値・現在値を設定
                Maximum_PrgFile = e.TotalBytesToReceive;
                // The file bar follows the bytes of the current transfer; TotalBytesToReceive is
                // -1 when the server sends no length.
                Value_PrgFile = e.BytesReceived;
            });
        }

        /// <summary>
        /// 一時フォルダを経由して、画像情報を読み込む
        /// </summary>
        public void LoadImage(Image target, ProgressBar progress, ContentItem item)
        {
            // Downloads into the temp folder as a cache fill, then shows the cached file; a later
            // call for the same item reuses that file without a request.
            DownloadContent(item, TempFolderPath, (status, msg) =>
            {
                if (status)
                {
                    BitmapImage bitmap = new BitmapImage(new Uri(item.CacheFile));
                    target.Source = bitmap;
                    // Sets the bar full on success, which also covers the cached path where no
                    // progress event fires.
                    progress.Value = progress.Maximum;
                }
            },
            (e) =>
            {
                progress.Maximum = e.TotalBytesToReceive;
                progress.Value = e.BytesReceived;
            }, true);
        }

        /// <summary>
        /// 一時フォルダを経由して、動画情報を読み込む
        /// </summary>
        public void LoadMediaData(MediaElement target, ProgressBar progress, ContentItem item, Func<bool> cancelCallback)
        {
            // Same cache-fill path as LoadImage, with the media element pointed at the cached
            // file.
            DownloadContent(item, TempFolderPath, (status, msg) =>
            {
                if (status)
                {
                    target.Source = new Uri(item.CacheFile);
                    progress.Value = progress.Maximum;
                }
            },
            (e) =>
            {
                progress.Maximum = e.TotalBytesToReceive;
                progress.Value = e.BytesReceived;
            }, true);
        }

        /// <summary>
        /// ファイルのアップロードを行う
        /// </summary>
        public void DoUpload(string[] files, Action completeCallback, int idx = 0)
        {
            // Index 0 starts a batch and clears an earlier abort; later indexes stop once an abort
            // is pending.
            if (idx <= 0)
            {
                _AbortUpload = false;
            }
            else if (_AbortUpload)
            {
                // アップロード中止されてる場合は何もしない
                return;
            }

            // Past the last file the chain ends here; the completion handler of the previous file
            // calls completeCallback after this returns.
            if (files.Length <= idx)
            {
                return;
            }

            // プログレスバーのトータル最小値・最大値を設定
            Maximum_PrgTotal = files.Length;

            // ファイルのアップロード
            var file = files[idx];
            // The kind comes from the file's extension and the setting lists; an unlisted
            // extension is sent as Non.
            var kind = ContentManager.GetContentKind(file).ToString();
            // Only the file name part is sent, escaped; the file content itself is posted by
            // UploadFileAsync.
            var uri = new Uri(string.Format("{0}/?action=uploadcontents&kind={1}&filename={2}&password={3}",
                                             ConnectionManager.Connection.CurrentConnection.Url,
                                             kind, Uri.EscapeDataString(Path.GetFileName(file)), Uri.EscapeDataString(ConnectionManager.Connection.CurrentConnection.Password)));

            var wc = new WebClient();
            wc.UploadFileAsync(uri, "POST", file);
            wc.UploadFileCompleted += (sender, e) =>
            {
                // 次のファイルがあれば DoUpload が再び立てる
                Uploading = false;
                // On failure the chain stops: later files are not uploaded and completeCallback is
                // not called.
                if (e.Error != null)
                {
                    // 中止による取り消しでは接続切れを表示しない
                    if (!e.Cancelled)
                    {
                        MessageBox.Show(Properties.Resources.接続が切れました, Properties.Resources.アップロード);
                    }
                    return;
                }

                // 次のインデックスでコールバックを指定して処理を呼び出す
                DoUpload(files, completeCallback, ++idx);

                // As in DoDownload, the next file starts before the total bar moves. With 2 files,
                // the second success calls DoUpload with idx 2, which returns; the total is then
                // set to 2 and completeCallback runs.
                Value_PrgTotal = idx;

                if (files.Length <= idx)
                {
                    // アップロードが終了したら、コールバックを実行
                    completeCallback();
                }
            };
            wc.UploadProgressChanged += (sender, e) =>
            {
                // Abort is polled on each progress event; the cancellation then reaches the
                // completion handler, which stays silent because e.Cancelled is set.
                if (_AbortUpload)
                {
                    (sender as WebClient).CancelAsync();
                }
                // プログレスバーの最大値・現在値を設定
                Maximum_PrgFile = e.TotalBytesToSend;
                Value_PrgFile = e.BytesSent;
            };
            // Set after the request starts; the completion handler clears it, and the next
            // DoUpload call sets it again.
            Uploading = true;
        }

        /// <summary>
        /// 画像情報のキャッシュファイルを削除する
        /// </summary>
        public void ClearImageCacheInfo()
        {
            // Only image items are touched; without an image list there is nothing to do.
            if (ContentItems.ContainsKey(ContentKind.Image))
            {
                foreach (var item in ContentItems[ContentKind.Image])
                {
                    try
                    {
                        if (File.Exists(item.CacheFile))
                        {
                            File.Delete(item.CacheFile);
                        }
                    }
                    catch { }
                    // The cache path is cleared even when deletion failed, so the next
                    // DownloadContent fetches the image again instead of reusing it.
                    item.CacheFile = "";
                }
            }
        }

        /// <summary>
        /// Tracks a window until it closes so that ClosePreviewWindows can reach it.
        /// </summary>
        public void SetPreviewWindow(Window win)
        {
            _PreviewWindows.Add(win);
            win.Closed += (s, e) => _PreviewWindows.Remove(win);
        }

        public void ClosePreviewWindows()
        {
            // Iterates a copy because each Close raises Closed, whose handler removes the window
            // from the list; a failure closing one window is ignored so the rest still close.
            foreach (var win in _PreviewWindows.ToArray())
            {
                try
                {
                    win.Close();
                }
                catch { }
            }
        }
        #endregion

        /// <summary>
        /// Compares the extension, lower-cased and without its dot, against each comma-separated
        /// setting list in the order image, movie, sound; the first match wins. E.g. "clip.MP4" is
        /// checked as "mp4". Entries are not trimmed, so in "jpg, png" the second entry is " png"
        /// and "png" does not match it.
        /// </summary>
        public static ContentKind GetContentKind(string file)
        {
            var ret = ContentKind.Non;
            if (Properties.Settings.Default.ImageExtension.ToLower().Split(',').Contains(Path.GetExtension(file).Replace(".", "").ToLower()))
            {
                ret = ContentKind.Image;
            }
            else if (Properties.Settings.Default.MovieExtension.ToLower().Split(',').Contains(Path.GetExtension(file).Replace(".", "").ToLower()))
            {
                ret = ContentKind.Movie;
            }
            else if (Properties.Settings.Default.SoundExtension.ToLower().Split(',').Contains(Path.GetExtension(file).Replace(".", "").ToLower()))
            {
                ret = ContentKind.Sound;
            }
            return ret;
        }

        /// <summary>
        /// Returns the localized display name for a kind; Non and any other value give an empty
        /// string.
        /// </summary>
        public static string GetContentKindString(ContentKind kind)
        {
            string ret = "";
            switch (kind)
            {
                case ContentKind.Image: ret = Properties.Resources.写真; break;
                case ContentKind.Movie: ret = Properties.Resources.動画; break;
                case ContentKind.Sound: ret = Properties.Resources.音声; break;
                default: break;
            }
            return ret;
        }
    }
}
