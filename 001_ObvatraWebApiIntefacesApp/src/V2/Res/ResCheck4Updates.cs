/*
 * Response listing named data areas with their last update times. The Key constants hold area
 * names, and GenerateTestContent fills the list with sample areas. Each Area sets its LastUpdate
 * to local time when it is built.
 */
using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResCheck4Updates : NResponse
	{
        public List<Area> Areas { get; set; }

        public const string KeyShopfinderOffline = "shopfinder.offline";
        public const string KeyCarfinderOffline = "carfinder.offline";
        public const string KeyBeacons = "beacons";
        public const string KeyAllBeacons = "beaconsall";

        public const string KeyBeaconActions = "beaconactions";
        public const string KeyHome = "home";
        public const string KeyStaticTextAndStyles = "statictextandstyles";
        public const string KeyNews = "news";
        public const string KeyMenu = "menu";

        /// <summary>
        /// Testing proposes only 
        /// </summary>
        public void GenerateTestContent()
        {
            // Replaces any existing list with 14 areas. Only three names come from the Key
            // constants. The rest are literals, some differing in case from a constant of similar
            // wording, e.g. "Home" versus KeyHome "home". Each DateTime.Now is read separately, so
            // the times may differ by a few ticks.
            Areas = new List<Area>() {
                    new Area() { Name = "CustomerLastpoints", LastUpdate = DateTime.Now},
                    new Area() { Name = "CustomerProfile", LastUpdate = DateTime.Now},
                    new Area() { Name = "CustomerQuestionnaires", LastUpdate = DateTime.Now},
                    new Area() { Name = "CustomerStates", LastUpdate = DateTime.Now},
                    new Area() { Name = "CustomerVouchers", LastUpdate = DateTime.Now},
                    new Area() { Name = KeyBeacons, LastUpdate = DateTime.Now},
                    new Area() { Name = "BeaconActions", LastUpdate = DateTime.Now},
                    new Area() { Name = "Menu", LastUpdate = DateTime.Now},
                    new Area() { Name = "Home", LastUpdate = DateTime.Now},
                    new Area() { Name = "News", LastUpdate = DateTime.Now},
                    new Area() { Name = "StaticTextAndStyles", LastUpdate = DateTime.Now},
                    new Area() { Name = KeyCarfinderOffline, LastUpdate = DateTime.Now},
                    new Area() { Name = KeyShopfinderOffline, LastUpdate = DateTime.Now},
                    new Area() { Name = "ShopProducts", LastUpdate = DateTime.Now}
                };
        }
		
		public class Area
		{
			public string Name { get; set; }
			public DateTime LastUpdate { get; set; }

			/// <summary>
			/// Defaults to local time now, so an Area built without a LastUpdate reads as just
			/// updated rather than as DateTime.MinValue.
			/// </summary>
			public Area() {
				LastUpdate = DateTime.Now;
			}
		}
	}
}
