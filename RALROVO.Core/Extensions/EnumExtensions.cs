using System;
using System.ComponentModel;
using System.Reflection;

namespace RALROVO.Core.Extensions
{
    /// <summary>
    /// Extension methods for enumerations.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Display text of an enumeration value: the DescriptionAttribute of its member (a localized
        /// description derives from it), else the member's name.
        /// </summary>
        public static string ToLocalizedString(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute description = (field == null) ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return (description == null) ? value.ToString() : description.Description;
        }
    }
}
