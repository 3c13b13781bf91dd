/*
 * Response wrapping a list of beacons, each with its own actions.
 */
using System.Collections.Generic;
using Obvatra.WebApiIntefacesApp.Objects;

namespace Obvatra.WebApiIntefacesApp.Responses
{
	public class ResBeacons : OAResponse
	{
		public List<ObjBeacon> beacons { get; set; }
	}
}
