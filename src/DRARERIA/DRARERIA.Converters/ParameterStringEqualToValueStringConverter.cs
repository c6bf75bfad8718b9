/*
 * Binding converter that compares the bound value with a string held in a
 * ParameterStringEqualToValueStringConverter_Params object, ignoring case and optionally inverting
 * the result. It maps the match to a boolean, an icon, bold or normal font, or a background or
 * text color from the application resources. Any other parameter type throws, so the params object
 * is required.
 */
using DRARERIA.Converters.Parameters;
using static DRARERIA.Renderers.FAIconLabel;
using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace DRARERIA.Converters
{
    public class ParameterStringEqualToValueStringConverter : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter,
                            CultureInfo culture)
        {
            if (parameter is ParameterStringEqualToValueStringConverter_Params)
            {
                string valueAsString = value as string;
                // Any value that is not a string must be a boxed bool, which becomes "True" or
                // "False"; the lowercasing below lets a parameter of "true" match it. A null value
                // or a value of another type makes this cast throw.
                if(valueAsString == null)
                {
                    valueAsString = ((bool)value).ToString();
                }
                bool rtnResult = false;

                // parms.parameter must be non-null, since it is lowercased for the comparison.
                var parms = (ParameterStringEqualToValueStringConverter_Params)parameter;
                if (parms.shouldInvert)
                    rtnResult = !(valueAsString.ToLower() == parms.parameter.ToLower());
                else
                    rtnResult = (valueAsString.ToLower() == parms.parameter.ToLower());

                // Example: value true, parameter "TRUE" and type TextColor lower both sides to
                // "true", so TextLight is returned; with shouldInvert set, TextDark would be
                // returned instead.
                switch (parms.type)
                {
                    case ParameterStringEqualToValueStringConverter_Params.types.Boolean:
                        return rtnResult;
                    case ParameterStringEqualToValueStringConverter_Params.types.Icon:
                        if (rtnResult)
                        {
                            if (!string.IsNullOrEmpty(parms.iconName))
                            {
                                try
                                {
                                    // Uses the same reflection lookup as the null-or-empty
                                    // converter: a named public field of Icon, with any failure
                                    // giving the empty string.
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
                        return "";
                    case ParameterStringEqualToValueStringConverter_Params.types.FontAttribute:
                        if (rtnResult)
                        {
                            return FontAttributes.Bold;
                        }
                        return FontAttributes.None;
                    // A match gets the Primary color and anything else gets PrimaryLight; both
                    // resources must be defined as Colors.
                    case ParameterStringEqualToValueStringConverter_Params.types.BackgroundColor:
                        if (rtnResult)
                        {
                            return (Color)Application.Current.Resources["Primary"];
                        }
                        return (Color)Application.Current.Resources["PrimaryLight"];
                    case ParameterStringEqualToValueStringConverter_Params.types.TextColor:
                        if (rtnResult)
                        {
                            return (Color)Application.Current.Resources["TextLight"];
                        }
                        return (Color)Application.Current.Resources["TextDark"];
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
