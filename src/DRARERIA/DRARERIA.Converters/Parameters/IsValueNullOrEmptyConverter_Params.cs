/*
 * Settings object passed as the converter parameter to IsValueNullOrEmptyConverter, choosing
 * inversion, output kind and icon field name.
 */
using static DRARERIA.Renderers.FAIconLabel;
using System;

namespace DRARERIA.Converters.Parameters
{
    public class IsValueNullOrEmptyConverter_Params
    {
        public bool shouldInvert { get; set; }

        public enum types { Icon, Boolean };
        public types type { get; set; }

        public string iconName { get; set; }

    }
}
