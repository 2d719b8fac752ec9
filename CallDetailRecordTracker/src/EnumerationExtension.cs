/*
 * A XAML markup extension that turns an enum type into an array of value and description pairs
 * that a list control can bind to. The constructor checks the type through the EnumType setter.
 * ProvideValue runs when XAML evaluates the markup, and it reads every member together with its
 * Description text.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Markup;

namespace CallDetailRecordTracker
{
    public class EnumerationExtension : MarkupExtension
    {
        private Type _enumType;


        public EnumerationExtension(Type enumType)
        {
            if (enumType == null)
                throw new ArgumentNullException(nameof(enumType));

            EnumType = enumType;
        }

        public Type EnumType
        {
            get { return _enumType; }
            private set
            {
                if (_enumType == value)
                    return;

                // Nullable enum types pass the check: the wrapper is unwrapped to test the inner
                // type.
                var enumType = Nullable.GetUnderlyingType(value) ?? value;

                if (enumType.IsEnum == false)
                    throw new ArgumentException(@"Type must be an Enum.");

                _enumType = value;
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Enum.GetValues orders members by underlying value, not by declaration or name, so
            // the list follows that order.
            var enumValues = Enum.GetValues(EnumType);

            return (from object enumValue in enumValues
                select new EnumerationMember
                       {
                           Value = enumValue,
                           Description = GetDescription(enumValue)
                       }).ToArray();
        }


        public class EnumerationMember
        {
            public string Description { get; set; }
            public object Value { get; set; }
        }


        private string GetDescription(object enumValue)
        {
            var descriptionAttribute = EnumType.GetField(enumValue.ToString())
                    .GetCustomAttributes(typeof(DescriptionAttribute), false)
                    .FirstOrDefault() as DescriptionAttribute;

            // A member without a Description shows its name.
            return descriptionAttribute != null
                ? descriptionAttribute.Description
                : enumValue.ToString();
        }

    }
}
