/*
 * Settings object passed as the converter parameter to ParameterStringEqualToValueStringConverter:
 * the comparison string, inversion, output kind and icon field name.
 */
using System;

namespace DRARERIA.Converters.Parameters
{
    public class ParameterStringEqualToValueStringConverter_Params
    {
        public string parameter { get; set; }

        public bool shouldInvert { get; set; }

        public enum types { Icon, FontAttribute, BackgroundColor, TextColor, Boolean };
        public types type { get; set; }

        public string iconName { get; set; }

    }
}
