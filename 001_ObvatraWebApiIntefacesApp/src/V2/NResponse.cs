/*
 * Base of the V2 responses: an error dictionary, customer info and a nullable last update time;
 * NResponseDyn adds an untyped object field.
 */
using System;
using System.Collections.Generic;
using Obvatra.WebApiIntefacesApp.V2.Dat;

namespace Obvatra.WebApiIntefacesApp.V2
{
	public class NResponse
	{
		public IDictionary<string, string> errors { get; set; }
		public DatCustomer customerInfo { get; set; }
		public DateTime? LastUpdate { get; set; }

        public NResponse()
        {
            customerInfo = null;
        }

        public override string ToString()
        {
            // With no errors the text is empty; each error adds a "key:value" line ending in CRLF.
            string str = "";
 
            if (errors != null)
            {
                foreach (KeyValuePair<string, string> item in errors)
                {
                    str += item.Key + ":" + item.Value + "\r\n";
                }
            }

            return str;
        }
    }

    public class NResponseDyn : NResponse
    {
        public object data;
    }
}
