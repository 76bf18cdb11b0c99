/*
 * Static helpers used across the program: lenient converters that turn a boxed or textual value
 * into bool, int, long, short, double, DateTime or string and return a caller-supplied default
 * instead of throwing, plus case-insensitive string checks, thin SqlConnection and SqlCommand
 * wrappers, a retry loop, SHA-256 hex hashing, exception-chain formatting and a file-name picker
 * that avoids overwriting. Each converter takes the same steps: null gives the default, a boxed
 * value of the exact type is unboxed, any other value is parsed from its ToString text, and any
 * exception is caught and turned into the default. The SQL helpers open a closed connection
 * themselves, so a connection can be passed straight from GetDBConnection. None of the methods
 * keep shared state.
 */
namespace JalsaLia
{
    using System;
    using System.Data;
    using System.Text;
    using System.Security.Cryptography;
    using System.Data.SqlClient;
    using System.IO;

    /// <summary>
    /// 取敢えず拝借したCommon.cs
    /// </summary>
    public static class Common
    {
        #region Generic Common
        #region Generic Common

        /// <summary>
        /// 日数計算
        /// </summary>
        /// <param name="inNewDate">比較日</param>
        /// <param name="inOldDate">基準日</param>
        /// <returns>比較日 - 基準日</returns>
        public static int GetNumberOfDays(DateTime inNewDate, DateTime inOldDate)
        {
            // Both sides are cut to midnight before subtracting, so the count is in whole calendar
            // days: 23:59 on one day against 00:01 on the next gives 1, and a newer date that
            // falls before the base gives a negative number.
            return (inNewDate.Date - inOldDate.Date).Days;
        }

        /// <summary>
        /// 文字列の起点で文字列比較。比較文字は大文字小文字関係無く
        /// </summary>
        /// <param name="inLHS">比較される文字列</param>
        /// <param name="inRHS">開始文字列</param>
        /// <returns>true/false</returns>
        public static bool StartsWithIC(string inLHS, string inRHS)
        {
            // Both strings are lowercased before the prefix test, so "C:\" matches "c:\aaa"; a
            // null argument throws NullReferenceException rather than returning false.
            return inLHS.ToLower().StartsWith(inRHS.ToLower());
        }

        /// <summary>
        /// SQLConnectionがクローズしていたときにOpenする
        /// </summary>
        /// <param name="inConnection">C#のSQLConectionクラスインスタンス</param>
        public static void PrepareConnection(SqlConnection inConnection)
        {
            // Only the Closed state triggers Open and an open connection is left alone, so this
            // can be called before every command.
            if (inConnection.State == ConnectionState.Closed)
            {
                inConnection.Open();
            }
        }

        /// <summary>
        /// 指定文字列で始まれば先頭文字を取る。比較は大文字小文字関係無く
        /// inPathが"c:\aaa"でinStartが"C:\"ならば"aaa"を返す
        /// </summary>
        /// <param name="inPath">分割されるパス</param>
        /// <param name="inStart">起点となる文字列</param>
        /// <returns>トリミングされた文字列</returns>
        public static string TrimmingStartsWithIC(string inPath, string inStart)
        {
            if (Common.StartsWithIC(inPath, inStart))
            {
                // The cut length comes from inStart, which matched ignoring case, so the rest of
                // inPath keeps its own casing.
                return inPath.Substring(inStart.Length);
            }

            // With no prefix match, inPath comes back unchanged rather than as an empty string.
            return inPath;
        }

