/*
 * Sets the push status to the given short value.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqPushUpdate : NRequest
	{
		public short NewStatus { get; set; }
	}
}
