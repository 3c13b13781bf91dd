/*
 * Response holding two string maps, one of texts and one of styles.
 */
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResStaticTextAndStyles : NResponse
	{
		public Dictionary<string, string> Texts { get; set; }
		public Dictionary<string, string> Styles { get; set; }

		/// <summary>
		/// Replaces Texts with a new map of three entries and leaves Styles untouched; calling it
		/// again does not throw, because each call builds a fresh map.
		/// </summary>
		public void GenerateTestContent()
		{
			Texts = new Dictionary<string, string>();
			Texts.Add("HomePoints", "Smileys");
			Texts.Add("HomeLogin", "Login");
			Texts.Add("HomeRegister", "Registrieren");
		}
	}
}
