/*
 * Static helpers shared across the program. They include lenient converters that turn an object
 * into a typed value or fall back to a caller-supplied default, and thin SqlClient wrappers that
 * open a closed connection before running a command. The rest are exception-chain formatters, a
 * free-file-name finder, SHA-256 hex hashing and DES string encryption. EncryptString and
 * DecryptString both derive their key and IV from one key string through ResizeBytesArray, so a
 * value encrypted under one key string can only be read back with that same string. IgnoreError is
 * the swallow-everything wrapper that ENConnect places around its remote calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Text;

namespace ElriVia
{
    public static class Common
    {
        /// <summary>
        /// Key string that EncryptString and DecryptString use when no key argument is passed;
        /// changing it means strings encrypted under the previous value can no longer be decrypted
        /// with the defaults.
        /// </summary>
        public const string EncodeKey = "ENCRYPTION_KEY_PLACEHOLDER";

        #region=====[ エラー無視処理 ]======

        /// <summary>エラーを無視して処理</summary>
        public static void IgnoreError(Action t)
        {
            // Every exception from the action is discarded, so callers learn of failure only
            // through state the action did or did not set before it threw, as ENConnect does with
            // its result flags.
            try
            {
                t();
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region=====[ 一般関数 ]======

        /// <summary>指定日数差を返す</summary>
        public static Int32 GetNumberOfDays(DateTime inNewDate, DateTime inOldDate)
        {
            // Both times are cut to midnight first, so only calendar days count: 23:59 on one day
            // against 00:01 on the next gives 1, two times on the same day give 0, and the result
            // is negative when inNewDate is the earlier one.
            return inNewDate.Date.Subtract(inOldDate.Date).Days;
        }

        /// <summary>文字列の先頭が指定した文字列((大文字と小文字の区別を無視))で発見できるかをチェックする</summary>
        public static Boolean StartsWithIC(string inLHS, string inRHS)
        {
            // Both sides are lowered with the current culture before comparing; an empty inRHS
            // always matches, and a null on either side throws.
            return inLHS.ToLower().StartsWith(inRHS.ToLower());
        }

        ///<summary>閉じているコネクションを開く</summary>
        public static void PrepareConnection(SqlConnection inConnection)
        {
            // Only a Closed connection is opened, so a connection that is already open is left as
            // it is and can be passed in repeatedly.
            if (inConnection.State == ConnectionState.Closed)
            {
                inConnection.Open();
            }
        }

        /// <summary>指定文字列先頭から指定文字列と同じ部分を取り除く</summary>
        /// <param name="inPath">対象文字列</param>
        /// <param name="inStart">トリミング文字列１</param>
        ///<comment>２文字列は大文字と小文字は区別しない</comment>
        public static string TrimmingStartsWithIC(string inPath, string inStart)
        {
            // The prefix test ignores case, but the cut is by inStart.Length, so "C:\Data\x.txt"
            // trimmed by "c:\data\" gives "x.txt" with the remainder's casing kept.
            if (Common.StartsWithIC(inPath, inStart))
            {
                return inPath.Substring(inStart.Length);
            }
            else
            {
                return inPath;
            }
        }


        #region  nullの場合defValue、それ以外ToXxxx()を呼ぶ
        /// <summary>nullの場合defValue、それ以外ToBool()を呼ぶ</summary>
        public static Boolean ToBoolDef(object inValue, Boolean defValue)
        {
            // Conversion order shared by the ToXxxDef methods below: null returns the default, a
            // value already boxed as the target type is unboxed, anything else goes through
            // ToString and TryParse, and a failed parse or any exception yields the default.
            Boolean OutValue = false;
            if (inValue == null) { return defValue; }

            try
            {
                Boolean? InValue = inValue as Boolean?;

                if (InValue != null)
                {
                    return (Boolean)InValue;
                }

                else
                {
                    // Boolean.TryParse accepts only "True" or "False", ignoring case, so 1, "1" or
                    // "yes" all return defValue.
                    if (Boolean.TryParse(inValue.ToString(), out OutValue))
                    {
                        return OutValue;
                    }
                }
            }
            catch { }

            return defValue;
        }
        /// <summary>nullの場合defValue、それ以外ToInt32()を呼ぶ</summary>
        public static Int32 ToIntDef(object inValue, Int32 defValue)
        {
            Int32 OutValue = 0;
            if (inValue == null) { return defValue; }

            try
            {
                // The as Int32? unboxing succeeds only for a boxed int; a boxed long or short is
                // not an Int32 and takes the string path, so 5L still gives 5 through "5".
                Int32? InValue = inValue as Int32?;

                if (InValue != null)
                {
                    return (Int32)inValue;
                }
                else if (inValue.GetType().IsEnum == true)
                {
                    // A boxed enum whose underlying type is int unboxes straight to its numeric
                    // value; an enum with another underlying type makes this cast throw, and the
                    // catch returns defValue.
                    return (Int32)inValue;
                }
                else
                {
                    // Int32.TryParse uses the current culture and rejects decimals and
                    // out-of-range text, so "12.5" or "3000000000" return defValue.
                    if (Int32.TryParse(inValue.ToString(), out OutValue))
                    {
                        return OutValue;
                    }
                }
            }
            catch { }

            return defValue;
        }
        /// <summary>nullの場合defValue、それ以外ToInt32()を呼ぶ</summary>
        public static Int32 StrToIntDef(string inValue, Int32 defValue)
        {
            if (inValue == null) { return defValue; }

            try
            {
               // Unlike ToIntDef, this takes only strings and uses Int32.Parse, so it is a format
               // or overflow exception that routes to defValue.
               return Int32.Parse(inValue);
 
            }
            catch (Exception ex)
            {
                return defValue;
            }

        }

        /// <summary>nullの場合defValue、それ以外ToInt64()を呼ぶ</summary>
        public static Int64 ToInt64Def(object inValue, Int64 defValue)
        {
            Int64 OutValue = 0;
            if (inValue == null) { return defValue; }

            try
            {
                Int64? InValue = inValue as Int64?;

                if (InValue != null)
                {
                    return (Int64)InValue;
                }
                else
                {
                    // There is no enum branch here, so a boxed enum converts only if its ToString
                    // text parses, which a named enum value such as "Red" does not.
                    if (Int64.TryParse(inValue.ToString(), out OutValue))
                    {
                        return OutValue;
                    }
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>nullの場合defValue、それ以外ToString()を呼ぶ</summary>
        public static String ToStrDef(object inValue, String defValue)
        {

            if (inValue == null) { return defValue; }

            try
            {
                // ToString can be overridden and can throw, so its exception is caught and turned
                // into defValue.
                return inValue.ToString();
            }
            catch (Exception ex)
            {
                return defValue;
            }

        }

        /// <summary>nullの場合defValue、それ以外DateTimeに変換する</summary>
        public static DateTime ToDateTime(object inValue, DateTime defValue)
        {
            DateTime OutValue = new DateTime();

            try
            {
                // The null check sits inside the try here, unlike the other converters, but the
                // outcome is the same: null returns defValue.
                if (inValue == null) { return defValue; }

                DateTime?  InValue = inValue as DateTime?;

                if (InValue != null)
                {
                    return (DateTime)InValue;
                }
                else
                {
                    // DateTime.TryParse reads the string with the current culture, so the same
                    // text can parse differently under different regional settings.
                    if (DateTime.TryParse(inValue.ToString(), out OutValue))
                    {
                        return OutValue;
                    }
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>nullの場合defValue、それ以外Double.Parse()を呼ぶ</summary>
        public static Double ToDoubleDef(object inValue, Double defValue)
        {
            Double OutValue = 0;
            if (inValue == null) { return defValue; }

            try
            {
                Double? InValue = inValue as Double?;

                if (InValue != null)
                {
                    return (Double)InValue;
                }
                else
                {
                    // Double.TryParse also follows the current culture for its decimal separator;
                    // a boxed float or decimal is not a Double and goes through this string path.
                    if (Double.TryParse(inValue.ToString(), out OutValue))
                    {
                        return OutValue;
                    }
                }
            }
            catch { }

            return defValue;
        }


        /// <summary>nullの場合defValue、それ以外ToInt64()を呼ぶ</summary>
        public static Int64 ToLongDef(object inValue, Int64 defValue)
        {
            // Same steps and results as ToInt64Def, so the two give identical output for any
            // input.
            Int64 OutValue = 0;
            if (inValue == null) { return defValue; }

            try
            {
                Int64? InValue = inValue as Int64?;

                if (InValue != null)
                {
                    return (Int64)InValue;
                }
                else
                {
                    if (Int64.TryParse(inValue.ToString(), out OutValue))
                    {
                        return OutValue;
                    }
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>nullの場合defValue、それ以外ToInt16()を呼ぶ</summary>
        public static Int16 ToShortDef(object inValue, Int16 defValue)
        {
            Int16 OutValue = 0;
            if (inValue == null) { return defValue; }

            try
            {
                Int16? InValue = inValue as Int16?;

                if (InValue != null)
                {
                    return (Int16)inValue;
                }
                else
                {
                    // Text outside -32768..32767, such as "40000", fails Int16.TryParse and
                    // returns defValue.
                    if (Int16.TryParse(inValue.ToString(), out OutValue))
                    {
                        return OutValue;
                    }
                }
            }
            catch { }

            return defValue;
        }


        #endregion


        ///<summary>姓と名のスペース付きフルネームを取得する</summary>
        public static String MakeFullName(String inSei, String inMei)
        {
            // Only an exactly empty given name drops the separator: ("A", "") gives "A", while
            // ("A", "B") gives "A B".
            if (inMei == "")
            {
                return inSei;
            }

            return inSei + " " + inMei;

        }


        /// <summary>アプリケーション設定の取得（現在は常に新しいObjectを返す）</summary>
        /// <param name="inKey">設定ファイル上のキー文字列</param>
        /// <param name="inDefault">既定値（未使用）</param>
        public static Object GetConfigValue(String inKey, Object inDefault)
        {

            return new Object();

        }

        /// <summary>NT同一ユーザ識別用文字列比較</summary>
        public static Boolean IsEqualTrustee(string inTrustee1, string inTrustee2)
        {
            // Both names are lowered with the current culture before ==, so differently cased
            // spellings of the same account compare equal; a null argument throws.
            return inTrustee1.ToLower() == inTrustee2.ToLower();
        }

        ///<summary>汎用DB接続文字列取得</summary>
        public static String GetDBConnectionString()
        {
            return Common.GetConfigValue("ConnectionString", "none").ToString();
        }

        ///<summary>汎用DB接続取得</summary>
        public static SqlConnection GetDBConnection()
        {
            // The SqlConnection is returned unopened; PrepareConnection or the Execute helpers
            // open it on first use, and the caller owns closing and disposing it.
            return new SqlConnection(Common.GetConfigValue("ConnectionString", "").ToString());
        }

        ///<summary>取得データのないＳＱＬを発行する（トランザクションあり）</summary>
        public static void ExecuteNoneQuerySQL(SqlConnection inConnection, String inSQL, SqlTransaction inTransaction)
        {
            // The command is bound to the caller's transaction, which may be null for no
            // transaction; the connection is opened if closed and is left open afterwards for the
            // caller.
            SqlCommand cmd = new SqlCommand(inSQL, inConnection, inTransaction);

            if (inConnection.State == ConnectionState.Closed)
            {
                inConnection.Open();
            }

            cmd.ExecuteNonQuery();
        }

        ///<summary>ＳＱＬを実行し結果を返す</summary>
        public static SqlDataReader ExecuteSQL(SqlConnection inConnection, String inSQL, SqlTransaction inTransaction)
        {
            SqlCommand cmd = new SqlCommand(inSQL, inConnection, inTransaction);

            if (inConnection.State == ConnectionState.Closed)
            {
                inConnection.Open();
            }

            // The reader is returned still open and keeps the connection busy until the caller
            // closes it; neither the reader nor the command is disposed here.
            return cmd.ExecuteReader();
        }

        ///<summary>条件ＯＫが成功するまで繰り返す</summary>
        ///<param name="timeout">繰り返し回数</param>
        ///<param name="inAction">繰り返す処理</param>
        public static void TryRepeat(int timeout, Action inAction)
        {
            // timeout counts attempts, not time: with 3 the action runs at most three times and
            // the third failure is rethrown with its original stack, while with 0 or 1 the first
            // failure is rethrown.
            int count = 0;
            for (bool ok = false; !ok; )
            {
                try
                {
                    inAction();
                    // ok is set only after the action returns without throwing, which is what ends
                    // the loop.
                    ok = true;
                }
                catch
                {
                    if (++count >= timeout)
                        throw;
                }
            }
        }


        ///<summary>文字列のハッシュ値を求める</summary>
        ///<param name="target">ハッシュ値を求める文字列</param>
        public static string GetHashString(string target)
        {
            //SHA256の作成
            SHA256 sha256 = SHA256.Create();
            // The UTF-8 bytes are hashed, so the same text gives the same digest on every machine
            // whatever its culture.
            byte[] bs = Encoding.UTF8.GetBytes(target);
            byte[] hash = sha256.ComputeHash(bs);

            //文字列に変換
            StringBuilder sb = new StringBuilder();
            // Each of the 32 SHA-256 bytes becomes two lowercase hex digits, giving a 64-character
            // string.
            for (int i = 0; i < hash.Length; i++)
            {
                //16進数2文字に変換
                sb.AppendFormat("{0:x2}", hash[i]);
            }

            return sb.ToString();
        }


        #region========= 例外サマリー &　例外詳細 　========

        /// <summary>例外サマリーを編集する</summary>
        public static String GetExceptionSummary(Exception inException)
        {
            String result = "";
            // Walking to the end of the InnerException chain keeps only the innermost message: for
            // an outer wrapper around an inner cause, the cause's message is returned; a null
            // exception gives an empty string.
            for (Exception wEx = inException; wEx != null; wEx = wEx.InnerException)
            {
                result = wEx.Message;
            }

            return result;
        }

        /// <summary>例外詳細を編集する</summary>
        public static String GetExceptionDetail(Exception inException)
        {
            String result = "";
            for (Exception wEx = inException; wEx != null; wEx = wEx.InnerException)
            {
                // Each level is prepended to what came before, so the innermost exception's
                // message and stack trace come first and the outermost's last, each block followed
                // by a ===== separator line.
                result = wEx.Message + Environment.NewLine
                   + wEx.StackTrace + Environment.NewLine
                   + "=====" + Environment.NewLine
                   + result;
            }

            return result;
        }

        #endregion

        ///<comment>DataTableの作成：コードの列名で作成する。型はとりあえず、stringにした</comment>
        public static DataTable CreateStanderdDataTable(string[] colNames)
        {
            DataTable dt = new DataTable();

            // Every column is typed string; a duplicate name in colNames makes Columns.Add throw
            // DuplicateNameException.
            foreach (var n in colNames)
            {
                dt.Columns.Add(n, typeof(string));
            }

            return dt;
        }

        /// <summary>ファイル存在チェック及び存在する場合末尾に番号付して存在しないパスを返す（1から100まで付番、以降はTicks付与）</summary>
        public static String ValidFilePath(String inFile)
        {
            //コードから与えられるファイル文字列
            String dyFilePath = inFile;

            // A path that does not exist yet is returned unchanged.
            if (System.IO.File.Exists(dyFilePath) == true)
            {

                string dir = System.IO.Path.GetDirectoryName(dyFilePath);               // "c:\Directory"  
                string fileTitle = Path.GetFileNameWithoutExtension(dyFilePath);        // "File"  
                string extFile = Path.GetExtension(dyFilePath);                         // ".Ext" 
                int i = 0;

                // Tries File(1).Ext through File(100).Ext in order and returns the first of these
                // that does not exist.
                while (File.Exists(dyFilePath) == true)
                {
                    if (i < 100)
                    {
                        dyFilePath = Path.Combine(dir, string.Format("{0}({1}){2}", fileTitle, ++i, extFile));  // "c:\Directory\File(1).Ext"
                    }
                    else
                    {
                        // Once all candidates up to File(100) exist, i has reached 100, the
                        // current DateTime.Ticks value replaces the counter, and the loop ends
                        // with that name.
                        dyFilePath = Path.Combine(dir, string.Format("{0}_{1}{2}", fileTitle, DateTime.Now.Ticks, extFile));  // "c:\Directory\File_Ticks.Ext"
                        break;
                    }

                }
            }

            return dyFilePath;

        }


        #region DES アルゴリズムによる 暗号化／復号化

        ///<summary>DESアルゴリズムにより暗号化する</summary>
        ///<param name="str">暗号化したい文字列(Base64エンコード文字列を返す)</param>
        ///<param name="key">暗号化キー文字列(省略可)</param>
        public static string EncryptString(string str, string key = EncodeKey)
        {
            //空文字列の場合は、暗号化しない
            if (IsEmptyString(str))
            {
                // Null and empty input both give an empty string, and DecryptString does the same,
                // so an empty value round-trips without touching DES.
                return string.Empty;
            }

            //文字列をバイト型配列に変換する
            byte[] bytesBuff = Encoding.UTF8.GetBytes(str);

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            //共有キーを設定
            byte[] bytesKey = Encoding.UTF8.GetBytes(key);
            // DES uses an 8-byte key and an 8-byte IV, so the UTF-8 key bytes are fitted to each
            // length by ResizeBytesArray; both come from the same bytes, so a given plaintext and
            // key always produce the same ciphertext.
            des.Key = ResizeBytesArray(bytesKey, des.Key.Length);
            des.IV = ResizeBytesArray(bytesKey, des.IV.Length);

            //暗号化したデータの出力先ストリーム
            MemoryStream ms = new MemoryStream();

            //des暗号化オブジェクト作成
            ICryptoTransform desEncrypt = des.CreateEncryptor();

            //出力ストリームとdes暗号化オブジェクトを指定してCryptoStreamを作成する
            CryptoStream cryptStream = new CryptoStream(ms, desEncrypt, CryptoStreamMode.Write);

            //CryptoStreamに暗号化するデータを書き込む
            cryptStream.Write(bytesBuff, 0, bytesBuff.Length);

            //最後に必ずFlushFinalBlockを呼ぶ
            cryptStream.FlushFinalBlock();

            //ストリームから暗号化されたデータを取り出す
            byte[] result = ms.ToArray();

            //リソースを解放する
            cryptStream.Close();
            ms.Close();

            // The ciphertext is Base64-encoded so it can be stored as text; with the default PKCS7
            // padding a 5-byte plaintext fills one 8-byte block, which encodes to 12 characters.
            return Convert.ToBase64String(result);
        }


        ///<summary>文字列をDESで複合化する</summary>
        ///<param name="str">復号化したい文字列（Base64エンコード文字列）</param>
        ///<param name="key">暗号化キー文字列(省略可)</param>
        public static string DecryptString(string str, string key = EncodeKey)
        {
            // Null or empty input returns an empty string, matching what EncryptString produces
            // for it.
            if (IsEmptyString(str))
            {
                return string.Empty;
            }

            //DES暗号化オブジェクトを作成
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            //共有キーを設定
            byte[] bytesKey = Encoding.UTF8.GetBytes(key);

            des.Key = ResizeBytesArray(bytesKey, des.Key.Length);
            // Key and IV must be derived exactly as in EncryptString, or the final block fails to
            // unpad or the text comes out garbled.
            des.IV = ResizeBytesArray(bytesKey, des.IV.Length);

            //復号化したいデータ
            byte[] bytesBuff = Convert.FromBase64String(str);

            // Convert.FromBase64String has already thrown FormatException for text that is not
            // Base64, and errors from the stream reads below also reach the caller uncaught.
            MemoryStream ms = new MemoryStream(bytesBuff);

            //des複合化オブジェクト作成
            ICryptoTransform desDecrypt = des.CreateDecryptor();

            //入力ストリームとdes暗号化オブジェクトを指定してCryptoStreamを作成する
            CryptoStream cryptStream = new CryptoStream(ms, desDecrypt, CryptoStreamMode.Read);

            //復号化されたデータを取得するためのStreamReaderを作成する
            StreamReader srDecrypt = new StreamReader(cryptStream, Encoding.UTF8);

            //復号化されたデータを取り出す
            string result = srDecrypt.ReadToEnd();

            //リソースを解放する
            srDecrypt.Close();
            cryptStream.Close();
            ms.Close();

            return result;
        }

        ///<summary>バイト配列のリサイズ</summary>
        ///<param name="bytes">バイト配列</param>
        ///<param name="newSize">新しいサイズ</param>
        private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
        {
            // The new array starts zeroed, so a key shorter than newSize is padded with zero
            // bytes: a 5-byte key fills slots 0-4 and leaves slots 5-7 at zero.
            byte[] NEW_ARRAY = new byte[newSize];

            //指定した値の方が大きい場合はそのままコピーする
            if (bytes.Length <= newSize)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    NEW_ARRAY[i] = bytes[i];
                }

            }
            else
            {
                // A longer key is folded in by XOR, wrapping around: a 10-byte key into 8 slots
                // puts bytes 0-7 into slots 0-7 and then XORs bytes 8 and 9 into slots 0 and 1, so
                // every key byte affects the result.
                int sourceIndex = 0;

                for (int i = 0; i < bytes.Length; i++)
                {

                    NEW_ARRAY[sourceIndex++] ^= bytes[i];

                    if (sourceIndex >= NEW_ARRAY.Length)
                    {

                        sourceIndex = 0;

                    }

                }

            }

            return NEW_ARRAY;

        }


        ///<summary>文字列Empty文字列ONLY</summary>
        ///<param name="inString">判定文字列</param>
        public static Boolean IsEmptyString(string inString)
        {
            // Only null and zero length count as empty; a string of spaces is not empty.
            return ((inString == null) || (inString.Length == 0));
        }
        #endregion 

        #endregion 

    }
}
