/*
 * Holds the per-build app settings and builds the request header object for the web API from them.
 */
using System;
using SolneVo.Helpers;
using Xamarin.Forms;
using Obvatra.WebApiIntefacesApp.V2;
using Obvatra.WebApiIntefacesApp.V2.Res;

namespace SolneVo
{
    public class AppConfig
    {
        public String AppTitle { get; set; }

        public String PlatformInfo { get; set; }

        public long ClientID { get; set; }

        public String CoreUrl { get; set; }

        public String ShopUrl { get; set; }

        public Color ColorDefaultBackground { get; set; }
        public Color ColorDefaultForeground { get; set; }
        public Color? ColorHeaderBackground { get; set; }
        public Color? ColorHeaderForeground { get; set; }

        public String FontFamilyA { get; set; }
        public String FontFamilyB { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Header colors and both font families stay null until they are set by the caller.
        /// </summary>
        public AppConfig()
        {
            ColorDefaultBackground = Color.Black;
            ColorDefaultForeground = Color.White;
            ColorHeaderBackground = null;
            ColorHeaderForeground = null;
            FontFamilyA = null;
            FontFamilyB = null;
        }

        /// <summary>
        /// Copies platform, client id and version from this config. The customer id and token end
        /// up as the arguments, so a call with no arguments yields customer 0 and a null token.
        /// </summary>
        public NRequest GetNRequest(long CustomerID = 0, string Token = null)
        {
            NRequest result = new NRequest();
            result.AppPlattform = PlatformInfo;
            result.ClientID = ClientID;
            result.CustomerID = 0;
            result.Token = String.Empty;
            result.Version = Version;

            result.CustomerID = CustomerID;
            result.Token = Token;

            return result;
        }
    }
}
