using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Xml.Linq;

namespace JalsaLia
{
    public static class Extensions
    {
        /// <summary>
        /// Base64文字列に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToBase64String(this string obj)
        {
            Encoding enc = Encoding.GetEncoding("UTF-8");
            return Convert.ToBase64String(enc.GetBytes(obj));
        }

        /// <summary>
        /// Base64文字列から変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string FromBase64String(this string obj)
        {
            Encoding enc = Encoding.GetEncoding("UTF-8");
            return enc.GetString(Convert.FromBase64String(obj));
        }

        /// <summary>
        /// SHA256ハッシュ値に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToHashString(this string obj)
        {
            return Common.GetHashString(obj);
        }

        /// <summary>
        /// short型に変換する
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static short ToShort(this int obj)
        {
            return (short)obj;
        }

        /// <summary>
        /// 値を安全にshort型に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static short ToShortDef(this object obj, short def)
        {
            return Common.ToShortDef(obj, def);
        }

        /// <summary>
        /// 値を安全にint型に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static int ToIntDef(this object obj, int def)
        {
            return Common.ToIntDef(obj, def);
        }

        /// <summary>
        /// 値を安全にint型に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static int ToIntDef(this string obj, int def = 0)
        {
            return Common.StrToIntDef(obj, def);
        }

        /// <summary>
        /// 値を安全にlong型に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static long ToInt64Def(this object obj, long def)
        {
            return Common.ToInt64Def(obj, def);
        }

        /// <summary>
        /// 値を安全にString型に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static string ToStrDef(this object obj, string def = "")
        {
            return Common.ToStrDef(obj, def);
        }

        /// <summary>
        /// 値を安全にDateTime型に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static DateTime ToDateTimeDef(this object obj, DateTime def)
        {
            return Common.ToDateTime(obj, def);
        }

        /// <summary>
        /// 日付を短い日付形式の文字列に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToStandardDateString(this object obj)
        {
            var d = obj.ToDateTimeDef(DateTime.MinValue);
            var ret = d == DateTime.MinValue ? "" : d.ToShortDateString();
            return ret;
        }

        /// <summary>
        /// 日付・時刻を yyyy/MM/dd HH:mm:ss 形式の文字列に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToStandardDateTimeString(this object obj)
        {
            var d = obj.ToDateTimeDef(DateTime.MinValue);
            var ret = d == DateTime.MinValue ? "" : d.ToString("yyyy/MM/dd HH:mm:ss");
            return ret;
        }

        /// <summary>
        /// その日の終わり(day.23:59:59.996)を取得する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DateTime EndOfDay(this DateTime obj)
        {
            var tmp = obj.Date;
            return tmp.AddDays(1).AddMilliseconds(-4);
        }

        /// <summary>
        /// その日の始まり(day.00:00:00.000)を取得する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DateTime StartOfDay(this DateTime obj)
        {
            return obj.Date;
        }

        /// <summary>
        /// 値を安全にbool型に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static bool ToBoolDef(this object obj, bool def)
        {
            return Common.ToBoolDef(obj, def);
        }

        /// <summary>
        /// 値を安全にdouble型に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static double ToDoubleDef(this object obj, double def)
        {
            return Common.ToDoubleDef(obj, def);
        }

        /// <summary>
        /// 値を安全にlong型に変換する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static long ToLongDef(this object obj, long def)
        {
            return Common.ToLongDef(obj, def);
        }

        /// <summary>
        /// 指定されたキーが無ければ、指定されたデフォルト値を返す。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="inKey"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static string TryGetValueDef(this Dictionary<string, string> obj, string inKey, string def)
        {
            var ret = "";
            if (!obj.TryGetValue(inKey, out ret)) ret = def;
            return ret;
        }

        /// <summary>
        /// 指定されたキーが無ければ、指定されたデフォルト値を返す。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="inKey"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static string TryGetValueDef(this Dictionary<int, string> obj, int inKey, string def)
        {
            var ret = "";
            if (!obj.TryGetValue(inKey, out ret)) ret = def;
            return ret;
        }

        /// <summary>
        /// 要素が無ければ、指定されたデフォルト値を返す。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static string TryGetValueDef(this XElement obj, string def = "")
        {
            var ret = def;
            if (obj != null)
            {
                ret = obj.Value;
            }
            return ret;
        }

        /// <summary>
        /// 指定された文字列に対するキーを取得する。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="inValue"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static int TryGetKeyDef(this Dictionary<int, string> obj, string inValue, int def = 0)
        {
            return obj.Where(x => x.Value == inValue).Select(x => (int?)x.Key).FirstOrDefault() ?? def;
        }


        /// <summary>
        /// Enumをint型の値に変換する
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int ToInt(this Enum obj)
        {
            return ToIntDef(obj, 0);
        }

        /// <summary>
        /// Enumのラベルを取得する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetEnumLabel(this object obj, string defValue = "")
        {
            if (!(obj.GetType().IsEnum)) return defValue;

            //Enumにラベルがあるか確認
            var r = EnumLabelAttribute.GetLabel((Enum)obj);
            if (r != "") return r;

            //ラベルが無い場合は、名前で返す
            return obj.ToString();
        }

        /// <summary>
        /// Enumのラベルを取得する。
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static string GetEnumLabel(this int value,Type enumType, string defValue = "")
        {
            if (!(enumType.IsEnum&&Enum.IsDefined(enumType, value))) return defValue;

            //Enumにラベルがあるか確認
            var r = Enum.Parse(enumType, value.ToString()).GetEnumLabel();
            if (r != "") return r;

            return defValue;
        }

        /// <summary>
        /// Windows.Point から System.Drawing.Point に変換する
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static System.Drawing.Point ToDrawingPoing(this Point point)
        {
            return new System.Drawing.Point(
                System.Math.Round(point.X, 0).ToIntDef(0),
                System.Math.Round(point.Y, 0).ToIntDef(0)
                );
        }

        /// <summary>
        /// System.Drawing.Point から Windows.Point に変換する
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Point ToWindowsPoint(this System.Drawing.Point point)
        {
            return new System.Windows.Point(point.X, point.Y);
        }

        /// <summary>
        /// 文字列のバイト数を返す。(Shift-jis)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int LenB(this string obj)
        {
            return Encoding.GetEncoding("Shift_JIS").GetByteCount(obj);
        }

        /// <summary>
        /// 値が整数かどうかを判定する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsSeisuu(this string obj)
        {
            return Regex.IsMatch(obj, @"^[-+]?\d+$");
        }


        /// <summary>
        /// 値が小数かどうかを判定する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsSyousuu(this string obj)
        {
            return Regex.IsMatch(obj, @"^[-+]?\d*\.?\d+$");
        }


        public static string cssCat(this string obj,string target)
        {
            return obj + " " + target;
        }

        /// <summary>
        /// ディクショナリをシリアライズする。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Serialize(this Dictionary<string,string> obj)
        {
            var tmp = obj.Select(x => string.Format("{0}:{1}", x.Key, x.Value)).ToArray();
            return string.Join(",", tmp);
        }

        /// <summary>
        /// ディクショナリをシリアライズする。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Serialize<T>(this Dictionary<T, string> obj)
        {
            var tmp = obj.Select(x => string.Format("{0}:{1}", x.Key, x.Value)).ToArray();
            return string.Join(",", tmp);
        }




    }
}
