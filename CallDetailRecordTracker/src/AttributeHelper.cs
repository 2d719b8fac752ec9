/*
 * Reflection helpers that read an attribute from an enum member or from a property.
 * GetEnumDescription builds on GetEnumAttribute to return the Description text, with the member's
 * own ToString as the fallback.
 */
#region

using System;
using System.ComponentModel;
using System.Reflection;

#endregion

namespace CallDetailRecordTracker
{
    public static class AttributeHelper
    {
        public static string GetEnumDescription(object enumValue)
        {
            var attr = GetEnumAttribute<DescriptionAttribute>(enumValue);
            // With no attribute, or for a value that matches no member, the plain ToString result
            // comes back; for example (TimeValues)99 gives "99".
            if (attr == null)
                return enumValue.ToString();
            return attr.Description;
        }

        public static TAttribute GetEnumAttribute<TAttribute>(object enumValue) where TAttribute : Attribute
        {
            if (enumValue == null)
            {
                throw new ArgumentNullException(nameof(enumValue));
            }
            var enumType = enumValue.GetType();

            // GetMember takes the name from ToString. An undefined value's ToString is its number,
            // which matches no member, so the method returns default (null).
            var info = enumType.GetMember(enumValue.ToString());
            if (info != null && info.Length > 0)
            {
                var results = info[0].GetCustomAttributes(typeof (TAttribute), false);
                if (results != null && results.Length > 0)
                {
                    return (TAttribute) results[0];
                }
            }
            return default(TAttribute);
        }

        public static TAttribute GetAttribute<TAttribute>(PropertyInfo propertyInfo) where TAttribute : Attribute
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException(nameof(propertyInfo));
            }

            // Unlike the enum lookup, inherit is true here, so attributes declared on an
            // overridden base property are found too.
            var attributes = propertyInfo.GetCustomAttributes(typeof(TAttribute), true);
            if (attributes != null && attributes.Length != 0)
            {
                return (TAttribute) attributes[0];
            }

            return default(TAttribute);
        }
    }
}
