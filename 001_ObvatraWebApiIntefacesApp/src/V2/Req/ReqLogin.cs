/*
 * Login request carrying a username and a password.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqLogin : NRequest
	{
		public string Username { get; set; }
		public string Password { get; set; }
	}
}
