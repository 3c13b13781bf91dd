/*
 * Response whose return code follows its error dictionary: a new instance starts at 0, and
 * assigning a non-null Errors sets it to 1.
 */
using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp
{
	public class OAResponse
	{
        public int RetCode { get; set; }

		private IDictionary<string, string> _errors;
        public IDictionary<string, string> Errors { 
			get { return _errors; }
			set {
                // Assigning null leaves RetCode as it was, so a code of 1 stays after the errors
                // are cleared.
                if (value != null)
                {
                    RetCode = 1;
                }
				_errors = value;
			}
		}

        public Int64 ms { get; set; }

        public OAResponse()
        {
            RetCode = 0;
        }

        public override string ToString()
        {
            // No separator follows the code: RetCode 1 with the error {"name":"missing"} gives
            // "RetCode: 1name:missing\r\n".
            string str = "RetCode: " + RetCode;

            if (Errors != null)
            {
                foreach (KeyValuePair<string, string> item in Errors)
                {
                    str += item.Key + ":" + item.Value + "\r\n";
                }
            }
            return str;
        }

    }
}
