/*
 * Response to a scanned QR code, giving a URL to redirect to.
 */
namespace Obvatra.WebApiIntefacesApp.Responses
{
	public class ResQRCode : OAResponse
	{
		public string RedirectToUrl { get; set; }
	}
}
