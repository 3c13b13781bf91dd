/*
 * Asks for an email to be resent to the given address.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqResendEmail : NRequest
	{
		public string Email { get; set; }
	}
}
