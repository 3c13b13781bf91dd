/*
 * Holds a customer's ID, token, first name, points, status, development-mode flag and last stream
 * update time.
 */
using System;

namespace Obvatra.WebApiIntefacesApp.V2.Dat
{
	public class DatCustomer
	{
		public long? CustomerID { get; set; }
		public string Token { get; set; }
		public string Firstname { get; set; }
		public long? Points { get; set; }
		public int? Status { get; set;}
		public int DevMode { get; set;}
		public DateTime? AppStreamLastUpdate { get; set; }

		/// <summary>
		/// Sets the ID and points to zero and the strings to empty rather than null; Status is
		/// never assigned, so it stays null.
		/// </summary>
		public DatCustomer()
		{
			CustomerID = 0;
			Token = "";
			Firstname = "";
			Points = 0;
			DevMode = 0;
			AppStreamLastUpdate = null;
		}

		/// <summary>
		/// Overwrites five fields with fixed sample values, while Status and AppStreamLastUpdate
		/// keep whatever they had.
		/// </summary>
		public void GenerateTestContent()
		{
			this.CustomerID = 7;
			this.Token = "<test-token>";
			this.Firstname = "Testperson";
			this.Points = 2134;
			this.DevMode = 1;
		}
	}
}
