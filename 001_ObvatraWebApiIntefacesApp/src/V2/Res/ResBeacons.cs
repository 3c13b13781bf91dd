/*
 * Response listing beacons, each with an ID, a UUID with major and minor numbers, a title,
 * latitude, longitude and floor.
 */
using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResBeacons : NResponse
	{
		public List<DatBeacon> Beacons { get; set; }

		public class DatBeacon
		{
			public Int64 BeaconID { get; set; }
			public string Title { get; set; }
			public string UUID { get; set; }
			public int Major { get; set; }
			public int Minor { get; set; }
			public Double Latitude { get; set; }
			public Double Longitude { get; set; }
			public int Floor { get; set; }
		}
	}
}
