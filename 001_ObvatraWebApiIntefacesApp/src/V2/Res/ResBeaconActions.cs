/*
 * Response listing actions, each tied to one or more beacon IDs and carrying an accuracy value,
 * type, texts, keys and repeat rules.
 */
using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResBeaconActions : NResponse
	{
		public List<DatBeaconAction> Actions { get; set; }

		public class DatBeaconAction
		{
			public List<Int64> AssignedBeaconIDs { get; set; }
		
			public double AtAccuracy { get; set; }

			// ActionType
			public int AType { get; set; }

			/// <summary>
			/// Message, title and action key are virtual, so subclasses may override them.
			/// </summary>
			public virtual string AMsg { get; set; }
			public virtual string ATitle { get; set; }
			public string RefOptionKey { get; set; }
			public virtual string ActionKey { get; set; }
			public string RedirectUrl { get; set; }

            // in ticks
            public Int64 ActionRepeatableTicks { get; set; }

            // 0 ... sunday, ..... 6 ... saturday
            public int[] ActionRepeatableResetOnDayOfWeek { get; set; }

        }
    }
}
