/*
 * Request for data fetches; LastFetch is nullable, so a request can carry no previous fetch time.
 */
using System;

namespace Obvatra.WebApiIntefacesApp.Requests
{
	public class ReqGetData : OARequest
	{
		public DateTime? LastFetch { get; set; }
	}
}
