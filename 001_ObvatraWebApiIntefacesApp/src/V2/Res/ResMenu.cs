/*
 * Plain data carried on top of NResponse. Menu is null until set, and each MenuEntry holds only
 * strings and three int flags, with nothing here fixing what their values mean.
 */
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	/// <summary>
	/// Side menu entries as the app shows them.
	/// </summary>
	public class ResMenu : NResponse
	{
		public List<MenuEntry> Menu { get; set; }

		public class MenuEntry
		{
			public string Title { get; set; }
			public string LinkTo { get; set; }
			public string ImageIcon { get; set; }
			public string ColorBackground { get; set; }
			public string ColorText { get; set; }
			public string BorderBottom { get; set; }
			public int IsItalic { get; set; }
			public int VisibleMode { get; set; }
			public int IsDevMenu { get; set; }
		}
	}
}
