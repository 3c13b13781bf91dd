/*
 * Bundles the menu, header, start page, beacon and offline-page responses into one reply, and each
 * part is itself a full OAResponse.
 */
namespace Obvatra.WebApiIntefacesApp.Responses
{
	public class ResAll : OAResponse
	{
		public ResMenu resMenu { get; set; }

		public ResHeader resHeader { get; set; }

		public ResStartpage resStartpage { get; set; }

		public ResBeacons resBeacons { get; set; }

		public ResOfflinePages resOfflinePages { get; set; }
	}
}
