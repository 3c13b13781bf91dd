/*
 * Profile update request with a nullable birth date, name and title parts, address, phone numbers,
 * family status, job, nationality and languages, the children, and a profile image string.
 */
using System;
using System.Collections.Generic;
using Obvatra.WebApiIntefacesApp.V2.Dat;

namespace Obvatra.WebApiIntefacesApp.V2.Req
{
	public class ReqProfileUpdate : NRequest
	{
		public DateTime? DateOfBirth { get; set;}
		public string Firstname { get; set;}
		public string Lastname { get; set;}
		public string TitlePrefix { get; set;}
		public string TitleSuffix { get; set;}
		public string Street { get; set; }
		public string Streetnumber { get; set; }
		public string Zip { get; set; }
		public string City { get; set; }
		public string Country { get; set; }
		public string Phone { get; set; }
		public string PhoneMobile { get; set; }
		public string FamilyStatus { get; set;}
		public string JobProfession { get; set;}
		public string JobDescription { get; set;}
		public string Nationality { get; set;}
		public string Languages { get; set;}
		/// <summary>
		/// ChildrenCount is a separate nullable short, so nothing here ties it to the length of
		/// Children.
		/// </summary>
		public Int16? ChildrenCount { get; set; }
		public List<DatCustomerChild> Children { get; set; }

		public string ProfileImage { get; set; }
	}
}
