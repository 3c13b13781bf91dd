/*
 * Header response with a content string and a string-to-string key-value map.
 */
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.Responses
{
	public class ResHeader : OAResponse
	{
		public string Content { get; set; }
		public Dictionary<string, string> KVPs { get; set; }
	}
}
