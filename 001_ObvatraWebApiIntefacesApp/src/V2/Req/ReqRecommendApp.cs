/*
 * Sends a recommendation to one email address, with a subject and a message.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqRecommendApp : NRequest
	{
		public string TargetEmail { get; set; }

		public string Subject { get; set; }
		public string Message { get; set; }
	}
}
