/*
 * Menu response carrying its content as a single string.
 */
namespace Obvatra.WebApiIntefacesApp.Responses
{
	public class ResMenu : OAResponse
	{
		public string Content { get; set; }
	}
}
