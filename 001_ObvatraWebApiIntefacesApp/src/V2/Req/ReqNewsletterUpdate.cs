/*
 * Sets the newsletter status to the given short value.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqNewsletterUpdate : NRequest
	{
		public short NewStatus { get; set; }
	}
}
