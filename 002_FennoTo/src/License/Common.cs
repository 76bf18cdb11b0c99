/*
 * Tracks the application's trial and registration state, which is kept in Settings.PerMachine. An
 * empty UserName means trial mode, and PrevID holds the file time when the trial clock started;
 * GetRemainDays counts a 15-day period down from that time. GetRegisteredStatus sends the user
 * name, registration number, stored start time and an OS description to a licensing server as
 * Rijndael-encrypted XML. It then reads result, user and msg elements from the decrypted reply,
 * and this can rewrite UserName. The registry readers and OpenURL run their work through
 * IgnoreError, so a failure returns the caller's default instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Net;
using System.Security.Cryptography;
using System.Management;
using System.Diagnostics;

namespace FennoTo.License
{
    public static class Common
    {

        /// <summary>
        /// Win32 declarations used only by GetOSInfo to read the OS version and the processor
        /// architecture.
        /// </summary>
        private class Native
        {
            // ================================================================
            // OS検査
            // ================================================================

	        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,	CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	        public struct OSVERSIONINFO
	        {
		        /// <summary>
		        /// GetOSInfo sets this to the marshalled size of the struct before calling
		        /// GetVersionEx, which uses it to know how much of the struct it may fill.
		        /// </summary>
		        public uint dwOSVersionInfoSize;
		        public uint dwMajorVersion;
		        public uint dwMinorVersion;
		        public uint dwBuildNumber;
		        public uint dwPlatformId;
		        /// <summary>
		        /// The service pack text is marshalled inline as a fixed 128-character buffer, so
		        /// the managed field layout matches the native one.
		        /// </summary>
		        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr,	SizeConst = 128)]
		        public string szCSDVersion;
		        public short wServicePackMajor;
		        public short wServicePackMinor;
		        public short wSuiteMask;
		        public byte wProductType;
		        public byte wReserved;
	        }

	        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetVersionEx")]
	        public static extern bool GetVersionEx(ref OSVERSIONINFO osvi);

	        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	        internal struct SYSTEM_INFO
	        {
		        public ushort wProcessorArchitecture;
		        public ushort wReserved;
		        public uint dwPageSize;
		        public IntPtr lpMinimumApplicationAddress;
		        public IntPtr lpMaximumApplicationAddress;
		        public UIntPtr dwActiveProcessorMask;
		        public uint dwNumberOfProcessors;
		        public uint dwProcessorType;
		        public uint dwAllocationGranularity;
		        public ushort wProcessorLevel;
		        public ushort wProcessorRevision;
	        }

	        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
	        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

	        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
	        internal static extern void GetSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        }

        /// <summary>
        /// ブラウザを開く
        /// </summary>
        /// <param name="inURL"></param>
        public static void OpenURL(string inURL)
        {
            // Process.Start hands the URL to the shell; a missing handler or a bad URL raises an
            // exception, which IgnoreError discards.
            IgnoreError(delegate()
            {
                System.Diagnostics.Process.Start(inURL);
            });
        }

        /// <summary>
        /// エラー無視して実行
        /// </summary>
        /// <param name="t"></param>
        public static void IgnoreError(Action t)
        {
            // Every exception is swallowed, so callers must put a fallback value in place before
            // the call and only overwrite it inside the delegate.
            try
            {
                t.Invoke();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// RegistryのInt読み込み
        /// </summary>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static int ReadIntDef(RegistryKey key, string name, int def)
        {
            // A null key, a non-integer value (for example a string value) or any other failure
            // leaves the default in place because the cast happens inside IgnoreError.
            int rc = def;
            IgnoreError(delegate()
            {
                // GetValue returns def when the value name is missing, so the cast below then just
                // yields def.
                object s = key.GetValue(name, def);
                rc = (int)s;
            });

            return rc;
        }

        /// <summary>
        /// RegistryのBool読み込み
        /// </summary>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static bool ReadBoolDef(RegistryKey key, string name, bool def)
        {
            bool rc = def;
            IgnoreError(delegate()
            {
                // The default is passed as 1 or 0 so that a missing value goes through the same
                // int cast; any non-zero stored integer reads as true.
                object s = key.GetValue(name, def ? 1 : 0);
                rc = ((int)s != 0);
            });
            return rc;
        }

        /// <summary>
        /// Registryの文字列読み込み
        /// </summary>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static string ReadStringDef(RegistryKey key, string name, string def)
        {
            string rc = def;
            // Unlike the other readers, a null key is checked here directly instead of relying on
            // the swallowed NullReferenceException.
            if (key != null)
            {
                IgnoreError(delegate()
                {
                    object s = key.GetValue(name, def);
                    rc = (string)s;
                });
            }
            return rc;

        }


        /// <summary>
        /// 日付の読み込み
        /// </summary>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static DateTime ReadDateTimeDef(RegistryKey key, string name, DateTime def)
        {
            DateTime rc = def;
            IgnoreError(delegate()
            {
                object s = key.GetValue(name, def);
                // The stored value is turned into text and parsed with the current culture. When
                // the value is missing, def itself goes through ToString and Parse, so fractions
                // of a second in def are lost.
                rc = DateTime.Parse(s.ToString());
            });
            return rc;
        }

        /// <summary>
        /// OSのバージョン文字列
        /// </summary>
        /// <returns></returns>
        public static string GetOSInfo()
        {
            // OSバージョン取得
	        Native.OSVERSIONINFO osInfo = new Native.OSVERSIONINFO();
	        // Must be set before GetVersionEx runs; the call reads this size field to decide which
	        // structure version it is filling.
	        osInfo.dwOSVersionInfoSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(osInfo);
	        Native.GetVersionEx(ref osInfo);

	        // アーキテクチャ(32/64)取得
	        Native.SYSTEM_INFO sysInfo = new Native.SYSTEM_INFO();
	        // Windows 5.1 and later use GetNativeSystemInfo, which reports the real processor
	        // architecture even to a 32-bit process on 64-bit Windows; older versions fall back to
	        // GetSystemInfo.
	        if (Environment.OSVersion.Version.Major > 5 || Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1)
	        {
		        // XP以降はNative版が存在するはず。
		        Native.GetNativeSystemInfo(ref sysInfo);
	        }
	        else
	        {
		        Native.GetSystemInfo(ref sysInfo);
	        }

	        // Produces seven dot-separated numbers: major, minor, build, service pack major and
	        // minor, product type and processor architecture.
	        return string.Format("{0}.{1}.{2}.{3}.{4}.{5}.{6}", osInfo.dwMajorVersion, osInfo.dwMinorVersion, osInfo.dwBuildNumber, osInfo.wServicePackMajor, osInfo.wServicePackMinor, osInfo.wProductType, sysInfo.wProcessorArchitecture);

        }

        /// <summary>
        /// 登録されたユーザ名称取得
        /// </summary>
        /// <returns></returns>
        public static string GetRegisterUserName()
        {
            string rc = Settings.PerMachine.UserName;
            return rc;
        }

        /// <summary>
        /// 登録状況説明の取得
        /// </summary>
        /// <returns></returns>
        public static string GetRegistrationDesc()
        {
            // Registered users get the user-ID label followed by a full-width colon, and the
            // registration number is shown separately. Trial mode replaces the whole text with the
            // trial label.
            string rc = Properties.Resources.ユーザID + "：";
            if (IsTrialMode())
            {
                rc = Properties.Resources.体験版;
            }
            return rc; 
        }

        /// <summary>
        /// 登録状況要素取得
        /// </summary>
        /// <returns></returns>
        public static string GetExpiryCountOrRegKey()
        {
            // A registered install shows its registration number. In trial mode the text becomes
            // the remaining-days message, or the expired message once GetRemainDays reaches zero
            // or below.
            string rc = Settings.PerMachine.RegistrationNo;
            if (IsTrialMode())
            {
                rc = string.Format( Properties.Resources.残りN日, cLimitDays);
                // Calling GetRemainDays here can write PrevID and start the trial clock if none is
                // stored yet.
                int val = GetRemainDays();
                if (val <= 0)
                {
                    rc = Properties.Resources.期限切れ;
                }
                else
                {
                    rc = string.Format(Properties.Resources.残りN日, val);
                }
            }
            return rc;
        }

        /// <summary>
        /// 登録解除
        /// </summary>
        /// <returns></returns>
        public static bool ClearRegistrationInfo()
        {
            // Emptying UserName puts the install back into trial mode. Emptying PrevID makes the
            // next GetRemainDays store a fresh start time, which restarts the 15 days.
            Settings.PerMachine.UserName = "";
            Settings.PerMachine.PrevID = "";
            bool rc = true;
            SetupSavingStatus();
            return rc;
        }

        /// <summary>
        /// レジストリ保存
        /// </summary>
        public static void SetupSavingStatus()
        {
        }

        /// <summary>
        /// 体験版か調べる
        /// </summary>
        /// <returns></returns>
        public static bool IsTrialMode()
        {
            // Any non-empty user name counts as registered, including the "-" placeholder that
            // GetRegisteredStatus writes.
            return (string.IsNullOrEmpty(GetRegisterUserName()));
        }

        /// <summary>
        /// 有効期限をあと何日で表示
        /// </summary>
        /// <returns></returns>
        public static string GetRemainDayStr()
        {
            return string.Format(Properties.Resources.体験版の有効期間はあとN日です,GetRemainDays());
        }

        /// <summary>
        /// 有効期限をあと何日で取得
        /// </summary>
        /// <returns></returns>
        private static int GetRemainDays()
        {
            // Works out the remaining trial days as ceil(15 - days since the stored start). For
            // example, 3.2 days elapsed gives ceil(11.8) = 12, and 15.5 days elapsed gives
            // ceil(-0.5) = 0, which counts as expired.
            int rc = 0;
            DateTime timestamp = DateTime.MinValue;
            long val = 0;
            string prevID = Settings.PerMachine.PrevID;
            bool bFirst = false;
            if (string.IsNullOrEmpty(prevID))
            {
                bFirst = true;
            }
            else
            {
                // PrevID holds a file-time tick count. A start time in the future is treated as a
                // first run and reset to now, so a clock change of that kind simply restarts the
                // period.
                if (long.TryParse(Settings.PerMachine.PrevID, out val))
                {
                    timestamp = DateTime.FromFileTime(val);
                    bFirst = (timestamp > DateTime.Now);
                }
                else
                {
                    // Unparsable text sets the start 30 days back, giving ceil(15 - 30) = -15, so
                    // the trial counts as expired.
                    timestamp = DateTime.Now.AddDays(-30);   // とりあえず有効期限外にする。
                }
            }

            if (bFirst)
            {
                // On a first run the start time becomes now and is stored in PrevID, so the result
                // is ceil(15 - 0) = 15.
                timestamp = DateTime.Now;
                val = timestamp.ToFileTimeUtc();
                Settings.PerMachine.PrevID = val.ToString();
            }
       
            TimeSpan elapsed =DateTime.Now - timestamp;
            int limitDay = cLimitDays;
            rc = (int)Math.Ceiling(limitDay - elapsed.TotalDays);
            return rc;
        }

        /// <summary>
        /// 有効期限切れか調べる
        /// </summary>
        /// <returns></returns>
        public static bool IsExpired()
        {
            // The result is cached in mLastExpired; a registered user is never reported as
            // expired, whatever PrevID holds.
            mLastExpired = (IsTrialMode() && GetRemainDays() <= 0);
            return mLastExpired;
        }

        /// <summary>
        /// 有効期間
        /// </summary>
        const int cLimitDays = 15;

        /// <summary>
        /// Meant to hold the time of the last expiry check, together with the cached result below.
        /// </summary>
        static DateTime mLastExpiredTime = DateTime.MinValue;   // 最後に呼び出した日時

        /// <summary>
        /// Starts as true and is overwritten by each IsExpired call.
        /// </summary>
        static bool mLastExpired = true;    // 最後に呼び出した結果

        /// <summary>
        /// 登録状態をサーバーからチェック
        /// </summary>
        /// <returns></returns>
        public static string GetRegisteredStatus(out string messageFromServer)
        {
            messageFromServer = "";
            // Starts at "OK", so any exception during the exchange or the parsing is caught below
            // and the method reports OK.
            string rc = "OK";
            try
            {
                string url = "http://activate.licensing.example/caltalia1/sncheck/sncheck.php";
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // The current tick count goes into the request as the ticket; ExchangeData
                // prefixes the same value to the IV when it decrypts the reply.
                dic["ticket"]= DateTime.Now.Ticks.ToString();
                dic["uid"] = Settings.PerMachine.UserName;
                dic["sid"] = Settings.PerMachine.RegistrationNo;
                dic["eid"] = Settings.PerMachine.PrevID;
                dic["oid"] = GetOSInfo();
                dic["pn"] = "CaltaLiaTransferForScan";
                dic["pid"] = string.Format("{0}.{1}.{2}.{3}", "1", "1", "0", "0000");
                // On a network, decryption or XML failure ExchangeData returns an empty document.
                // No node is then found, s stays empty, and the mapping below turns that into
                // "OK".
                XmlDocument doc = ExchangeData(url, dic);
                string s = "";
                XmlNode resultNode = doc.SelectSingleNode("//result");
                if (resultNode != null)
                {
                    s = resultNode.InnerText;
                }
                XmlNode userNode = doc.SelectSingleNode("//user");
                if (userNode != null)
                {
                    string userName = userNode.InnerText;
                    // A user element in the reply overwrites the stored user name, which can
                    // switch the install between trial and registered.
                    Settings.PerMachine.UserName = userName;
                }
                XmlNode msgNode = doc.SelectSingleNode("//msg");
                if (msgNode != null)
                {
                    messageFromServer = msgNode.InnerText;
                }
                // Only "reject", "nouser" and "warning" are passed on to the caller; any other
                // result text, empty included, is treated as "OK".
                if (s != "OK")
                {
                    if (s == "reject")
                    {
                        rc = "reject";
                    }
                    else if (s == "nouser")
                    {
                        rc = "nouser";
                    }
                    else if (s == "warning")
                    {
                        rc = "warning";
                    }
                    else
                    {
                        rc = "OK";
                    }
                }
                if (rc == "OK")
                {
                    // An OK reply while still in trial stores "-" as the user name. That makes
                    // IsTrialMode false from then on.
                    if (Common.IsTrialMode())
                    {
                        Settings.PerMachine.UserName = "-";
                    }
                }

            }
            catch
            {
            }

            return rc;
        }

        /// <summary>
        /// サーバーとデータやりとり
        /// </summary>
        /// <param name="inURL"></param>
        /// <param name="inDic"></param>
        /// <returns></returns>
        static XmlDocument ExchangeData(string inURL, Dictionary<string, string> inDic)
        {
            // Returned empty if anything below fails. Callers see a document with no elements
            // rather than an exception.
            XmlDocument rc = new XmlDocument();
            try
            {
                using (WebClient cli = new WebClient())
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml("<root/>");
                    string ticket = "";
                    foreach (var item in inDic)
                    {
                        // Each dictionary entry becomes a child element of <root> whose name is
                        // the key and whose text is the value. The ticket value is kept aside for
                        // decrypting the reply.
                        doc.DocumentElement.AppendChild(doc.CreateElement(item.Key)).InnerText = item.Value;
                        if (item.Key == "ticket")
                        {
                            ticket = item.Value;
                        }
                    }
                    System.Collections.Specialized.NameValueCollection pos = new System.Collections.Specialized.NameValueCollection();
                    // The whole request XML is encrypted with the base key and IV and sent as the
                    // single form field value1.
                    pos.Add("value1", EncryptRijndaelString(cBaseKey, cBaseIV, doc.OuterXml));
                    byte[] resByte = cli.UploadValues(new Uri(inURL), "POST", pos);
                    // The reply is decrypted first with the ticket text prefixed to the base IV
                    // string. If that yields nothing, it is decrypted again with the base IV
                    // alone.
                    string d = DecryptRijndaelString(cBaseKey, ticket + cBaseIV, Encoding.UTF8.GetString(resByte));
                    if (string.IsNullOrEmpty(d))
                    {
                        d = DecryptRijndaelString(cBaseKey, cBaseIV, Encoding.UTF8.GetString(resByte));
                    }
                    rc.LoadXml(d);
                }
            }
            catch
            {
            }
            return rc;
        }

        /// <summary>
        /// 鍵作成
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keySize"></param>
        /// <returns></returns>
        static byte[] MakeRijndaelKey(string key, int keySize)
        {
            // Builds a fixed-size key by repeating the UTF-8 bytes of the text. For example, "abc"
            // with keySize 32 gives abcabc… up to 32 bytes, while text longer than keySize is cut
            // to its first keySize bytes. An empty string makes l1 zero, so the modulo throws.
            byte[] src = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] dst = new byte[keySize];

            int l1 = Math.Min(src.Length, keySize);
            int l2 = dst.Length;
            int l3 = Math.Max(l1, l2);

            for (int ix = 0; ix < l3; ++ix)
            {
                dst[ix % l2] = src[ix % l1];
            }
            return dst;
        }

        /// <summary>
        /// 暗号化、復号化器
        /// </summary>
        /// <param name="inKey"></param>
        /// <param name="inVector"></param>
        /// <returns></returns>
        static SymmetricAlgorithm GetCryptModule(string inKey, string inVector)
        {
            // Rijndael with a 256-bit block, so the IV is 32 bytes; the default key length is also
            // 32 bytes. Both are filled from the strings by MakeRijndaelKey, and zero padding
            // fills the last block.
            RijndaelManaged rij = new RijndaelManaged();
            rij.BlockSize = 256;
            rij.Mode = CipherMode.ECB;
            rij.Key = MakeRijndaelKey(inKey, rij.Key.Length);
            rij.IV = MakeRijndaelKey(inVector, rij.IV.Length);
            rij.Padding = PaddingMode.Zeros;
            return rij;
        }

        /// <summary>
        /// 文字を暗号化する
        /// </summary>
        /// <param name="inKey"></param>
        /// <param name="inVector"></param>
        /// <param name="inDecrypted"></param>
        /// <returns></returns>
        public static string EncryptRijndaelString(string inKey, string inVector, string inDecrypted)
        {
            string rc = "";
            try
            {
                // The text is Base64-encoded before encryption, so the plaintext never contains
                // zero bytes. That lets DecryptRijndaelString strip the zero padding by trimming
                // trailing zeros.
                var src = System.Text.Encoding.UTF8.GetBytes(inDecrypted);
                var base64 = Convert.ToBase64String(src);
                var base64bytes = System.Text.Encoding.UTF8.GetBytes(base64);
                using (MemoryStream msIn = new MemoryStream(base64bytes))
                {
                    using (MemoryStream msOut = new MemoryStream())
                    {
                        var rij = GetCryptModule(inKey, inVector);
                        using (CryptoStream crypto = new CryptoStream(msOut, rij.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            byte[] buf = new byte[10240];
                            while (msIn.Position < msIn.Length)
                            {
                                int len = msIn.Read(buf, 0, buf.Length);
                                crypto.Write(buf, 0, len);
                            }
                        }
                        // The CryptoStream must be disposed first so that the final padded block
                        // is flushed into msOut before it is read.
                        var encrypted = msOut.ToArray();
                        rc = Convert.ToBase64String(encrypted);
                    }
                }
            }
            catch
            {
            }
            return rc;
        }

        /// <summary>
        /// 文字を復号化する
        /// </summary>
        /// <param name="inKey"></param>
        /// <param name="inVector"></param>
        /// <param name="inEncryptedBase64"></param>
        /// <returns></returns>
        public static string DecryptRijndaelString(string inKey, string inVector, string inEncryptedBase64)
        {
            // Reverses EncryptRijndaelString: Base64 to ciphertext, decrypt, trim zero padding,
            // then Base64-decode to the original UTF-8 text. Any failure returns an empty string,
            // which ExchangeData uses to try its second IV.
            string rc = "";
            try
            {
                var src = Convert.FromBase64String(inEncryptedBase64);
                using (MemoryStream msIn = new MemoryStream(src))
                {
                    using (MemoryStream msOut = new MemoryStream())
                    {
                        var rij = GetCryptModule(inKey, inVector);
                        using (CryptoStream crypto = new CryptoStream(msIn, rij.CreateDecryptor(), CryptoStreamMode.Read))
                        {
                            byte[] buf = new byte[10240];
                            while (msIn.Position < msIn.Length)
                            {
                                // Trailing zero bytes of each chunk are dropped. Since the
                                // decrypted Base64 text never contains zero, only the padding is
                                // removed.
                                int len = crypto.Read(buf, 0, buf.Length);
                                while (len > 0 && buf[len - 1] == 0) len--;
                                msOut.Write(buf, 0, len);
                            }
                        }
                        var decrypted2 = msOut.ToArray();
                        var base64str = Encoding.UTF8.GetString(decrypted2);
                        var base64bytes = Convert.FromBase64String(base64str);
                        rc = Encoding.UTF8.GetString(base64bytes);
                    }
                }
            }
            catch
            {
            }
            return rc;

        }
        const string cBaseKey = "YOUR_BASE_KEY";
        const string cBaseIV = "YOUR_BASE_IV";
    }

}
