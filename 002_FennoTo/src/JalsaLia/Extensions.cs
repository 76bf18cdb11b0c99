namespace JalsaLia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    /// <summary>
    /// 拡張メソッドを集めておくクラス
    /// </summary>
    public static class Extensions
    {
        #region Generic

        /// <summary>
        /// shortへの型変換
        /// </summary>
        /// <param name="obj">比較に使う値</param>
        /// <returns>short値</returns>
        public static short ToShort(this int obj)
        {
            return (short)obj;
        }

        /// <summary>
        /// Shortに変換を試み、既定に戻す
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="def">変換失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static short ToShortDef(this object obj, short def)
        {
            return Common.ToShortDef(obj, def);
        }

        /// <summary>
        /// Intに変換を試み、既定に戻す
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="def">変換失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static int ToIntDef(this object obj, int def)
        {
            return Common.ToIntDef(obj, def);
        }

        /// <summary>
        /// Intに変換を試み、既定に戻す
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="def">変換失敗時の既定値、Default0</param>
        /// <returns>変換値</returns>
        public static int ToIntDef(this string obj, int def = 0)
        {
            return Common.StrToIntDef(obj, def);
        }

        /// <summary>
        /// longに変換を試み、既定に戻す
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="def">変換失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static long ToInt64Def(this object obj, long def)
        {
            return Common.ToInt64Def(obj, def);
        }

        /// <summary>
        /// Stringに変換を試み、既定に戻す
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="def">Stringに変換を失敗した際の既定値</param>
        /// <returns>変換値</returns>
        public static string ToStrDef(this object obj, string def = "")
        {
            return Common.ToStrDef(obj, def);
        }

        /// <summary>
        /// DateTimeに変換を試み、既定に戻す
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="def">変換失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static DateTime ToDateTimeDef(this object obj, DateTime def)
        {
            return Common.ToDateTime(obj, def);
        }

        /// <summary>
        /// 日付に変換できれば短い日付形式の文字列で返却する
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <returns>全く変換出来ない場合は空文字列を返します</returns>
        public static string ToStandardDateString(this object obj)
        {
            DateTime dat = ToDateTimeDef(obj, DateTime.MinValue);
            string rs = dat == DateTime.MinValue ? "" : dat.ToShortDateString();
            return rs;
        }

        /// <summary>
        /// 日付に変換できればyyyy/MM/dd HH:mm:ssで返却する
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <returns>全く変換出来ない場合は空文字列を返します</returns>
        public static string ToStandardDateTimeString(this object obj)
        {
            DateTime dat = ToDateTimeDef(obj, DateTime.MinValue);
            string rs = dat == DateTime.MinValue ? "" : dat.ToString("yyyy/MM/dd HH:mm:ss");
            return rs;
        }

        /// <summary>
        /// DateTimeをその日の最終時刻に変換する
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <returns>変換値</returns>
        public static DateTime EndOfDay(this DateTime obj)
        {
            //翌日の0時から4ミリ秒戻す
            DateTime d1 = obj.Date;
            return d1.AddDays(1).AddMilliseconds(-4);
        }

        /// <summary>
        /// DateTimeをその日のスタートに変換する
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <returns>変換値</returns>
        public static DateTime StartOfDay(this DateTime obj)
        {
            return obj.Date;
        }

        /// <summary>
        /// Boolに変換を試み、既定に戻す
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="def">変換失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static bool ToBoolDef(this object obj, bool def)
        {
            return Common.ToBoolDef(obj, def);
        }

        /// <summary>
        /// doubleに変換を試み、既定に戻す
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="def">変換失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static double ToDoubleDef(this object obj, double def)
        {
            return Common.ToDoubleDef(obj, def);
        }

        /// <summary>
        /// longに変換を試み、既定に戻す
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="def">変換失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static long ToLongDef(this object obj, long def)
        {
            return Common.ToLongDef(obj, def);
        }

        /// <summary>
        /// キーがなければ既定値
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="inKey">キーの値</param>
        /// <param name="def">変換失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static string TryGetValueDef(this Dictionary<string, string> obj, string inKey, string def)
        {
            string result = "";

            if (!obj.TryGetValue(inKey, out result))
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// キーがなければ既定値
        /// </summary>
        /// <param name="obj">変換対象データ</param>
        /// <param name="inKey">キーの値</param>
        /// <param name="def">変換失敗時の既定値</param>
        /// <returns>変換値</returns>
        public static string TryGetValueDef(this Dictionary<int, string> obj, int inKey, string def)
        {
            string result = "";

            if (!obj.TryGetValue(inKey, out result))
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// XElementの値取得
        /// </summary>
        /// <param name="obj">object</param>
        /// <param name="def">default</param>
        /// <returns>value</returns>
        public static string TryGetValueDef(this XElement obj, string def = "")
        {
            string result = def;
            if (obj != null)
            {
                result = obj.Value;
            }

            return result;
        }

        /// <summary>
        /// Value=によりKeyを取得
        /// </summary> 
        /// <param name="obj">object</param>
        /// <param name="inValue">値</param>
        /// <param name="def">default</param>
        /// <returns>Key</returns>
        public static int TryGetKeyDef(this Dictionary<int, string> obj, string inValue, int def = 0)
        {
            var keys = (from x in obj
                        where x.Value == inValue
                        select x.Key).ToList();
            return keys.Count > 0 ? keys[0] : def;
        }
        #endregion

        #region Enum
        /// <summary>
        /// enumをint化
        /// </summary>
        /// <param name="obj">データ</param>
        /// <returns>int値</returns>
        public static int ToInt(this Enum obj)
        {
            return obj.ToIntDef(0);
        }

        /// <summary>
        /// 自身のEnum値からラベル値を返すStringメソッド
        /// </summary>
        /// <param name="obj">データ</param>
        /// <param name="defValue">ラベル値がない場合に返す既定値</param>
        /// <returns>ラベル値</returns>
        public static string GetEnumLabel(this object obj, string defValue = "")
        {
            if (!obj.GetType().IsEnum)
            {
                return defValue;
            }

            string lab = EnumLabelAttribute.GetLabel((Enum)obj);

            ////codeを当てたラベルがなければ置換対象のデータを返します
            if (lab == "")
            {
                return obj.ToString();
            }
            else
            {
                return lab;
            }
        }

        /// <summary>
        /// 自身のEnum値からラベル値を返すIntメソッド
        /// </summary>
        /// <param name="value">データ</param>
        /// <param name="enumType">Eunumクラスの型</param>
        /// <param name="defValue">ラベル値がない場合に返す既定値</param>
        /// <returns>ラベル値</returns>
        public static string GetEnumLabel(this int value, Type enumType, string defValue = "")
        {
            if (!enumType.IsEnum)
            {
                return defValue;
            }

            if (!Enum.IsDefined(enumType, value))
            {
                return defValue;
            }
            else
            {
                return Enum.Parse(enumType, value.ToString()).GetEnumLabel();
            }
        }
        #endregion

        #region String

        /// <summary>
        /// 自身の文字列のByte数を取得する
        /// </summary>
        /// <param name="obj">データ</param>
        /// <returns>返却結果</returns>
        public static int LenB(this string obj)
        {
            return Encoding.GetEncoding("Shift_JIS").GetByteCount(obj);
        }

        /// <summary>
        /// 自身の文字列が整数に変換可能か調べるメソッド
        /// </summary>
        /// <param name="obj">データ</param>
        /// <returns>判定結果</returns>
        public static bool IsSeisuu(this string obj)
        {
            return Regex.IsMatch(obj, @"^[-+]?\d+$");
        }

        /// <summary>
        /// 自身の文字列が小数に変換可能か調べるメソッド
        /// </summary>
        /// <param name="obj">データ</param>
        /// <returns>判定結果</returns>
        public static bool IsSyousuu(this string obj)
        {
            return Regex.IsMatch(obj, @"^[-+]?\d*\.?\d+$");
        }

        /// <summary>
        /// CSSを自然に結合する
        /// </summary>
        /// <param name="obj">自分のstring</param>
        /// <param name="target">結合する文字列</param>
        /// <returns>返却文字列</returns>
        public static string cssCat(this string obj, string target)
        {
            return obj + " " + target;
        }
        #endregion

        #region Json

        /// <summary>
        /// JSONの代用品として、ハッシュテーブルのシリアライズを行う
        /// </summary>
        /// <param name="obj">データ</param>
        /// <returns>シリアライズ文字列</returns>
        public static string Serialize(this Dictionary<string, string> obj)
        {
            var items = obj.Select(x => string.Format("{0}:{1}", x.Key, x.Value)).ToArray();
            return string.Join(",", items);
        }

        /// <summary>
        /// JSONの代用品として、ハッシュテーブルのシリアライズを行う
        /// </summary>
        /// <typeparam name="T">Keyのタイプ</typeparam>
        /// <param name="obj">データ</param>
        /// <returns>シリアライズ文字列</returns>
        public static string Serialize<T>(this Dictionary<T, string> obj)
        {
            var items = obj.Select(x => string.Format("{0}:{1}", x.Key, x.Value)).ToArray();
            return string.Join(",", items);
        }
        #endregion
    }
}
