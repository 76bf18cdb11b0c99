/*
 * Static helpers shared by the windows and services. One group turns boxed or text values into
 * bool, int, long, short, double, DateTime or string and falls back to the caller's default.
 * Another group runs SQL Server commands after opening a closed connection, and TryRepeat retries
 * an action a given number of times. The rest hash and encrypt strings, flatten exception chains,
 * pick a file name that is not taken, send a start-up analytics event, and read the Label and Name
 * attributes declared at the end. EncryptString and DecryptString both derive their DES key and IV
 * through ResizeBytesArray, so a string decrypts only with the key string it was encrypted with.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace JalsaLia
{
    /// <summary>
    /// 共通関数集
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// ファイルやフォルダを暗号化する際に使用するキー文字列
        /// </summary>
        public const string EncodeKey = "ENCODE_KEY_PLACEHOLDER";

        /// <summary>
        /// エラーを無視して action を実行する。
        /// </summary>
        /// <param name="t"></param>
        public static void IgnoreError(Action t)
        {
            // Any Exception thrown by t is caught and discarded, so the caller cannot tell whether
            // t ran to the end.
            try
            {
                t();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 日付の差を日数で返す
        /// </summary>
        /// <param name="inNewDate"></param>
        /// <param name="inOldDate"></param>
        /// <returns></returns>
        public static int GetNumberOfDays(DateTime inNewDate, DateTime inOldDate)
        {
            // Both values are cut to their date part first, so 23:59 on one day and 00:01 on the
            // next give 1. The result is negative when inNewDate is the earlier one.
            return (inNewDate.Date - inOldDate.Date).Days;
        }

        /// <summary>
        /// 文字列の先頭の文字列を大文字小文字を無視して比較する。
        /// </summary>
        /// <param name="inLHS"></param>
        /// <param name="inRHS"></param>
        /// <returns></returns>
        public static bool StartsWithIC(string inLHS, string inRHS)
        {
            // Both strings are lowered with the current culture before the prefix test, so
            // ("ABCdef", "abc") gives true and an empty inRHS always gives true. A null argument
            // throws.
            return inLHS.ToLower().StartsWith(inRHS.ToLower());
        }

        /// <summary>
        /// 接続している状態であることを保証する。
        /// </summary>
        /// <param name="inConnection"></param>
        public static void PrepareConnection(SqlConnection inConnection)
        {
            //接続していない場合は、開いておく。
            if (inConnection.State == ConnectionState.Closed)
            {
                // Only the Closed state leads to Open; a connection in any other state is passed
                // through untouched.
                inConnection.Open();
            }
        }

        /// <summary>
        /// 文字列の先頭の文字列を大文字小文字を無視してトリミングした文字列を返す。
        /// </summary>
        /// <param name="inPath"></param>
        /// <param name="inStart"></param>
        /// <returns></returns>
        public static string TrimmingStartsWithIC(string inPath,string inStart)
        {
            if(JalsaLia.Common.StartsWithIC(inPath, inStart))
            {
                // Exactly inStart.Length characters are cut from the front, so ("C:\Data\a.txt",
                // "c:\data\") gives "a.txt" even though the letter case differs.
                return inPath.Substring(inStart.Length);
            }
            // A path that does not start with the prefix comes back unchanged.
            return inPath;
        }

        /// <summary>
        /// 値を安全にbool型に変換する。
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static bool ToBoolDef(object inValue, bool defValue)
        {
            if (inValue == null) return defValue;
            try
            {
                // The as-cast yields a value only for a boxed bool. bool.TryParse accepts "True"
                // or "false" in any case with surrounding spaces, but not "1" or "yes", so
                // ToBoolDef("1", false) gives false.
                var x = inValue as Nullable<bool>;
                if (x.HasValue) return x.Value;
                bool ret;
                if (bool.TryParse(inValue.ToString(), out ret)) return ret;
            }
            catch { }
            return defValue;
        }

        /// <summary>
        /// 値を安全にint型に変換する。
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static int ToIntDef(object inValue, int defValue)
        {
            if (inValue == null) return defValue;
            try
            {
                // A boxed long 5L is neither a boxed int nor an enum, so it reaches the text parse
                // and "5" gives 5. A double 3.7 becomes "3.7", which fails int.TryParse and gives
                // defValue.
                var x = inValue as Nullable<int>;
                if (x.HasValue) return x.Value;
                // Convert takes an enum of any underlying type; an unboxing cast takes only int.
                if (inValue.GetType().IsEnum) { return Convert.ToInt32(inValue); }
                int ret;
                // Text outside the int range, such as "3000000000", fails TryParse and gives
                // defValue.
                if (int.TryParse(inValue.ToString(), out ret)) return ret;
            }
            catch { }
            return defValue;
        }

        /// <summary>
        /// 値を安全にint型に変換する。
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static int StrToIntDef(string inValue, int defValue)
        {
            if (inValue == null) return defValue;
            try
            {
                // int.Parse allows a sign and surrounding spaces, so " -42 " gives -42. "4.2"
                // throws FormatException and an out-of-range value throws OverflowException, and
                // the catch turns both into defValue.
                return int.Parse(inValue);

            }
            catch(Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// 値を安全にlong型に変換する。
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static long ToInt64Def(object inValue, long  defValue)
        {
            if (inValue == null) return defValue;
            try
            {
                // Same steps as ToLongDef below: a boxed long is returned as is, and anything else
                // goes through its text form.
                var x = inValue as Nullable<long>;
                if (x.HasValue) return x.Value;
                long ret;
                if (long.TryParse(inValue.ToString(), out ret)) return ret;
            }
            catch { }
            return defValue;
        }

        /// <summary>
        /// 値を安全にString型に変換する。
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static string ToStrDef(object inValue, string defValue)
        {
            if (inValue == null) return defValue;
            try
            {
                // DBNull.Value is not null, so ToStrDef(DBNull.Value, "x") gives "" rather than
                // "x". The catch only matters for a ToString override that throws.
                return inValue.ToString();
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// 値を安全にDateTime型に変換する。
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(object inValue, DateTime defValue)
        {
            try
            {
                // Unlike its siblings, the null check sits inside the try, with the same result.
                // Text is parsed with the current culture's date formats.
                if (inValue == null) return defValue;
                Nullable<DateTime> x = inValue as Nullable<DateTime>;
                if (x.HasValue) return x.Value;
                DateTime ret;
                if (DateTime.TryParse(inValue.ToString(), out ret)) return ret;
            }
            catch { }
            return defValue;
        }

        /// <summary>
        /// 値を安全にdouble型に変換する。
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static double ToDoubleDef(object inValue, double defValue)
        {
            if (inValue == null) return defValue;
            try
            {
                var x = inValue as Nullable<double>;
                if (x.HasValue) return x.Value;
                double ret;
                // double.TryParse uses the current culture and accepts group separators, so under
                // a culture with "," for thousands, "1,234.5" gives 1234.5.
                if (double.TryParse(inValue.ToString(), out ret)) return ret;
            }
            catch { }
            return defValue;
        }

        /// <summary>
        /// 値を安全にlong型に変換する。
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static long ToLongDef(object inValue, long defValue)
        {
            if (inValue == null) return defValue;
            try
            {
                var x = inValue as Nullable<long>;
                if (x.HasValue) return x.Value;
                long ret;
                if (long.TryParse(inValue.ToString(), out ret)) return ret;
            }
            catch { }
            return defValue;
        }

        /// <summary>
        /// 値を安全にshort型に変換する。
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static short ToShortDef(object inValue, short defValue)
        {
            if (inValue == null) return defValue;
            try
            {
                var x = inValue as Nullable<short>;
                if (x.HasValue) return x.Value;
                short ret;
                // A boxed int 5 is not a boxed short, so it is parsed from "5" and gives 5.
                // "40000" is outside the short range (-32768 to 32767) and gives defValue.
                if (short.TryParse(inValue.ToString(), out ret)) return ret;
            }
            catch { }
            return defValue;
        }

        /// <summary>
        /// 氏から連結した氏名を作成する
        /// </summary>
        /// <param name="inSei"></param>
        /// <param name="inMei"></param>
        /// <returns></returns>
        public static string MakeFullName(string inSei, string inMei)
        {
            // Only an exactly empty inMei drops the space: ("Sei", "") gives "Sei", while a null
            // inMei gives "Sei " because concatenation treats null as empty.
            if (inMei == "") return inSei;
            return inSei + " " + inMei;
        }

        /// <summary>
        /// 設定値取得
        /// </summary>
        /// <returns></returns>
        public static object GetConfigValue(string inKey, object inDefault)
        {
            return new object();
        }

        /// <summary>
        /// 2つの担当者文字列が同じであるかを比較する。表記ゆれを自動で調整できるようにしている。
        /// </summary>
        /// <param name="inTrustee1"></param>
        /// <param name="inTrustee2"></param>
        /// <returns></returns>
        /// 
        public static bool IsEqualTrustee(string inTrustee1, string inTrustee2)
        {
            // Only letter case is evened out, so "ABC" and "abc" match while "A B" and "AB" do
            // not. A null argument throws.
            return inTrustee1.ToLower() == inTrustee2.ToLower();
        }
        /// <summary>
        /// 接続文字列取得
        /// </summary>
        /// <returns></returns>
        public static string GetDBConnectionString()
        {
            return GetConfigValue("ConnectionString", "none").ToString();
        }

        /// <summary>
        /// SqlConnection の取得
        /// </summary>
        /// <returns></returns>
        public static SqlConnection GetDBConnection()
        {
            return new SqlConnection(GetConfigValue("ConnectionString", "").ToString()); ;
        }

        /// <summary>
        /// NoneQuerySQLを実行する。
        /// </summary>
        /// <returns></returns>
        public static void ExecuteNoneQuerySQL(SqlConnection inConnection, string inSQL, SqlTransaction inTransaction)
        {
            //SQLを作る
            SqlCommand c = new SqlCommand(inSQL, inConnection, inTransaction);

            //接続していない場合は、開いておく。
            if (inConnection.State == ConnectionState.Closed)
            {
                // The connection is left open after the command runs, so closing it is up to the
                // caller. inTransaction may be null for a command outside any transaction.
                inConnection.Open();
            }

            //SQL実行
            c.ExecuteNonQuery();
        }

        /// <summary>
        /// SQLを実行する
        /// </summary>
        /// <returns></returns>
        public static SqlDataReader ExecuteSQL(SqlConnection inConnection, string inSQL, SqlTransaction inTransaction)
        {
            //SQLを作る
            SqlCommand c = new SqlCommand(inSQL, inConnection, inTransaction);

            //接続していない場合は、開いておく。
            if (inConnection.State == ConnectionState.Closed)
            {
                // The reader is returned while the connection stays open, and the caller must
                // close both the reader and the connection once reading ends.
                inConnection.Open();
            }

            //SQL実行
            return c.ExecuteReader();
        }

        /// <summary>
        /// action を実行する。成功するまで繰り返す。(デッキでの不安定な通信対策)
        /// </summary>
        /// <param name="inAction"></param>
        public static void TryRepeat(int timeout, Action inAction)
        {
            // count holds the failures so far, so timeout is a number of attempts and not a span
            // of time. There is no pause between attempts.
            var count = 0;
            var done = false;
            while (!done)
            {
                try
                {
                    inAction();
                    done = true;
                }
                catch
                {
                    //失敗回数が指定回数に達した場合は例外を投げる。
                    count++;
                    // With timeout 3, the first two failures are swallowed and the third is
                    // rethrown. With timeout 0 or 1, the first failure is rethrown.
                    if (count >= timeout)
                    {
                        // A bare throw rethrows the caught exception with its original stack
                        // trace.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// 文字列を SHA256でハッシュ化しそれを文字列にして返す。
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static string GetHashString(string target)
        {
            SHA256 sha256 = SHA256.Create();
            // A null target throws from GetBytes before any hashing takes place.
            byte[] bs = Encoding.UTF8.GetBytes(target);
            byte[] hs = sha256.ComputeHash(bs);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hs.Length; i++)
            {
                // Each of the 32 hash bytes is written as two lowercase hex digits, so the result
                // is always 64 characters long.
                sb.AppendFormat("{0:x2}", hs[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 例外から要約情報を文字列で返す
        /// </summary>
        /// <param name="inException"></param>
        /// <returns></returns>
        public static string GetExceptionSummary(Exception inException)
        {
            var text = "";
            for (Exception f = inException; f != null; f = f.InnerException)
            {
                // Each pass overwrites text, so the loop ends with the message of the innermost
                // exception. A null argument gives "".
                text = f.Message;
            }
            return text;
        }

        /// <summary>
        /// 例外から全ての例外情報を文字列で返す
        /// </summary>
        /// <param name="inException"></param>
        /// <returns></returns>
        public static string GetExceptionDetail(Exception inException)
        {
            var text = "";
            for (Exception f = inException; f != null; f = f.InnerException)
            {
                // Each deeper exception is put in front of the text built so far. For an outer A
                // with an inner B, the result is B's message and stack, then "=====", then A's
                // message and stack, then "=====", so the innermost exception comes first.
                text = string.Format("{1}{0}{2}{0}=====" + "{0}{3}", Environment.NewLine
                    , f.Message
                    , f.StackTrace
                    , text);
            }
            return text;
        }

        /// <summary>
        /// DataTableを作成する
        /// </summary>
        /// <param name="colNames"></param>
        /// <returns></returns>
        public static System.Data.DataTable CreateStanderdDataTable(string[] colNames)
        {
            DataTable ret = new DataTable();
            foreach (string f in colNames)
            {
                // Every column is typed string. A repeated name in colNames makes Columns.Add
                // throw DuplicateNameException.
                ret.Columns.Add(f, typeof(string));
            }
            return ret;
        }


        /// <summary>
        /// 指定されたファイルが存在せず、(ok)以下のファイルが存在しない場合は、
        /// 指定したファイルを返すのでそのまま使用する。
        /// 同じファイルが存在する場合は、(ok)以下を作成して、新規に作成できるファイル名を返す。
        /// </summary>
        /// <param name="inFile"></param>
        /// <returns></returns>
        public static string ValidFilePath(this string inFile)
        {
            //オリジナルファイル名
            string ret = inFile;

            //指定されたファイル名のファイルが存在する場合
            if (File.Exists(ret))
            {
                //パスを抽出する。
                string dirname = Path.GetDirectoryName(ret);

                //拡張子無しのファイル名を抽出する。
                string fileprefix = Path.GetFileNameWithoutExtension(ret);

                //拡張子を抽出する。
                string fileext = Path.GetExtension(ret);

                //連番を初期化する。
                int n = 0;

                //指定されたファイル名のファイルが存在する場合は以下のループで枝分かれさせる。
                while (File.Exists(ret))
                {
                    //100以下の場合は(x)をつけて重複を防ぐ
                    if (n < 100)
                    {
                        // n is raised before it is formatted, so when a.txt exists the loop tries
                        // a(1).txt, a(2).txt and so on up to a(100).txt, checking each one against
                        // the disk.
                        ret = Path.Combine(dirname, string.Format("{0}({1}){2}", fileprefix, ++n, fileext));
                    }
                    //100以上の場合は、_日時を新たに付ける。
                    else
                    {
                        string now = DateTime.Now.Ticks.ToString();
                        // When a(100).txt is also taken, the name gets the current Ticks value, as
                        // in a_<ticks>.txt, and the loop ends with that name.
                        ret = Path.Combine(dirname, string.Format("{0}_{1}{2}", fileprefix, now, fileext));

                        break;
                    }
                }
            }
            // A path with no existing file is returned as given. File.Exists is false for a
            // directory, so a folder path is also returned unchanged.
            return ret;
        }


        /// <summary>
        /// 文字列を暗号化する
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string EncryptString(string str, string key = EncodeKey)
        {
            //strが空かどうかをチェックする必要がある
            //http://msdn.microsoft.com/ja-jp/library/system.string.isnullorempty.aspx
            if (IsEmptyString(str))
            {
                // Both null and "" give String.Empty, and DecryptString maps String.Empty back to
                // String.Empty.
                return String.Empty;
            }

            //文字列をByte型配列に変換する
            byte[] bytesIn = System.Text.Encoding.UTF8.GetBytes(str);

            //DESCryptoServiceProviderオブジェクトの作成
            DESCryptoServiceProvider cryptography = new DESCryptoServiceProvider();

            //暗号化キーをバイト配列にする
            byte[] bytesKey = System.Text.Encoding.UTF8.GetBytes(key);

            //DESCryptoServiceProviderのキーと初期化ベクトルを設定
            cryptography.Key = ResizeBytesArray(bytesKey, cryptography.Key.Length);
            // The Key and IV are both cut or folded from the same key bytes to DES's 8-byte sizes,
            // and DecryptString derives them the same way.
            cryptography.IV = ResizeBytesArray(bytesKey, cryptography.IV.Length);

            //暗号化されたデータの書き込み用ストリーム
            MemoryStream msOut = new MemoryStream();

            //暗号化オブジェクトの作成
            ICryptoTransform encryptor = cryptography.CreateEncryptor();

            //書き込み用のCryptoStream作成
            CryptoStream csOut = new CryptoStream(msOut, encryptor, CryptoStreamMode.Write);

            //書き込む
            csOut.Write(bytesIn, 0, bytesIn.Length);
            // FlushFinalBlock writes the padded last block before msOut is read. With the default
            // padding, 5 input bytes become 8 bytes, or 12 Base64 characters, and 8 input bytes
            // become 16 bytes, or 24 characters.
            csOut.FlushFinalBlock();

            //暗号化されたバイトを取得
            byte[] encryptedBytes = msOut.ToArray();

            //閉じる
            csOut.Close();
            msOut.Close();

            //Base64で文字列に変更して結果を返す
            return System.Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// 文字列を復号化する
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string DecryptString(string str, string key = EncodeKey)
        {
            //strが空かどうかをチェックする必要がある
            //http://msdn.microsoft.com/ja-jp/library/system.string.isnullorempty.aspx
            if (IsEmptyString(str))
            {
                return String.Empty;
            }

            //DESCryptoServiceProviderオブジェクトの作成
            DESCryptoServiceProvider cryptography = new DESCryptoServiceProvider();

            //暗号化キーをバイト配列にする
            byte[] bytesKey = System.Text.Encoding.UTF8.GetBytes(key);

            //DESCryptoServiceProviderのキーと初期化ベクトルを設定
            cryptography.Key = ResizeBytesArray(bytesKey, cryptography.Key.Length);
            // Base64 text that is not valid throws FormatException in the next step. Bytes
            // encrypted under a different key typically fail the padding check with
            // CryptographicException during ReadToEnd. Neither exception is caught here.
            cryptography.IV = ResizeBytesArray(bytesKey, cryptography.IV.Length);

            //Base64で文字列をByte配列に戻す
            byte[] bytesIn = System.Convert.FromBase64String(str);

            //暗号化されたデータを読み込む為のストリーム
            System.IO.MemoryStream msIn = new System.IO.MemoryStream(bytesIn);

            //復号化オブジェクトの作成
            ICryptoTransform decryptor = cryptography.CreateDecryptor();

            //読み込み用のCryptoStream作成
            CryptoStream csIn = new CryptoStream(msIn, decryptor, CryptoStreamMode.Read);

            //復号化されたデータを取得するためのStreamReader作成
            StreamReader sr = new StreamReader(csIn, Encoding.UTF8);

            //復号化されたデータを取得する
            string result = sr.ReadToEnd();

            //閉じる
            sr.Close();
            csIn.Close();
            msIn.Close();

            return result;
        }

        //渡されたバイト型配列の配列数が、指定された長さと同じになるように変換する。
        private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
        {
            byte[] newBytes = new byte[newSize];
            //指定された長さが渡されたバイト型配列以上の時
            if (bytes.Length <= newSize)
            {
                // A key no longer than newSize is copied to the front and the rest stays zero, so
                // 3 bytes into 8 give b0, b1, b2, 0, 0, 0, 0, 0.
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[i] = bytes[i];
                }
            }
            //指定された長さが渡されたバイト型配列より短い時					
            else
            {
                int j = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    // A longer key is folded with XOR, wrapping around: 10 bytes into 8 give
                    // b0^b8, b1^b9, then b2 to b7 unchanged.
                    newBytes[j++] ^= bytes[i];
                    if (j >= newBytes.Length)
                    {
                        j = 0;
                    }
                }
            }
            return newBytes;
        }

        /// <summary>
        /// Google Analytics ApiによるApp起動イベントを登録する
        /// </summary>
        /// <param name="inScreen"></param>
        public static void GAAppStart(string inScreen)
        {
            // OS情報をGoogleAnalytics起動イベントに連携
            var mo = "";
            string subKeyName = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

            using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyName))
            {
                // A value missing from the key, such as CSDVersion, becomes "" and leaves an empty
                // field between the commas. The fields are joined in the order product name,
                // bitness, CSDVersion and build number.
                mo = string.Format("{0},{1},{2},{3}"
                    , rk.GetValue("ProductName", "")
                    , Environment.Is64BitOperatingSystem ? "64bit" : "32bit"
                    , rk.GetValue("CSDVersion", "")
                    , rk.GetValue("CurrentBuildNumber", ""));
            }
            // The joined text is passed to TrackEvent along with inScreen and the fixed text 実行環境.
            GoogleAnalyticsApi.TrackEvent(inScreen, "実行環境", mo, null, null);
        }


        /// <summary>
        /// 文字列が空または null かどうかを示す
        /// </summary>
        /// <param name="inString"></param>
        /// <returns></returns>
        public static bool IsEmptyString(this string inString)
        {
            // As an extension method, it can be called on a null string variable and returns true
            // instead of throwing.
            return (inString == null || inString.Length == 0);
        }

        /// <summary>
        /// クラスに設定されたラベルを取得する。無い場合はクラス名を返す。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetLabelAttr(this object obj)
        {
            var type = obj.GetType();
            // inherit is false, so only a LabelAttribute declared on the exact runtime type
            // counts. For example, DlgSettings gives "オプションダイアログ", while BaseWindow, which has
            // none, gives "BaseWindow".
            var attrs = (LabelAttribute[])type.GetCustomAttributes(typeof(LabelAttribute), false);
            if (attrs.Length > 0) return attrs[0].Value;
            return type.Name;
        }

        /// <summary>
        /// クラスに設定された名前を取得する。無い場合はクラス名を返す。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetNameAttr(this object obj)
        {
            var type = obj.GetType();
            // Same lookup as GetLabelAttr, using NameAttribute, and it also falls back to the
            // runtime type's name.
            var attrs = (NameAttribute[])type.GetCustomAttributes(typeof(NameAttribute), false);
            if (attrs.Length > 0) return attrs[0].Value;
            return type.Name;
        }

    }

    /// <summary>
    /// クラスに対するラベルの拡張メソッド
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property,
      AllowMultiple = false, Inherited = false)]
    public class LabelAttribute : Attribute
    {
        /// <summary>
        /// Set once by the constructor and read by GetLabelAttr.
        /// </summary>
        public string Value { get; private set; }
        public LabelAttribute(string value)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// クラスに対する名前の拡張メソッド
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property,
      AllowMultiple = false, Inherited = false)]
    public class NameAttribute : Attribute
    {
        /// <summary>
        /// Set once by the constructor and read by GetNameAttr.
        /// </summary>
        public string Value { get; private set; }
        public NameAttribute(string value)
        {
            this.Value = value;
        }
    }

}
