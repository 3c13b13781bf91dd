/*
 * Shop response listing articles, each with an ID, number, name, description, integer price, share
 * flag, stock and image.
 */
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResShop : NResponse
	{
		public List<ShopEntry> Articles { get; set; }

		public class ShopEntry
		{
			public long ProductID { get; set; }
			public string ProductNR { get; set; }
			public string ProductName { get; set; }
			public string Description { get; set; }
			public int Price { get; set; }
			public bool Facebookshare { get; set; }
			public int Stock { get; set; }
			public string ProductImage { get; set; }
		}

		/// <summary>
		/// Has an empty body, so Articles keeps whatever it held before the call.
		/// </summary>
		public void GenerateTestContent()
		{
		}
	}
}
