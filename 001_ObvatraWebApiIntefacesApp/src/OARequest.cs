/*
 * Base request fields: app platform, version, client ID, optional customer ID and token.
 */
using System;

namespace Obvatra.WebApiIntefacesApp
{
	public class OARequest
	{
		public string AppPlattform { get; set; }
		public int Version { get; set; }
		public Int64 ClientID { get; set; }
		public Int64? CustomerID { get; set; }
		public string Token { get; set; }
	}
}
