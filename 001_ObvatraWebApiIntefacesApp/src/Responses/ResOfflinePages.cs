/*
 * Offline-page response with a version number and a map from string keys to file-name and version
 * pairs.
 */
using System.Collections.Generic;
using Obvatra.WebApiIntefacesApp.Objects;

namespace Obvatra.WebApiIntefacesApp.Responses
{
	public class ResOfflinePages : OAResponse
	{
		public int Version { get; set; }

		public Dictionary<string, ObjMapInfo> Urls { get; set; }
	}
}
