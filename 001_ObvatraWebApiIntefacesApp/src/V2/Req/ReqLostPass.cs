/*
 * Lost-password request carrying an email address and a new password.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqLostPass : NRequest
	{
		public string Email { get; set; }

		public string NewPassword { get; set; }
	}
}
