/*
 * Response holding a customer's recent point changes, each with signed points, a date and a title;
 * test content adds three sample entries.
 */
using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResCustomerLastpoints : NResponse
	{
		public List<PointsEntry> Lastpoints { get; set; }

        /// <summary>
        /// Testing proposes only
        /// </summary>
        public void GenerateTestContent()
        {
            Lastpoints = new List<PointsEntry>();
            // The entries go newest first: now, then 30 and 45 hours back. Their points sum to 123
            // + 54 − 45 = 132.
            Lastpoints.Add(new PointsEntry() { Points = 123, Date = DateTime.Now, Title = "Registrierung" });
            Lastpoints.Add(new PointsEntry() { Points = 54, Date = DateTime.Now.AddHours(-30), Title = "Checkin" });
            Lastpoints.Add(new PointsEntry() { Points = -45, Date = DateTime.Now.AddHours(-45), Title = "Gutschein gekauft" });
        }

		public class PointsEntry
		{
			public int Points { get; set; }
			public DateTime Date { get; set; }
			public string Title { get; set; }
		}
	}
}
