/*
 * Binding converter that reports whether a bound value is a null or empty string, optionally
 * inverted, and returns either that boolean or an icon value chosen by name. Its behavior is
 * driven entirely by an IsValueNullOrEmptyConverter_Params object passed as the converter
 * parameter; any other parameter throws.
 */
using static DRARERIA.Renderers.FAIconLabel;
using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;
using DRARERIA.Converters.Parameters;

namespace DRARERIA.Converters
{
    public class IsValueNullOrEmptyConverter : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter,
                            CultureInfo culture)
        {
            if (parameter is IsValueNullOrEmptyConverter_Params)
            {
                // Non-string values, such as numbers, become null here and so count as empty.
                string valueAsString = value as string;
                bool rtnResult = string.IsNullOrEmpty(valueAsString);

                var parms = (IsValueNullOrEmptyConverter_Params)parameter;
                if (parms.shouldInvert)
                    rtnResult = !rtnResult;

                switch (parms.type)
                {
                    case IsValueNullOrEmptyConverter_Params.types.Boolean:
                        return rtnResult;
                    case IsValueNullOrEmptyConverter_Params.types.Icon:
                        if (rtnResult)
                        {
                            if (!string.IsNullOrEmpty(parms.iconName))
                            {
                                try
                                {
                                    // The icon is found by reflection as a public field of Icon
                                    // named iconName and read as a static value. An unknown name,
                                    // or any exception while reading, falls through to the empty
                                    // string.
                                    FieldInfo fi = typeof(Icon).GetField(parms.iconName);

                                    if (fi != null)
                                    {
                                        var iconValue = fi.GetValue(null);
                                        return iconValue;
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                        // Example: value "", shouldInvert true and type Icon give false, so the
                        // result is "" whatever the icon name.
                        return "";
                }
            }
            throw new Exception("Not supported, either add support for your conversion or fix your mistake.");
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
