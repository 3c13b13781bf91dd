/*
 * Describes a beacon by its UUID, Major and Minor plus coordinates and floor, and lists actions
 * carrying an accuracy value, type code, option key, redirect, repeat ticks, title and message.
 */
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.Objects
{
	public class ObjBeacon
	{
		public string Title { get; set; }

		public string UUID { get; set; }

		public int Major { get; set; }

		public int Minor { get; set; }

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public int Floor { get; set; }

		public List<ObjBeaconAction> Actions { get; set; }
	}

	public class ObjBeaconAction
	{
		public double AtAccuracy { get; set; }

		public int AType { get; set; }

		public string RefOptionKey { get; set; }

		public string RedirectUrl { get; set; }

		public long ActionRepeatableTicks { get; set; }

		/// <summary>
		/// AMsg and ATitle are virtual, so a subclass can override them; the other members cannot
		/// be overridden.
		/// </summary>
		public virtual string AMsg { get; set; }

		public virtual string ATitle { get; set; }
	}
}
