/*
 * Registration request with gender, names, email and password; AGB is a short, not a bool.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqRegister : NRequest
	{
		public string Gender { get; set; }
		public string Firstname { get; set; }
		public string Lastname { get; set; }
		public string Email { get; set; }
		public string Password { get; set; }
		public short AGB { get; set; }
	}
}
