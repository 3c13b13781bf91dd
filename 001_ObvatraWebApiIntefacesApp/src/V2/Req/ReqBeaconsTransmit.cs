/*
 * V2 beacon-sighting request; compared with the first-version request, each entry adds a Count
 * field.
 */
using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqBeaconsTransmit : NRequest
	{
		public List<ObjBeaconTransmit> beacons { get; set; }

		public class ObjBeaconTransmit
		{
			public string UUID { get; set; }
			public int Major { get; set; }
			public int Minor { get; set; }
			public DateTime LastSeen { get; set; }
			public int Count { get; set; }
			/// <summary>
			/// Count starts at 1 rather than 0, so an entry whose Count is never assigned still
			/// reports 1.
			/// </summary>
			public ObjBeaconTransmit(){
				Count = 1;
			}
		}
	}
}
