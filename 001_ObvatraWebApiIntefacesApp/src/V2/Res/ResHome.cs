/*
 * Plain data carried on top of NResponse, with no defaults, checks or logic. The NavButtons list
 * and every colour, image and link string stay null until set, so code that reads a ResHome must
 * allow for null in each.
 */
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	/// <summary>
	/// Home page: header colours and images, teaser colours, tiles and override links.
	/// </summary>
	public class ResHome : NResponse
	{
		public List<NavButton> NavButtons { get; set; }

		public string ColorText { get; set; }
		public string ColorBackground2 { get; set; }
		public string ColorTeaserText { get; set; }
		public string ColorTeaserBackground { get; set; }

		public string ImageShop { get; set; }
		public string ImagePoints { get; set; }
		public string ImageLogin { get; set; }
		public string ImageRegister { get; set; }

		public string OverwriteLinkVoucher { get; set; }
		public string OverwriteLinkPoints { get; set; }
		public string OverwriteLinkLogin { get; set; }
		public string OverwriteLinkRegister { get; set; }
	}
}
