/*
 * Declares the first-version service contract: the data fetches take a ReqGetData, while check-in
 * and QR-code submission each take their own request type.
 */
using Obvatra.WebApiIntefacesApp.Requests;
using Obvatra.WebApiIntefacesApp.Responses;

namespace Obvatra.WebApiIntefacesApp
{
	public interface IAppWebApi
	{
		ResAll GetAll(ReqGetData req);
		ResHeader GetHeader(ReqGetData req);
		ResBeacons GetBeacons(ReqGetData req);
		ResMenu GetMenu(ReqGetData req);
		ResStartpage GetStartpage(ReqGetData req);
		OAResponse Checkin(ReqCheckin req);
		ResQRCode SendQRCode(ReqQRCode req);
	}
}
