/*
 * Checks once a day, or on demand, whether a newer build exists, and reports whether the license
 * key is still accepted. UpdateCheck fetches a text reply from the configured UpdateURL with OS
 * details filled in and splits it into lines. GetValueFromUpdateInfo reads key=value entries from
 * those lines. If the version is newer than the running assembly, the user is offered the download
 * link. Unless trial mode is on, the registration status is then checked. LastUpdateCheck and
 * LastFoundUpdate in Settings.PerMachine carry state between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;

namespace FennoTo.License
{
    public static class UpdateChecker
    {
        #region 定数

        /// <summary>
        /// Sent as the User-Agent header of the update request in GetHTMLFile.
        /// </summary>
        private const string cAgent = "FennoTo.MainUI";

        #endregion
        /// <summary>
        /// Nnoe means the check was skipped or found nothing, Exists means a newer version was
        /// offered, and Invalid means the reply's first line carried the invalid-key marker or the
        /// registration status was "reject".
        /// </summary>
        public enum UpdateResult
        {
            Nnoe,
            Exists,
            Invalid,
        }

        #region メソッド
        /// <summary>
        /// 例外を無視する
        /// </summary>
        /// <param name="inAction">処理</param>
        private static void IgnoreError(Action inAction)
        {
            // Any exception from inAction is discarded, so a failed download leaves info empty
            // instead of ending the check.
            try
            {
                inAction();
            }
            catch
            {
            }
        }
        public static UpdateResult UpdateCheck(bool inForceCheck)
        {
            UpdateResult result = UpdateResult.Nnoe;
            //判断是否需要检测更新与上次更新的时间

            if (!inForceCheck)
            {
                // Unforced checks wait a day after LastUpdateCheck: with a last check at 10:00
                // Monday, a call at 09:00 Tuesday returns Nnoe without any network access.
                if (DateTime.Now < Settings.PerMachine.LastUpdateCheck.AddDays(1))
                {
                    return result;
                }
            }

            List<string> info = new List<string>();
            //获取操作系统信息
            Common.IgnoreError(() =>
            {
                string OSInfo = Common.GetOSInfo();

                //更新情報取得
                string url = Settings.PerMachine.UpdateURL;
                if (!string.IsNullOrEmpty(url))
                {
                    // UpdateURL is used as a format string whose {0} receives the escaped OS info.
                    url = string.Format(url, Uri.EscapeUriString(OSInfo));
                }

                if (!string.IsNullOrEmpty(url))
                {
                    IgnoreError(() =>
                    {
                        string s = GetHTMLFile(cAgent, url);
                        if (!string.IsNullOrEmpty(s))
                        {
                            // CRLF is normalised first so that splitting on '\n' leaves no
                            // trailing '\r' in values.
                            s = s.Replace("\r\n", "\n");
                            info.AddRange(s.Split('\n'));
                        }
                    });
                }
            });

            // Only the first line is searched for the invalid-key marker.
            if (info.Count > 0 && info[0].Contains("Invalid_License_Key"))
            {
                result = UpdateResult.Invalid;
                MessageBox.Show(FennoTo.Properties.Resources.このライセンスキーは無効です, FennoTo.Properties.Resources.アプリ名);
            }
            else if (info.Count > 0)
            {
                Common.IgnoreError(() =>
                {
                    //バージョンチェック
                    string version = GetValueFromUpdateInfo(info, "version");
                    string date = GetValueFromUpdateInfo(info, "date");
                    string url = GetValueFromUpdateInfo(info, "url");

                    // LastUpdateCheck is recorded only when all three keys are present, so an
                    // incomplete reply makes the next unforced call fetch again.
                    if (!string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(date) && !string.IsNullOrEmpty(url))
                    {
                        //記録
                        Settings.PerMachine.LastUpdateCheck = DateTime.Now;

                        //前回の通知と比較
                        if (inForceCheck || Settings.PerMachine.LastFoundUpdate != version)
                        {
                            Settings.PerMachine.LastFoundUpdate = version;

                            //新規バージョンが見つかった通知する
                            Version currVersion = Assembly.GetExecutingAssembly().GetName().Version;
                            Version newVersion = new Version(version);

                            // Version compares component by component, so 1.10 counts as newer
                            // than 1.9.
                            if (currVersion < newVersion)
                            {
                                result = UpdateResult.Exists;
                                string msg = string.Format(FennoTo.Properties.Resources.最新バージョンが見つかりました, version, date);

                                MessageBoxResult res = MessageBox.Show(msg, FennoTo.Properties.Resources.アプリ名, MessageBoxButton.YesNo);
                                if (res == MessageBoxResult.Yes)
                                {
                                    Uri downloadUri;
                                    // Only absolute http or https links are opened, so any other
                                    // url value is ignored after the user clicks Yes.
                                    if (Uri.TryCreate(url, UriKind.Absolute, out downloadUri)
                                        && (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps))
                                    {
                                        Process.Start(downloadUri.AbsoluteUri);
                                    }
                                }
                            }
                        }
                    }
                });
            }


            if (result != UpdateResult.Invalid && !Common.IsTrialMode())
            {
                //ライセンスキー有効性（登録済みかどうか）の確認
                string remark;
                string resultKey = Common.GetRegisteredStatus(out remark);
                if (resultKey == "nouser")
                {
                    string warningMsg = FennoTo.Properties.Resources.このシリアル番号でのユーザー登録が行なわれていません;
                    // An empty resource string suppresses both the warning and the registration
                    // page.
                    if (warningMsg != "")
                    {
                        MessageBox.Show(warningMsg, FennoTo.Properties.Resources.アプリ名);
                        Common.OpenURL(Settings.PerMachine.RegisterURL);
                    }
                }
                else if (resultKey == "reject" || resultKey == "warning")
                {
                    string errorMsg = string.Format(FennoTo.Properties.Resources.製品の登録情報確認中にエラーが発生しました, remark);
                    MessageBox.Show(errorMsg, FennoTo.Properties.Resources.アプリ名);
                }

                // "reject" turns the result into Invalid even after Exists was set, while
                // "warning" only shows the message.
                if (resultKey == "reject")
                {
                    result = UpdateResult.Invalid;
                }
            }

            return result;
        }

        /// <summary>
        /// HTMLファイルの情報を取得する
        /// </summary>
        /// <param name="inAgent">エージェント</param>
        /// <param name="inURL">URL（ファイルが存在するパス）</param>
        /// <returns>HTMLファイルの文字コード（utf-8）文字列</returns>
        private static string GetHTMLFile(string inAgent, string inURL)
        {
            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(inURL);
            webReq.UserAgent = inAgent;
            // A 5000 ms limit applies to GetResponse.
            webReq.Timeout = 5000;

            using (WebResponse response = webReq.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 解析されたupdate.txt読み取る
        /// </summary>
        /// <param name="lines">解析されたupdate.txt</param>
        /// <param name="inKey">读取信息关键字</param>
        /// <returns>读取的信息</returns>
        private static string GetValueFromUpdateInfo(List<string> lines, string inKey)
        {
            string key = inKey + "=";
            // The first line starting with "key=" is chosen, ignoring case, so "Version=2.1.0"
            // with inKey "version" yields "2.1.0", and a missing key returns null.
            string info = lines.Find(s => s.StartsWith(key, StringComparison.CurrentCultureIgnoreCase));

            if (!string.IsNullOrEmpty(info))
            {
                info = info.Substring(key.Length);
            }

            return info;
        }

        #endregion
    }
}
