/*
 * Exchanges HTTP requests with the server at AppInfoManager.Params.CaltaLiaURL, passing the
 * escaped password as a query parameter on every call, and saves fetched images into the temporary
 * folder. A scan session starts with SendPushRequest, whose "OK" answer sets the shared
 * _EnabledQueueRequest flag; GetQueueImage then polls DownloadQueueImage once a second while that
 * flag stays set, and SendPushCancel clears it to end the polling. The push and polling methods
 * run on background threads and hand results to the owner window's Dispatcher, while DownloadImage
 * and DownloadImageList call their callbacks straight from WebClient events and can be stopped
 * through _AbortDownload. GetConnectionNodes reads a local connection XML file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using JalsaLia;
using Microsoft.Win32;
using FennoTo.License;

namespace FennoTo.Classes
{
    /// <summary>
    /// 様々なユーティリティクラス
    /// </summary>
    public class CaltaLiaUtils
    {
        /// <summary>
        /// ダウンロード中断要求フラグ
        /// </summary>
        static bool _AbortDownload = false;

        /// <summary>
        /// キュー操作要求可能フラグ
        /// </summary>
        static bool _EnabledQueueRequest = false;

        #region [ Get Connection Setting ]
        /// <summary>
        /// 接続設定ファイルから「既存アプリ」のノードを取得する
        /// </summary>
        /// <returns>「既存アプリ」のノード集合</returns>
        public static XmlNodeList GetConnectionNodes()
        {
            // Returns null when the connection file is absent, so callers must handle null as well
            // as an empty node list.
            string xmlFileName = GetConnectionSettingFile();
            if (!File.Exists(xmlFileName)) { return null; }

            var xml = new XmlDocument();
            // With XmlResolver set to null, Load does not fetch external DTDs or entities
            // referenced by the file.
            xml.XmlResolver = null;
            xml.Load(xmlFileName);

            // Selects each Connection under a Connections element anywhere in the document whose
            // ConnectionKind text is exactly "exist"; connections of other kinds are left out.
            var nodes = xml.SelectNodes("//Connections/Connection[ConnectionKind/text()=\"exist\"]");

            return nodes;
        }

        /// <summary>
        /// 接続設定ファイルをフルパスで取得する
        /// </summary>
        /// <returns>接続設定ファイルのフルパス</returns>
        private static string GetConnectionSettingFile()
        {
            // Resolved under the current user's local application data folder, so each Windows
            // user has a separate connection file.
            string xmlFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelvoFen\\CaltaLiaTransferForPC\\connection.xml");

            return xmlFileName;
        }

        /// <summary>
        /// XmlNodeから指定の子Nodeを文字列で取得する。該当するXmlNodeが見つからない場合はdefValueの内容が返される。
        /// </summary>
        /// <param name="node">取得元XmlNode</param>
        /// <param name="name">取得するNode名</param>
        /// <param name="defValue">見つからなかった際に返す文字列</param>
        /// <returns>取得された文字列</returns>
        public static string GetXmlValueDef(XmlNode node, string name, string defValue)
        {
            string retStr = defValue;
            // name is an XPath relative to node, so a child name or a deeper path both work; only
            // the first match is used, and a node that exists but is empty yields "" rather than
            // defValue.
            XmlNode subNode = node.SelectSingleNode(name);
            if (subNode != null)
            {
                retStr = subNode.InnerText;
            }
            return retStr;
        }
        #endregion

        #region [ Download ]
        /// <summary>
        /// ダウンロード中断要求
        /// </summary>
        public static void AbortDownload()
        {
            // Only sets the flag; DownloadImage and DownloadImageList see it at their next
            // progress event, cancel their WebClient and clear it. Both reset it when they start,
            // so a request made while nothing is downloading is dropped.
            _AbortDownload = true;
        }

        /// <summary>
        /// データ転送PCに対し、スキャン要求信号を送る
        /// </summary>
        public static void SendPushRequest(Window owner, Action completeCallback, Action failedCallback)
        {
            // The retries run on a separate thread so the HTTP waits do not block the UI;
            // callbacks are sent back through owner.Dispatcher.Invoke.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                int timeOut = Properties.Settings.Default.ConnectionTimeOut;
                DateTime dtStart = DateTime.Now;
                TimeSpan elapsedTime;

                do
                {
                    try
                    {
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(string.Format("{0}/?action=pushrequest&password={1}&ipaddress={2}", AppInfoManager.Params.CaltaLiaURL, Uri.EscapeDataString(AppInfoManager.Params.CaltaLiaPassword), GetMyIpAddress())));
                        // Each attempt may wait a tenth of the total budget: with
                        // ConnectionTimeOut 10000 ms a request times out after 1000 ms, and
                        // attempts repeat with a 500 ms pause until more than 10000 ms have passed
                        // since dtStart.
                        req.Timeout = timeOut / 10;

                        using (WebResponse res = req.GetResponse())
                        {
                            using (Stream st = res.GetResponseStream())
                            {
                                using (StreamReader sr = new StreamReader(st))
                                {
                                    // Only a body of exactly "OK" counts as success; any other
                                    // body, an HTTP error or a timeout (swallowed by the empty
                                    // catch) leads to the pause and another attempt.
                                    if (sr.ReadToEnd() == "OK")
                                    {
                                        owner.Dispatcher.Invoke(new Action(() =>
                                        {
                                            // Set on the UI thread before completeCallback runs,
                                            // so a GetQueueImage call made inside completeCallback
                                            // finds the flag set and keeps polling.
                                            _EnabledQueueRequest = true;
                                            completeCallback();
                                        }));
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    System.Threading.Thread.Sleep(500);
                    elapsedTime = DateTime.Now - dtStart;
                    // If the flag is already set after a failed attempt, it was set elsewhere (for
                    // instance by an earlier push that was never cancelled), so this thread stops
                    // retrying and reports failure.
                    if (_EnabledQueueRequest)
                    {
                        // Skips the callback once the UI thread has ended.
                        if (!owner.Dispatcher.Thread.IsAlive) { return; }

                        owner.Dispatcher.Invoke(new Action(() =>
                        {
                            failedCallback();
                        }));
                        return;
                    }
                }
                while (elapsedTime.TotalMilliseconds <= timeOut);

                // Reached only when the time budget is used up without an "OK" answer.
                if (owner.Dispatcher.Thread.IsAlive)
                {
                    owner.Dispatcher.Invoke(new Action(() =>
                    {
                        failedCallback();
                    }));
                }
            }));
            // A background thread does not keep the process running after the foreground threads
            // have ended.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// データ転送PCに対し、キャンセル要求信号を送る
        /// </summary>
        public static void SendPushCancel(Window owner, Action completeCallback, Action failedCallback)
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                int timeOut = Properties.Settings.Default.ConnectionTimeOut;
                DateTime dtStart = DateTime.Now;
                TimeSpan elapsedTime;

                // Cleared before the first attempt, so a running GetQueueImage loop exits at its
                // next check and the check below can notice a push request that succeeds while
                // this cancel is still retrying.
                _EnabledQueueRequest = false;

                do
                {
                    try
                    {
                        // Same request shape as SendPushRequest with action=pushcancel, also
                        // carrying the local address from GetMyIpAddress; a host that is not four
                        // dot-separated parts makes that call throw, which the catch turns into a
                        // retry.
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(string.Format("{0}/?action=pushcancel&password={1}&ipaddress={2}", AppInfoManager.Params.CaltaLiaURL, Uri.EscapeDataString(AppInfoManager.Params.CaltaLiaPassword), GetMyIpAddress())));
                        req.Timeout = timeOut / 10;

                        using (WebResponse res = req.GetResponse())
                        {
                            using (Stream st = res.GetResponseStream())
                            {
                                using (StreamReader sr = new StreamReader(st))
                                {
                                    if (sr.ReadToEnd() == "OK")
                                    {
                                        owner.Dispatcher.Invoke(new Action(() =>
                                        {
                                            // Unlike SendPushRequest, both callbacks may be null
                                            // here.
                                            if (completeCallback != null) { completeCallback(); }
                                        }));
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    System.Threading.Thread.Sleep(500);
                    elapsedTime = DateTime.Now - dtStart;

                    // A push request that succeeds during this retry loop sets the flag again,
                    // which ends the cancel attempts with failedCallback.
                    if (_EnabledQueueRequest)
                    {
                        if (!owner.Dispatcher.Thread.IsAlive) { return; }

                        owner.Dispatcher.Invoke(new Action(() =>
                        {
                            if (failedCallback != null) { failedCallback(); }
                        }));
                        return;
                    }
                }
                while (elapsedTime.TotalMilliseconds <= timeOut);

                if (owner.Dispatcher.Thread.IsAlive)
                {
                    owner.Dispatcher.Invoke(new Action(() =>
                    {
                        if (failedCallback != null) { failedCallback(); }
                    }));
                }
            }));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>フラグを立てて二重スレッドを回避</summary>
        static bool _NowPolling = false;

        /// <summary>
        /// キュー操作が有効な間、データ転送PCのキュー画像を定期的に取得する
        /// </summary>
        /// <param name="owner">コールバックを実行するウィンドウ</param>
        /// <param name="completeCallback">取得完了時のコールバック</param>
        /// <param name="failedCallback">取得失敗時のコールバック</param>
        /// <param name="progressCallback">進捗通知のコールバック</param>
        public static void GetQueueImage(Window owner, Action<string> completeCallback, Action failedCallback, Action<DownloadProgressChangedEventArgs> progressCallback)
        {
            // A call made while a polling thread is alive returns at once and its callbacks are
            // never used, so at most one polling loop runs.
            if (_NowPolling) { return; }

            // Set before the thread starts, so a second call right after this one returns above.
            _NowPolling = true;

            Thread thread = new Thread(new ThreadStart(() =>
            {
                // loading is shared between this loop and the download callbacks, which may run on
                // other threads; it stops a new download from starting until the previous one has
                // completed or failed.
                bool loading = false;

                // Runs only while a push request is active: if SendPushRequest has not succeeded
                // yet, the loop ends at once and _NowPolling is cleared.
                while (_EnabledQueueRequest)
                {
                    if (!loading)
                    {
                        try
                        {
                            loading = true;

                            DownloadQueueImage
                            (
                                /* Complate */
                                (savedFilePath =>
                                {
                                    // DownloadQueueImage reports "" for an empty response, and
                                    // File.Exists("") is false, so an empty queue only clears
                                    // loading without calling completeCallback.
                                    if (File.Exists(savedFilePath))
                                    {
                                        owner.Dispatcher.Invoke(new Action(() =>
                                        {
                                            completeCallback(savedFilePath);
                                        }));
                                    }
                                    loading = false;
                                }),
                                /* Failed */
                                (() =>
                                {
                                    owner.Dispatcher.Invoke(new Action(() =>
                                    {
                                        failedCallback();
                                    }));
                                    loading = false;
                                }),
                                /* Progress */
                                (e =>
                                {
                                    owner.Dispatcher.Invoke(new Action(() =>
                                    {
                                        progressCallback(e);
                                    }));
                                })
                            );
                        }
                        catch
                        {
                            // Handles exceptions thrown while starting the download, such as a
                            // malformed server URL; failures after the start arrive through the
                            // Failed lambda above.
                            owner.Dispatcher.Invoke(new Action(() =>
                            {
                                failedCallback();
                            }));
                            loading = false;
                        }
                    }
                    // Checks the flag and loading once a second; while a download is still
                    // running, the loop only waits.
                    System.Threading.Thread.Sleep(1000);
                }

                // Cleared only after the flag has gone false, so a new GetQueueImage call can
                // start polling only once the previous loop has noticed the cancel.
                _NowPolling = false;
            }));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// データ転送PCのキューにある画像をダウンロードして保存する
        /// </summary>
        /// <param name="complateCallback">保存完了時のコールバック</param>
        /// <param name="failedCallback">失敗時のコールバック</param>
        /// <param name="progressCallback">進捗通知のコールバック</param>
        public static void DownloadQueueImage(Action<string> complateCallback, Action failedCallback, Action<DownloadProgressChangedEventArgs> progressCallback)
        {
            string savedFilePath = string.Empty;

            using (var wc = new WebClient())
            {
                wc.Encoding = System.Text.Encoding.UTF8;
                var uri = new Uri(string.Format("{0}/?action=getQueueImage&password={1}", AppInfoManager.Params.CaltaLiaURL, Uri.EscapeDataString(AppInfoManager.Params.CaltaLiaPassword)));
                // The handler runs when the asynchronous download ends, on whatever thread
                // WebClient raises the event; this method does not switch to the UI thread.
                wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler
                (
                    /* Completed */
                    ((sender, e) =>
                    {
                        // An HTTP or network error reports failure without reading e.Result.
                        if (e.Error != null)
                        {
                            failedCallback();
                        }
                        else
                        {
                            // Get Content
                            byte[] result = e.Result;

                            // A zero-length body means nothing is queued and is reported as
                            // success with "" in place of a path.
                            if (result.Length > 0)
                            {
                                // Save File
                                savedFilePath = SaveDownloadImage(wc, result);
                                // SaveDownloadImage returns "" when it saves nothing, and
                                // File.Exists("") is false, so that case reports failure.
                                if (File.Exists(savedFilePath))
                                {
                                    complateCallback(savedFilePath);
                                }
                                else
                                {
                                    failedCallback();
                                }
                            }
                            else
                            {
                                complateCallback("");
                            }
                        }
                    })
                );
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler
                (
                    /* Progress */
                    ((sender, e) =>
                    {
                        // Progress is passed on without any abort check, so AbortDownload does not
                        // affect queue downloads.
                        progressCallback(e);
                    })
                );
                // Started once the handlers are attached, so a quick answer is not missed.
                wc.DownloadDataAsync(uri);
            }
        }

        /// <summary>
        /// データサーバ上の指定IDのコンテンツをダウンロードして再変する
        /// </summary>
        /// <param name="fileId">ダウンロードするコンテンツのID</param>
        public static void DownloadImage(string fileId, Action<string> complateCallback, Action failedCallback, Action<DownloadProgressChangedEventArgs> progressCallback)
        {
            // 前のダウンロード画面が閉じたときの中断要求を持ち越さない (DownloadImageList と同じ)
            _AbortDownload = false;

            // ダウンロード開始
            using (var wc = new WebClient())
            {
                wc.Encoding = System.Text.Encoding.UTF8;
                // fileId is placed into the query unescaped, so it must contain no characters that
                // need escaping in a URL.
                var uri = new Uri(string.Format("{0}/?action=getcontent&kind=Image&contentid={1}&password={2}", AppInfoManager.Params.CaltaLiaURL, fileId, Uri.EscapeDataString(AppInfoManager.Params.CaltaLiaPassword)));
                wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler
                (
                    /* Completed */
                    ((sender, e) =>
                    {
                        if (e.Error != null)
                        {
                            failedCallback();
                        }
                        else
                        {
                            // Get Content
                            byte[] result = e.Result;

                            // Save File
                            var savedFilePath = SaveDownloadImage(wc, result);
                            // Unlike DownloadQueueImage, an empty body is not treated specially:
                            // it goes to SaveDownloadImage, and whether a file exists afterwards
                            // decides between the two callbacks.
                            if (File.Exists(savedFilePath))
                            {
                                complateCallback(savedFilePath);
                            }
                            else
                            {
                                failedCallback();
                            }
                        }
                    })
                );
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler
                (
                    /* Progress */
                    ((sender, e) =>
                    {
                        // 中断要求があった場合
                        if (_AbortDownload)
                        {
                            ((WebClient)sender).CancelAsync();
                            // Cleared right after cancelling, so one AbortDownload call stops only
                            // the download that sees it.
                            _AbortDownload = false;
                        }

                        // The progress event that triggered a cancel is still passed to the
                        // caller.
                        progressCallback(e);
                    })
                );
                // Started once the handlers are attached, so a quick answer is not missed.
                wc.DownloadDataAsync(uri);
            }
        }

        /// <summary>
        /// データサーバ上の指定IDのサムネイルをダウンロードする
        /// </summary>
        /// <param name="fileIds">ダウンロードするコンテンツのID一覧</param>
        public static void DownloadThumbnail(List<string> fileIds, Action<List<BitmapImage>> complateCallback, Action failedCallback, Action<DownloadProgressChangedEventArgs> progressCallback)
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                foreach (string fileId in fileIds)
                {
                    using (var wc = new WebClient())
                    {
                        var uri = new Uri(string.Format("{0}/?action=getthumbnail&kind=Image&imageid={1}&password={2}", AppInfoManager.Params.CaltaLiaURL, fileId, Uri.EscapeDataString(AppInfoManager.Params.CaltaLiaPassword)));
                        wc.DownloadData(uri);
                    }
                }
            }));
        }

        /// <summary>
        /// データサーバ上の転送対象画像一覧を更新する
        /// </summary>
        public static void DownloadImageList(Action<List<string>> completeCallback, Action failedCallback)
        {
            // Drops an abort request left over from before this call, so only AbortDownload calls
            // made during this download cancel it.
            _AbortDownload = false;
            // A fresh list per call, filled only by the completion handler.
            List<string> fileIds = new List<string>();

            // ダウンロード開始
            using (var wc = new WebClient())
            {
                var uri = new Uri(string.Format("{0}/?action=getlist&kind=Image&password={1}", AppInfoManager.Params.CaltaLiaURL, Uri.EscapeDataString(AppInfoManager.Params.CaltaLiaPassword)));
                wc.Headers["content-type"] = "application/x-www-form-urlencoded";
                wc.Encoding = System.Text.Encoding.UTF8;

                wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler
                (
                    /* Completed */
                    ((sender, e) =>
                    {
                        if (e.Error != null)
                        {
                            failedCallback();
                            return;
                        }

                        // An answer that is not XML is a failure, not a crash of this handler.
                        XElement xel;
                        try
                        {
                            xel = XElement.Parse(e.Result);
                        }
                        catch (System.Xml.XmlException)
                        {
                            failedCallback();
                            return;
                        }
                        if (xel != null)
                        {
                            // A response holding an error element gives an empty list through
                            // completeCallback, not failedCallback.
                            if (!xel.Elements("error").Any())
                            {
                                foreach (XElement c in xel.Elements("content"))
                                {
                                    // Inserting at index 0 reverses document order: contents with
                                    // ids A, B, C come back as [C, B, A]. The id value is read
                                    // with "" passed as the default.
                                    fileIds.Insert(0, c.Element("id").TryGetValueDef(""));
                                }
                            }
                        }

                        completeCallback(fileIds);
                    })
                );
                // This handler only serves cancellation; no progress reaches the caller of this
                // method.
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler
                (
                    /* Progress Changed */
                    ((sender, e) =>
                    {
                        // 中断要求があった場合
                        if (_AbortDownload)
                        {
                            ((WebClient)sender).CancelAsync();
                            _AbortDownload = false;
                        }
                    })
                );
                // Started once the handlers are attached, so a quick answer is not missed.
                wc.DownloadStringAsync(uri);
            }
        }
        #endregion

        #region [ RENMENO-ComScan.exe ]
        /// <summary>
        /// RENMENO-ComScan.exeのインストールパスを返す。見つからない場合は空白を返す。
        /// </summary>
        /// <returns>RENMENO-ComScan.exeのフルパス</returns>
        public static string GetCaltaLiaExePath()
        {
            string retPath = "";

            // Read-only lookup under HKEY_LOCAL_MACHINE; if the key is missing, the Wow6432Node
            // path is tried, where 32-bit software is registered on 64-bit Windows.
            RegistryKey subKey = Registry.LocalMachine.OpenSubKey("Software\\MELVOFEN,Inc.\\FennoTo", false);
            if (subKey == null)
            {
                subKey = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\MELVOFEN,Inc.\\FennoTo", false);
            }

            // The AppPath value is read with "" as the default.
            retPath = FennoTo.License.Common.ReadStringDef(subKey, "AppPath", retPath);

            return retPath;
        }
        #endregion

        #region [ Save Image File ]
        /// <summary>
        /// ダウンロードしたWebClientとバッファからファイルを取得して一時フォルダに保存する
        /// </summary>
        /// <param name="wc">ダウンロードしたWebClient</param>
        /// <param name="data">ダウンロードしたデータバッファ</param>
        /// <returns>ファイルに保存した場合のパス</returns>
        private static string SaveDownloadImage(WebClient wc, byte[] data)
        {
            string filePath;
            // ファイル名取得
            {
                // ex. attachment;filename=A3.bmp; with no header the name is empty, nothing is
                // saved and "" is returned.
                string fileName = wc.ResponseHeaders["Content-Disposition"] ?? "";
                // Removes only the exact text "attachment;filename="; any other form of the header
                // stays in the name as it is.
                fileName = fileName.Replace("attachment;filename=", "");
                // Decodes percent escapes, e.g. "A%203.bmp" becomes "A 3.bmp".
                fileName = Uri.UnescapeDataString(fileName);
                // フォルダ部分を除いたファイル名のみを使用する
                fileName = fileName.Substring(fileName.LastIndexOfAny(new[] { '\\', '/', ':' }) + 1);
                // The name is now bare, e.g. "..\x/A3.bmp" becomes "A3.bmp", and with no separator
                // LastIndexOfAny returns -1 so the whole name is kept; the combined path therefore
                // points directly into the temporary folder.
                filePath = Path.Combine(ContentsManager.GetTemporaryFolderPath(), fileName);
                // The path returned by ValidFilePath is the one written and returned to the
                // caller.
                filePath = JalsaLia.Common.ValidFilePath(filePath);
            }

            // 指定フォルダに保存
            try
            {
                // Only names ending in .jpg, .jpeg, .tif or .tiff get a format here; every other
                // file is written byte for byte below, even with OptimizeOrientation turned on.
                ImageFormat imgFmt = GetImageFormat(filePath);
                if (Properties.Settings.Default.OptimizeOrientation && imgFmt != null)
                {
                    // 向きを正しい向きに修正して保存する (EXIF情報から取得するためMemoryStreamから画像を復元する)
                    MemoryStream ms = new MemoryStream(data);
                    using (Bitmap bmp = new Bitmap(ms))
                    {
                        // Rotates the pixels in place and resets the orientation tag, so the saved
                        // file shows upright without the tag being applied again.
                        OptimizeOrientation(bmp);
                        if (imgFmt == ImageFormat.Jpeg)
                        {
                            // 高品質JPEGで保存
                            var encParams = new EncoderParameters(1);
                            // Quality 100 is the highest JPEG encoder setting, which keeps the
                            // loss from re-encoding the rotated image as small as possible.
                            var encParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                            encParams.Param[0] = encParam;
                            ImageCodecInfo encCodecInfo = null;
                            // Finds the JPEG encoder by format GUID; if none is found, the plain
                            // Save with ImageFormat.Jpeg below is used.
                            foreach (ImageCodecInfo ici in ImageCodecInfo.GetImageEncoders())
                            {
                                if (ici.FormatID == ImageFormat.Jpeg.Guid)
                                {
                                    encCodecInfo = ici;
                                    break;
                                }
                            }

                            if (encCodecInfo != null)
                            {
                                bmp.Save(filePath, encCodecInfo, encParams);
                            }
                            else
                            {
                                bmp.Save(filePath, imgFmt);
                            }
                        }
                        else
                        {
                            // TIFF is saved with the default encoder settings.
                            bmp.Save(filePath, imgFmt);
                        }
                    }
                }
                else
                {
                    // 向きを修正しないで保存する
                    using (FileStream tempFs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        // The bytes are written exactly as received from the server.
                        tempFs.Write(data, 0, data.Length);
                    }
                }

            }
            catch
            {
                // 失敗した場合はファイルを削除する
                if (File.Exists(filePath)) { File.Delete(filePath); }
                // Any failure in decoding, encoding or writing removes a partly written file and
                // returns "", which callers detect with File.Exists.
                filePath = "";
            }

            return filePath;
        }

        /// <summary>
        /// 画像のフォーマットを調べる
        /// </summary>
        /// <param name="fileName">画像ファイルのフルパス</param>
        /// <returns>画像のフォーマット、未対応の場合はnull</returns>
        private static ImageFormat GetImageFormat(string fileName)
        {
            // The extension is compared in lower case, so "A3.JPG" maps to Jpeg; a name without an
            // extension gives "" and therefore null.
            string extName = Path.GetExtension(fileName).ToLower();
            if (extName == ".tiff" || extName == ".tif")
            {
                return ImageFormat.Tiff;
            }
            else if (extName == ".jpg" || extName == ".jpeg")
            {
                return ImageFormat.Jpeg;
            }

            return null;
        }

        /// <summary>
        /// EXIF情報から読取方向を正しい方向に補正する
        /// </summary>
        /// <param name="bmp">読取方向を修正する対象の画像</param>
        private static void OptimizeOrientation(Bitmap bmp)
        {
            int[] propertyIdList = bmp.PropertyIdList;
            // 0x0112 is the EXIF Orientation tag; an image without it is left unchanged.
            int index = Array.IndexOf(propertyIdList, 0x0112);
            if (index < 0) { return; }

            PropertyItem item = bmp.GetPropertyItem(0x0112);
            if (item == null) { return; }
            // Reads the first two bytes of the value as a 16-bit integer in the machine's byte
            // order: on little-endian Windows, bytes 06 00 give 6, which is Rotate_90.
            ExifOrientation orientation = (ExifOrientation)BitConverter.ToInt16(item.Value, 0);
            switch (orientation)
            {
                // Each case undoes the recorded orientation; a value of 1, or any value outside
                // 2–8, matches no case and leaves the pixels unchanged.
                case ExifOrientation.Mirror_Horizontal:
                    bmp.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    break;

                case ExifOrientation.Rotate_180:
                    bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;

                case ExifOrientation.Mirror_Vertical:
                    bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
                    break;

                case ExifOrientation.Mirror_Horizontal_Rotate_270:
                    bmp.RotateFlip(RotateFlipType.Rotate90FlipX);
                    break;

                case ExifOrientation.Rotate_90:
                    bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;

                case ExifOrientation.Mirror_Horizontal_Rotate_90:
                    bmp.RotateFlip(RotateFlipType.Rotate270FlipX);
                    break;

                case ExifOrientation.Rotate_270:
                    bmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
            }
            // 補正後のExif情報を Horizontal_Normal に合わせる
            item.Value[0] = (byte)ExifOrientation.Horizontal_Normal;
            // Only the first byte of item.Value is rewritten, which for a little-endian value from
            // 1 to 8 leaves 1; SetPropertyItem stores the changed item on the bitmap before it is
            // saved.
            bmp.SetPropertyItem(item);
        }

        /// <summary>
        /// EXIFの方向情報を表す列挙型
        /// </summary>
        private enum ExifOrientation
        {
            /// <summary>
            /// The values are the EXIF orientation codes 1–8, cast directly from the tag value.
            /// </summary>
            Horizontal_Normal = 1,
            Mirror_Horizontal = 2,
            Rotate_180 = 3,
            Mirror_Vertical = 4,
            Mirror_Horizontal_Rotate_270 = 5,
            Rotate_90 = 6,
            Mirror_Horizontal_Rotate_90 = 7,
            Rotate_270 = 8
        }

        #endregion



        /// <summary>
        /// データ転送PCと同じサブネットにある自身のIPアドレスを求める
        /// </summary>
        /// <returns>自身のIPアドレス、見つからない場合は空白</returns>
        private static string GetMyIpAddress()
        {
            string ipaddress = "";

            // Each row holds a broadcast address, a MAC address and an IP address; rows that were
            // not filled stay null.
            string[,] bcAddresses = GetSubnetBroadcastAddress();
            // The server host is expected to be a dotted IPv4 address; with fewer than four parts,
            // the octet comparison below throws IndexOutOfRangeException.
            string[] findIp = new Uri(AppInfoManager.Params.CaltaLiaURL).Host.Split('.');

            // Length of a [rows, 3] array counts every cell, so dividing by 3 gives the number of
            // rows.
            for (int i=0; i < bcAddresses.Length / 3; i++)
            {
                if (bcAddresses[i, 2] == null) { continue; }

                string[] bip = bcAddresses[i, 2].Split('.');
                if (findIp[0] == bip[0] && findIp[1] == bip[1] && findIp[2] == bip[2] && findIp[3] != bip[3])
                {
                    ipaddress = string.Join(".", bip);
                    break;
                }
            }

            // "" when no adapter matches, so the request then carries an empty ipaddress.
            return ipaddress;
        }


        /// <summary>
        /// サブネットブロードキャストアドレスを求める
        /// </summary>
        /// <returns>ブロードキャストアドレス、MACアドレス、IPアドレスの一覧</returns>
        private static string[,] GetSubnetBroadcastAddress()
        {
            var NICIndexList = new ArrayList();
            var NICNameList = new ArrayList();
            var MACAddressList = new ArrayList();

            // Only adapter Index values from this query are used later, to keep just those
            // configurations that belong to a listed adapter.
            var mc = new ManagementClass("Win32_NetworkAdapter");
            var moc = mc.GetInstances();

            foreach (ManagementObject mo in moc)
            {
                NICIndexList.Add(mo["Index"]);
                NICNameList.Add(mo["Name"]);
            }

            mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            moc = mc.GetInstances();

            // Sized for every configuration, but only configurations with an IP address and a
            // non-empty first mask fill a row, counting up from row 0; the remaining rows stay
            // null.
            string[,] list = new string[moc.Count, 3];
            int cnt = 0;

            foreach (ManagementObject mo in moc)
            {
                var IPAddresses = (string[])mo["IPAddress"];
                var SubnetMasks = (string[])mo["IPSubnet"];
                var MACAddress = (string)mo["MACAddress"];
                // Only the first IP address and the first subnet mask of each configuration are
                // used.
                if (IPAddresses != null && NICIndexList.Contains(mo["Index"]) && SubnetMasks[0] != string.Empty)
                {
                    var addrBytes = IPAddress.Parse(IPAddresses[0]).GetAddressBytes();
                    var netBytes = IPAddress.Parse(SubnetMasks[0]).GetAddressBytes();
                    // Packs the octets with the first one in the lowest byte, which is the order
                    // the IPAddress(long) constructor reads back, so the result prints in the
                    // usual dotted order.
                    var network = (((uint)addrBytes[3]) << 24 |
                                   ((uint)addrBytes[2]) << 16 |
                                   ((uint)addrBytes[1]) << 8 |
                                   ((uint)addrBytes[0]));
                    var submask = (((uint)netBytes[3]) << 24 |
                                   ((uint)netBytes[2]) << 16 |
                                   ((uint)netBytes[1]) << 8 |
                                   ((uint)netBytes[0]));
                    network &= submask;
                    //ネットワークアドレス計算
                    network |= (~submask);
                    //ブロードキャストアドレス計算

                    list[cnt, 0] = new IPAddress((long)network).ToString();
                    list[cnt, 1] = MACAddress;
                    // Column 2 holds the adapter's own address, which GetMyIpAddress compares with
                    // the server host.
                    list[cnt, 2] = (new IPAddress(addrBytes).ToString());  // IPアドレス
                    cnt++;
                }
            }

            return list;
        }
    }
}
