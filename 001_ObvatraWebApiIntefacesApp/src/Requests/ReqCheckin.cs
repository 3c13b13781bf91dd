/*
 * First-version check-in request naming an option key and a beacon.
 */
namespace Obvatra.WebApiIntefacesApp.Requests
{
	public class ReqCheckin : OARequest
	{
		public string OptionKey { get; set; }
		public string BeaconName { get; set; }
	}
}