        /// <summary>
        /// Boolに変換。変換に失敗したならば既定値を返す
        /// </summary>
        /// <param name="inValue">変換オブジェクト</param>
        /// <param name="defValue">変更失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static bool ToBoolDef(object inValue, bool defValue)
        {
            if (inValue == null)
            {
                return defValue;
            }

            try
            {
                // A boxed bool is returned directly; any other type falls through to text parsing.
                bool? valueBool = inValue as bool?;
                if (valueBool.HasValue)
                {
                    return valueBool.Value;
                }

                bool valueBoolTry;
                // bool.TryParse accepts "true" or "false" in any case, so "TRUE" gives true, while
                // "1" or "yes" fail and the default is returned.
                if (bool.TryParse(inValue.ToString(), out valueBoolTry))
                {
                    return valueBoolTry;
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>
        /// Intに変換。変換に失敗したならば既定値を返す
        /// </summary>
        /// <param name="inValue">変換オブジェクト</param>
        /// <param name="defValue">変更失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static int ToIntDef(object inValue, int defValue)
        {
            if (inValue == null)
            {
                return defValue;
            }

            try
            {
                // The 'as int?' test succeeds only for a boxed int; a boxed long 5 or short 5
                // misses here and reaches TryParse as the text "5", giving 5.
                int? valueInt = inValue as int?;
                if (valueInt.HasValue)
                {
                    return valueInt.Value;
                }

                // Convert は int 以外を基にする列挙値も受ける (ボックス解除のキャストは int だけ)
                if (inValue.GetType().IsEnum)
                {
                    // An enum value outside the int range makes Convert throw OverflowException,
                    // which the catch turns into the default.
                    return Convert.ToInt32(inValue);
                }

                int valueIntTry;
                // Text that is not a whole number, such as "2.5", or that exceeds the int range,
                // such as "3000000000", fails TryParse and leads to the default.
                if (int.TryParse(inValue.ToString(), out valueIntTry))
                {
                    return valueIntTry;
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>
        /// 文字列をintに変換
        /// </summary>
        /// <param name="inValue">変換オブジェクト</param>
        /// <param name="defValue">変更失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static int StrToIntDef(string inValue, int defValue)
        {
            if (inValue == null) return defValue;

            try
            {
                // int.Parse throws on "", on non-numeric text and on overflow, and each of these
                // is caught to return defValue.
                return int.Parse(inValue);
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// Int64に変換。変換に失敗したならば既定値を返す
        /// </summary>
        /// <param name="inValue">変換オブジェクト</param>
        /// <param name="defValue">変更失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static Int64 ToInt64Def(object inValue, Int64 defValue)
        {
            if (inValue == null)
            {
                return defValue;
            }

            try
            {
                // Only a boxed long unboxes here; a boxed int 7 goes through its text "7" and
                // comes back as 7.
                Int64? valueInt64 = inValue as Int64?;
                if (valueInt64.HasValue)
                {
                    return valueInt64.Value;
                }

                Int64 valueInt64Try;
                if (Int64.TryParse(inValue.ToString(), out valueInt64Try))
                {
                    return valueInt64Try;
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>
        /// 分かり易くstring型に変換
        /// </summary>
        /// <param name="inValue">変換オブジェクト</param>
        /// <param name="defValue">変更失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static string ToStrDef(object inValue, string defValue)
        {
            if (inValue == null)
            {
                return defValue;
            }

            try
            {
                // If the value's own ToString throws, the default is returned; if it returns null,
                // that null is passed through.
                return inValue.ToString();
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// DateTimeに変換
        /// </summary>
        /// <param name="inValue">変換オブジェクト</param>
        /// <param name="defValue">変更失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static DateTime ToDateTime(object inValue, DateTime defValue)
        {
            try
            {
                if (inValue == null)
                {
                    return defValue;
                }

                // A boxed DateTime is returned unchanged, including its Kind.
                DateTime? valueDate = inValue as DateTime?;
                if (valueDate.HasValue)
                {
                    return valueDate.Value;
                }

                DateTime valueDateTry;
                // DateTime.TryParse reads the text with the current culture, so the same string
                // may parse differently under other regional settings; unparseable text gives the
                // default.
                if (DateTime.TryParse(inValue.ToString(), out valueDateTry))
                {
                    return valueDateTry;
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>
        /// Doubleに変換。変換に失敗したならば既定値を返す
        /// </summary>
        /// <param name="inValue">変換オブジェクト</param>
        /// <param name="defValue">変更失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static double ToDoubleDef(object inValue, double defValue)
        {
            if (inValue == null)
            {
                return defValue;
            }

            try
            {
                // A boxed int 3 is not a double, so it reaches TryParse as "3" and comes back as
                // 3.0.
                double? valueDouble = inValue as double?;
                if (valueDouble.HasValue)
                {
                    return valueDouble.Value;
                }

                double valueDoubleTry;
                // double.TryParse uses the current culture, so the decimal separator it expects
                // depends on regional settings.
                if (double.TryParse(inValue.ToString(), out valueDoubleTry))
                {
                    return valueDoubleTry;
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>
        /// Long値に変換。変換に失敗したならば既定値を返す
        /// </summary>
        /// <param name="inValue">変換オブジェクト</param>
        /// <param name="defValue">変更失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static Int64 ToLongDef(object inValue, Int64 defValue)
        {
            if (inValue == null)
            {
                return defValue;
            }

            try
            {
                // Same steps and results as ToInt64Def.
                Int64? valueLong = inValue as Int64?;
                if (valueLong.HasValue)
                {
                    return valueLong.Value;
                }

                Int64 valueLongTry;
                if (Int64.TryParse(inValue.ToString(), out valueLongTry))
                {
                    return valueLongTry;
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>
        /// Shortに変換。変換に失敗したならば既定値を返す
        /// </summary>
        /// <param name="inValue">変換オブジェクト</param>
        /// <param name="defValue">変更失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static short ToShortDef(object inValue, short defValue)
        {
            if (inValue == null)
            {
                return defValue;
            }

            try
            {
                short? valueShort = inValue as short?;
                if (valueShort.HasValue)
                {
                    return valueShort.Value;
                }

                short valueShortTry;
                // short.TryParse fails for text outside -32768 to 32767, so a boxed int 40000
                // yields defValue.
                if (short.TryParse(inValue.ToString(), out valueShortTry))
                {
                    return valueShortTry;
                }
            }
            catch { }

            return defValue;
        }

        /// <summary>
        /// 姓と名から連続した姓名を作成
        /// </summary>
        /// <param name="inSei">名字</param>
        /// <param name="inMei">名前</param>
        /// <returns>連続した姓名</returns>
        public static string MakeFullName(string inSei, string inMei)
        {
            // Only an exact empty given name drops the separator: ("X", "") gives "X" and ("X",
            // "Y") gives "X Y"; a null given name is not "", so it takes the second branch and
            // yields "X " with a trailing space.
            if (inMei == "")
            {
                return inSei;
            }
            else
            {
                return inSei + " " + inMei;
            }
        }

        /// <summary>
        /// コンフィグファイルから値を取得します
        /// ※現在は常に新しいオブジェクトを返します
        /// </summary>
        /// <param name="inKey">キー</param>
        /// <param name="inDefault">デフォルト値</param>
        /// <returns>新しいオブジェクト</returns>
        public static object GetConfigValue(string inKey, object inDefault)
        {
            return (new object());
        }

        /// <summary>
        /// 署名者が一致するかを調べる
        /// </summary>
        /// <param name="inTrustee1">署名者1</param>
        /// <param name="inTrustee2">署名者2</param>
        /// <returns>署名者が一致したときtrue,一致しなかったらfalse</returns>
        public static bool IsEqualTrustee(string inTrustee1, string inTrustee2)
        {
            // Equality ignores case by lowercasing both sides; a null argument throws.
            return inTrustee1.ToLower() == inTrustee2.ToLower();
        }

        /// <summary>
        /// データベースの接続文字列を取得する
        /// このメソッドを経由して取得するのは深い意味はなく、配置場所がここが一番適当なため
        /// </summary>
        /// <returns>データベース接続文字列</returns>
        public static string GetDBConnectionString()
        {
            return GetConfigValue("ConnectionString", "none").ToString();
        }

        /// <summary>
        /// データベースと接続している接続オブジェクトを生成する
        /// </summary>
        /// <returns>SqlConnectionオブジェクト</returns>
        public static SqlConnection GetDBConnection()
        {
            // The returned connection is not yet open; PrepareConnection and the Execute methods
            // open it when it is closed, and the caller owns disposing it.
            return new SqlConnection(GetConfigValue("ConnectionString", "").ToString());
        }

        /// <summary>
        /// SQLを実行する
        /// </summary>
        /// <param name="inConnection">データベースへのコネクション</param>
        /// <param name="inSQL">実行するSQL</param>
        /// <param name="inTransaction">トランザクション</param>
        public static void ExecuteNoneQuerySQL(SqlConnection inConnection, string inSQL, SqlTransaction inTransaction)
        {
            // Building the command before opening works because SqlCommand uses the connection
            // only when it executes; inTransaction may be null, but when given it must belong to
            // inConnection.
            var command = new SqlCommand(inSQL, inConnection, inTransaction);
            // Only Closed triggers Open; a connection in any other state is used as it is.
            if (inConnection.State == ConnectionState.Closed)
            {
                inConnection.Open();
            }

            // The affected-row count returned by ExecuteNonQuery is discarded.
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// SQLを実行する
        /// </summary>
        /// <param name="inConnection">データベースへのコネクション</param>
        /// <param name="inSQL">実行するSQL</param>
        /// <param name="inTransaction">トランザクション</param>
        /// <returns>実行した結果</returns>
        public static SqlDataReader ExecuteSQL(SqlConnection inConnection, string inSQL, SqlTransaction inTransaction)
        {
            var command = new SqlCommand(inSQL, inConnection, inTransaction);
            if (inConnection.State == ConnectionState.Closed)
            {
                inConnection.Open();
            }

            // The reader keeps the connection busy until it is closed, so the caller must dispose
            // it before running another command on the same connection, unless multiple active
            // result sets are enabled.
            return command.ExecuteReader();
        }

        /// <summary>
        /// エラーが発生したら繰り返す
        /// </summary>
        /// <param name="timeout">繰り返す回数</param>
        /// <param name="inAction">実行する命令</param>
        public static void TryRepeat(int timeout, Action inAction)
        {
            // err counts failed attempts; there is no delay between one attempt and the next.
            int err = 0;
            bool isDone = false;
            while (!isDone)
            {
                try
                {
                    inAction();
                    isDone = true;
                }
                catch
                {
                    err++;
                    // With timeout 3, three failures in a row rethrow the third exception, while
                    // fail, fail, success returns normally; a timeout of 1 or less rethrows on the
                    // first failure.
                    if (err >= timeout)
                    {
                        // The bare throw rethrows the caught exception with its original stack
                        // trace.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// 文字列をhash文字列に変換する
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <returns>hash文字列</returns>
        public static string GetHashString(string target)
        {
            var sha256 = SHA256.Create();
            // A null target makes GetBytes throw ArgumentNullException.
            byte[] targetBytes = Encoding.UTF8.GetBytes(target);
            byte[] hashBytes = sha256.ComputeHash(targetBytes);

            StringBuilder result = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // Each of the 32 hash bytes becomes two lowercase hex digits, zero-padded so that
                // 10 prints as "0a", giving a 64-character string.
                result.AppendFormat("{0:x2}", hashBytes[i]);
            }

            return result.ToString();
        }

        /// <summary>
        /// 例外オブジェクトからエラーの大本のメッセージを取得する
        /// </summary>
        /// <param name="inException">例外オブジェクト</param>
        /// <returns>エラーメッセージ</returns>
        public static string GetExceptionSummary(Exception inException)
        {
            ////このメソッドの使用を前提とする場合、本メソッドで使用されているメッセージにはコンソールのロケールを考慮しなくてはいけない
            ////例外メッセージの表現が汎用的であるため、メソッドの使用範囲は限られています
            string summary = "";
            Exception ex = inException;
            // Each pass overwrites summary, so the loop ends holding the innermost exception's
            // message; a null input returns "".
            while (ex != null)
            {
                summary = ex.Message;
                ex = ex.InnerException;
            }

            return summary;
        }

        /// <summary>
        /// 例外オブジェクトからエラーの詳細を取得する
        /// </summary>
        /// <param name="inException">例外オブジェクト</param>
        /// <returns>エラー詳細</returns>
        public static string GetExceptionDetail(Exception inException)
        {
            ////このメソッドの使用を前提とする場合、本メソッドで使用されているメッセージにはコンソールのロケールを考慮しなくてはいけない
            ////例外メッセージの表現が汎用的であるため、メソッドの使用範囲は限られています
            string detail = "";
            Exception ex = inException;
            while (ex != null)
            {
                // Each inner exception's block goes in front of the text built so far, so the
                // innermost comes first: outer A wrapping B gives B's message, B's stack, "=====",
                // A's message, A's stack, "=====", each on its own line, ending with a newline.
                detail = string.Format("{1}{0}{2}{0}====={0}{3}", Environment.NewLine, ex.Message, ex.StackTrace, detail);
                ex = ex.InnerException;
            }

            return detail;
        }

        /// <summary>
        /// 指定されたカラム名で文字列型のカラムを持つDataTableを作成する
        /// </summary>
        /// <param name="colNames">カラム名の配列列挙型</param>
        /// <returns>カラムを持つDataTable</returns>
        public static DataTable CreateStanderdDataTable(string[] colNames)
        {
            DataTable result = new DataTable();
            foreach (var item in colNames)
            {
                // Every column is typed string; an empty array gives a table with no columns, and
                // a repeated name makes Columns.Add throw DuplicateNameException.
                result.Columns.Add(item, typeof(string));
            }

            return result;
        }
        #endregion
        #endregion
        #region Server Common

        /// <summary>
        /// inFileが存在するならばリナンバー付きファイルパスを返す
        /// </summary>
        /// <param name="inFile">ファイルパス</param>
        /// <returns>ファイル待ちが空いていたらinFile、存在>>リナンバー付きファイルパス</returns>
        public static string ValidFilePath(string inFile)
        {
            // A path that does not exist yet is returned unchanged.
            string result = inFile;
            //さらにファイルが存在した場合はリナンバー付きファイル作成
            if (File.Exists(result))
            {
                string forder = Path.GetDirectoryName(result);
                string file = Path.GetFileNameWithoutExtension(result);
                string ext = Path.GetExtension(result);
                // If "report.txt" exists, the candidates "report(1).txt" to "report(99).txt" in
                // the same folder are tried in order and the first missing one is returned.
                for (int i = 1; i < 100; i++)
                { //１～９９まで順番に実行
                    //ファイルフルパスを更新
                    result = Path.Combine(forder, string.Format("{0}({1}){2}", file, i, ext));
                    if (!File.Exists(result))
                    {
                        return result;
                    }
                }

                //規定回数実行しても空きがなかった場合は、ファイル名の末尾に現在のTicksを付加する
                result = Path.Combine(forder, string.Format("{0}_{1}{2}", file, DateTime.Now.Ticks, ext));
            }

            // When all 99 numbered names exist, the name gets "_" plus DateTime.Now.Ticks before
            // the extension, and that path is returned as built.
            return result;
        }
        #endregion
    }
}
