/*
 * Response carrying a customer profile as string key-value pairs; its test generator leaves
 * Profile null.
 */
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResCustomerProfile : NResponse
	{
		public Dictionary<string, string> Profile { get; set; }

        /// <summary>
        /// Testing proposes only
        /// </summary>
        public void GenerateTestContent()
        {
        }
    }
}
