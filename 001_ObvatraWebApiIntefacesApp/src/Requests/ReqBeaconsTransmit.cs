/*
 * First-version request listing sighted beacons, each identified by UUID, Major and Minor, with
 * the time it was last seen.
 */
using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.Requests
{
	public class ReqBeaconsTransmit : OARequest
	{
		public List<ObjBeaconTransmit> beacons { get; set; }

		public class ObjBeaconTransmit
		{
			public string UUID { get; set; }
			public int Major { get; set; }
			public int Minor { get; set; }
			public DateTime LastSeen { get; set; }
		}
	}
}
