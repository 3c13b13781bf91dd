/*
 * Requests a single HTML page, chosen by its page key.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqHtmlpage : NRequest
	{
		public string Pagekey{ get; set;}
	}
}
