/*
 * First-version request carrying the text of a scanned QR code.
 */
namespace Obvatra.WebApiIntefacesApp.Requests
{
	public class ReqQRCode : OARequest
	{
		public string ScannedQRCode { get; set; }
	}
}
