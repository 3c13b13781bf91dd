/*
 * Describes one child by birth year and a gender string.
 */
using System;

namespace Obvatra.WebApiIntefacesApp.V2.Dat
{
	public class DatCustomerChild
	{
		public Int32 Birthyear { get; set; }
		public string Gender { get; set;}
	}
}
