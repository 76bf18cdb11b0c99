/*
 * Asks an update server for the latest version at most once a day unless forced, then checks the
 * registration status of non-trial installs. UpdateCheck builds the request URL from
 * Settings.PerMachine.UpdateURL and OS details and fetches it with GetHTMLFile. It splits the
 * reply into lines and reads key=value entries through GetValueFromUpdateInfo. It offers to open
 * the download page when the server's version is newer and records the check in Settings. The
 * result reports no update, an available update or an invalid license.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Windows;
using System.Reflection;
using JalsaLia;
using Microsoft.Win32;

namespace FennoTo.License
{
    public static class UpdateChecker
    {
        // この値は エラーがあろうがなかろうが 変更しない方がいい
        const string cAgent = "BrabeLia.MainUI";

        /// <summary>
        /// Runs the action and discards any exception, so a failed download leaves the result list
        /// empty.
        /// </summary>
        private static void IgnoreError(Action inAction)
        {
            try
            {
                inAction();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Nnoe is the default result, covering nothing found, a skipped check and a failed
        /// request.
        /// </summary>
        public enum UpdateResult
        {
            Nnoe,
            Exists,
            Invalid
        }

        public static UpdateResult UpdateCheck(bool inForceCheck)
        {
            UpdateResult retV = UpdateResult.Nnoe;

            if (!inForceCheck)
            {
                // Within a day of the last recorded check, an unforced call returns Nnoe at once,
                // for example 20 hours later. This also skips the registration status check below.
                if (DateTime.Now < Settings.PerMachine.LastUpdateCheck.AddDays(1))
                {
                    return retV;
                }
            }

            List<string> result = new List<string>();

            Common.IgnoreError(() =>
            {
                //OS情報をURLエンコードして渡す
                var os = Environment.OSVersion;
                var osinfo = Common.GetOSInfo();

                string url = Settings.PerMachine.UpdateURL;
                if (!string.IsNullOrEmpty(url))
                {
                    // UpdateURL is a format string whose {0} receives the escaped OS info; an
                    // empty URL skips the request.
                    url = string.Format(url, Uri.EscapeUriString(osinfo));
                }
                if (!string.IsNullOrEmpty(url))
                {

                    IgnoreError(() =>
                    {
                        string html = GetHTMLFile(cAgent, url);
                        if (!string.IsNullOrEmpty(html))
                        {
                            html = html.Replace("\r\n", "\n");
                            result.AddRange(html.Split('\n'));
                        }
                    }
                    );
                }
            }
            );

            // 不正なライセンスキーかのチェック
            if (result.Count > 0 && result[0].Contains("Invalid_License_Key"))
            {
                // Only the first line of the reply is tested for the invalid-license marker.
                retV = UpdateResult.Invalid;
                MessageBox.Show(Properties.Resources.このライセンスキーは無効です, Properties.Resources.アプリ名);
            }
            else if (result.Count > 0)
            {
                Common.IgnoreError(() =>
                {
                    string sVersion = GetValueFromUpdateInfo(result, "version");
                    string sDate = GetValueFromUpdateInfo(result, "date");
                    string sURL = GetValueFromUpdateInfo(result, "url");

                    // LastUpdateCheck is stamped only when version, date and url are all present,
                    // so a failed or partial reply leaves unforced calls retrying each time.
                    if (!string.IsNullOrEmpty(sVersion) && !string.IsNullOrEmpty(sDate) && !string.IsNullOrEmpty(sURL))
                    {
                        // 最終チェック日時を更新する
                        Settings.PerMachine.LastUpdateCheck = System.DateTime.Now;

                        // An unforced call prompts only when the server reports a version
                        // different from the last one seen. The stored version is updated before
                        // the comparison, so declining the prompt silences it until the version
                        // changes.
                        if ((inForceCheck) || (Settings.PerMachine.LastFoundUpdate != sVersion))
                        {
                            // 最終バージョンを更新する
                            Settings.PerMachine.LastFoundUpdate = sVersion;

                            Version thisVer = Assembly.GetExecutingAssembly().GetName().Version;
                            // A version string that Version cannot parse throws here, after both
                            // settings were already written.
                            Version foundVer = new Version(sVersion);

                            if (thisVer < foundVer)
                            {
                                retV = UpdateResult.Exists;

                                //更新できるものがあったので、確認ダイアログを開く
                                string msg = string.Format(Properties.Resources.最新バージョンが見つかりました, sVersion, sDate);
                                MessageBoxResult answer = MessageBox.Show(msg, Properties.Resources.アプリ名, MessageBoxButton.YesNo);

                                if (answer == MessageBoxResult.Yes)
                                {
                                    Uri updateUri;
                                    if (Uri.TryCreate(sURL.Trim(), UriKind.Absolute, out updateUri) &&
                                        (updateUri.Scheme == Uri.UriSchemeHttp || updateUri.Scheme == Uri.UriSchemeHttps))
                                    {
                                        System.Diagnostics.Process.Start(updateUri.AbsoluteUri);
                                    }
                                }
                            }
                        }
                    }
                }
                );
            }

            // Skipped for an invalid license or in trial mode. A reject status turns the result
            // into Invalid, overriding Exists, while warning only shows the message.
            if (retV != UpdateResult.Invalid && !Common.IsTrialMode())
            {
                string code = "";
                string status = Common.GetRegisteredStatus(out code);
                if (status == "nouser")
                {
                    string msg = Properties.Resources.このシリアル番号でのユーザー登録が行なわれていません;
                    if (msg != "")
                    {
                        MessageBox.Show(msg, Properties.Resources.アプリ名);
                        Common.OpenURL(Settings.PerMachine.RegisterURL);
                    }
                }
                else if (status == "reject" || status == "warning")
                {
                    string msg = string.Format(Properties.Resources.製品の登録情報確認中にエラーが発生しました, code);
                    MessageBox.Show(msg, Properties.Resources.アプリ名);
                }
                if (status == "reject")
                {
                    retV = UpdateResult.Invalid;
                }
            }

            return retV;
        }

        /// <summary>
        /// Any network error, including the timeout set below, propagates as an exception to the
        /// caller's IgnoreError.
        /// </summary>
        static string GetHTMLFile(string inAgent, string inURL)
        {
            //URLを元にして、HttpWebRequestインスタンスを初期化
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(inURL);
            //ユーザーエージェントを設定
            req.UserAgent = inAgent;
            //タイムアウトを5秒に設定
            req.Timeout = 5000;

            //応答を読み込む
            using (System.Net.WebResponse res = req.GetResponse())
            {
                using (Stream s = res.GetResponseStream())
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(s))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }

        static string GetValueFromUpdateInfo(List<string> lines, string inKey)
        {
            // List.Find returns null when no line starts with the key, and the first matching line
            // wins; matching ignores case. For example, "Version=2.1" with key "version" yields
            // "2.1", untrimmed.
            string key = inKey + "=";

            // 大文字小文字を区別しない
            string hit = lines.Find((string s) => s.StartsWith(key, StringComparison.CurrentCultureIgnoreCase));

            if (!string.IsNullOrEmpty(hit))
                hit = hit.Substring(key.Length);

            return hit;
        }
    }
}
