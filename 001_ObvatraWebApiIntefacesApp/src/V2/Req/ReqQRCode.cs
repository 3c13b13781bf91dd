/*
 * V2 request carrying the text of a scanned QR code.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqQRCode : NRequest
	{
		public string ScannedQRCode { get; set; }
	}
}
