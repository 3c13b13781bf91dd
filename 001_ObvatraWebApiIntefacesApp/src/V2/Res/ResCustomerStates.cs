/*
 * Response carrying customer states as string key-value pairs; test content sets two of them.
 */
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResCustomerStates : NResponse
	{
		public Dictionary<string, string> States { get; set; }

        /// <summary>
        /// Testing proposes only
        /// </summary>
        public void GenerateTestContent()
        {
            // The values are the strings "0" and "1", not booleans, so callers must parse them.
            States = new Dictionary<string, string>();
            States.Add("push", "0");  // PUSH_ACTIVE
            States.Add("newsletter", "1");
        }
    }
}
