/*
 * Start-page response carrying its content as a single string.
 */
namespace Obvatra.WebApiIntefacesApp.Responses
{
	public class ResStartpage : OAResponse
	{
		public string Content { get; set; }
	}
}
