/*
 * V2 check-in request naming an option key and a beacon.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqCheckin : NRequest
	{
		public string OptionKey { get; set; }
		public string BeaconName { get; set; }
	}
}
