/*
 * Attaches a display label to enum members and reads it back through reflection. Both GetLabel
 * overloads find the member's field by name and return the first attached label, or "" when the
 * member has none. GetEnumLabels walks every enum value and goes through the int GetEnumLabel
 * extension, which falls back to the member name when a member has no label.
 */
namespace JalsaLia
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// enum値にラベル用の属性を与えて、画面表示専用の情報を持たせるクラス
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class EnumLabelAttribute : Attribute
    {
        /// <summary>
        /// ラベル
        /// </summary>
        private string label;

        /// <summary>Initializes a new instance of the <see cref="EnumLabelAttribute" /> class.</summary>
        /// <param name="label">ラベル</param>
        public EnumLabelAttribute(string label)
        {
            // The label is set once here and is read back only by the GetLabel overloads.
            this.label = label;
        }

        /// <summary>
        /// 要素に付与したラベルを取得する
        /// </summary>
        /// <param name="value">要素</param>
        /// <returns>ラベル（なければString.Empty）</returns>
        public static string GetLabel(Enum value)
        {
            Type t = value.GetType();
            // Enum.GetName returns null for a value with no named member, such as a combined flags
            // value, and GetField then throws; the int overload checks IsDefined first.
            string name = Enum.GetName(t, value);
            EnumLabelAttribute[] attrs = (EnumLabelAttribute[])t.GetField(name).GetCustomAttributes(typeof(EnumLabelAttribute), false);

            if (attrs.Length > 0)
            {
                return attrs[0].label;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 要素に付与したラベルを取得する
        /// </summary>
        /// <param name="enumType">enumの型</param>
        /// <param name="value">要素の数値</param>
        /// <returns>ラベル（なければString.Empty）</returns>
        public static string GetLabel(Type enumType, int value)
        {
            // An undefined number returns "" before any reflection runs.
            if (!Enum.IsDefined(enumType, value))
            {
                return "";
            }

            string name = Enum.GetName(enumType, value);
            EnumLabelAttribute[] attrs = (EnumLabelAttribute[])enumType.GetField(name).GetCustomAttributes(typeof(EnumLabelAttribute), false);

            if (attrs.Length > 0)
            {
                return attrs[0].label;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// ラベル群の配列を返す
        /// </summary>
        /// <param name="enumType">enumの型</param>
        /// <returns>ラベルの配列</returns>
        public static string[] GetEnumLabels(Type enumType)
        {
            List<string> result = new List<string>();

            // 要素を取得して、ラベルを戻り値にセットする
            foreach (int value in Enum.GetValues(enumType))
            {
                // The int loop variable unboxes each value, so this works only for enums whose
                // underlying type is int.
                result.Add(value.GetEnumLabel(enumType));
            }

            return result.ToArray();
        }
    }
}
