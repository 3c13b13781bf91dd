using System;
using System.Globalization;
using System.IO;
using Obvatra.WebApiIntefacesApp.V2.Dat;
using Xamarin.Forms;

namespace SolneVo.Helpers
{
    /// <summary>
    /// Front-end helpers: colours and images as the server sends them, and the login rules.
    /// </summary>
    public static class FeUtils
    {
        /// <summary>
        /// "#rrggbb" or "#aarrggbb"; null, empty or unreadable gives Color.Default.
        /// </summary>
        public static Color ToColor(this string hex)
        {
            uint value;
            if (string.IsNullOrEmpty(hex) || hex[0] != '#' ||
                !uint.TryParse(hex.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                return Color.Default;
            }
            // Color.FromHex gives Color.Default for a length it does not know.
            return Color.FromHex(hex);
        }

        public static Color Str2Color(this string hex)
        {
            return ToColor(hex);
        }

        /// <summary>
        /// Images come from the server as Base64; an empty string gives an image without source.
        /// </summary>
        public static ImageSource ToImageSource(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return null;
            }
            byte[] bytes = Convert.FromBase64String(base64);
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public static Image Base64Image(this string base64)
        {
            return new Image { Source = ToImageSource(base64) };
        }

        public static Image ToImage(string base64)
        {
            return Base64Image(base64);
        }

        /// <summary>
        /// A customer counts as logged in only with a CustomerID above zero.
        /// </summary>
        public static bool IsLoggedIn(DatCustomer customer)
        {
            return customer != null && customer.CustomerID > 0;
        }

        public static bool IsAdmin(DatCustomer customer)
        {
            return IsLoggedIn(customer) && customer.DevMode == 1;
        }

        /// <summary>
        /// 0 when nobody is logged in.
        /// </summary>
        public static long GetLoggedInCustomerID(this DatCustomer customer)
        {
            return IsLoggedIn(customer) ? customer.CustomerID.Value : 0;
        }

        /// <summary>
        /// null when nobody is logged in, as AppConfig.GetNRequest expects.
        /// </summary>
        public static string GetLoggedInToken(this DatCustomer customer)
        {
            return IsLoggedIn(customer) ? customer.Token : null;
        }
    }
}
