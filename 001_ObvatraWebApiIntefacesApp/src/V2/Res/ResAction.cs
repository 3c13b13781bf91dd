/*
 * Action result carrying a redirect target plus a message title, message content and a nullable
 * type code.
 */
using System;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResAction : NResponse
	{
		public String RedirectTo { get; set; }

		public String ShowMessageTitle { get; set; }
		public String ShowMessageContent { get; set; }
		public Int32? ShowMessageType { get; set; }
	}
}
