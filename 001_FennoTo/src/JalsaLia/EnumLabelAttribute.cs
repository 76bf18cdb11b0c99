/*
 * Attaches a display label to individual enum fields and reads it back by reflection. A label can
 * be looked up from an enum value, from an enum type plus an integer, or as an array for every
 * value of a type, and a field with no label yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalsaLia
{
    /// <summary>
    /// Only one label is allowed per field, which is why the lookups below read element 0 only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field,
                 AllowMultiple = false, Inherited = false)]
    public class EnumLabelAttribute : Attribute
    {
        // ラベル
        private string label;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="label">ラベル名を指定</param>
        public EnumLabelAttribute(string label)
        {
            this.label = label;
        }

        /// <summary>
        /// ラベル取得
        /// </summary>
        /// <param name="value">Enum</param>
        /// <returns>設定されたラベルを返す</returns>
        public static string GetLabel(Enum value)
        {
            Type type = value.GetType();
            // The name is needed to find the field, because the attribute is attached to the field
            // and not to the value.
            string name = Enum.GetName(type, value);
            EnumLabelAttribute[] attribute 
                = (EnumLabelAttribute[])type.GetField(name)
                                            .GetCustomAttributes(typeof(EnumLabelAttribute), false);
            return attribute.Length > 0 ? attribute[0].label : "";
        }

        public static string GetLabel(Type enumType, int value)
        {
            // An undefined integer, such as 99 for an enum with no member 99, returns an empty
            // string before any reflection lookup.
            if (!Enum.IsDefined(enumType, value)) return "";

            string name = Enum.GetName(enumType, value);
            EnumLabelAttribute[] attribute
                = (EnumLabelAttribute[])enumType.GetField(name)
                                                .GetCustomAttributes(typeof(EnumLabelAttribute), false);
            return attribute.Length > 0 ? attribute[0].label : "";
        }

        public static string[] GetEnumLabels(Type enumType)
        {
            var ret = new List<string>();
            // Each value is unboxed to int and passed to the int GetEnumLabel extension, which
            // returns an empty string for a field without a label. The result therefore has one
            // entry per value, in GetValues order.
            foreach (int item in System.Enum.GetValues(enumType))
            {
                ret.Add(item.GetEnumLabel(enumType));
            }
            return ret.ToArray();
        }
    }
}
