/*
 * News response listing entries, each with a teaser title, teaser text, image and link.
 */
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResNews : NResponse
	{
		public List<NewsEntry> News { get; set; }

		public class NewsEntry
		{
			public string TeaserTitle { get; set; }
			public string TeaserText { get; set; }
			public string ImageTeaser { get; set; }
			public string Link { get; set; }
		}

		/// <summary>
		/// Has an empty body, so calling it leaves News unchanged.
		/// </summary>
		public void GenerateTestContent()
		{
		}
	}
}
