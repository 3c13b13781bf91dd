/*
 * V2 request fields, adding a push notification token, with a helper that copies all six fields
 * from another request.
 */
using System;

namespace Obvatra.WebApiIntefacesApp.V2
{
	public class NRequest
	{
		public string AppPlattform { get; set; }
		public int Version { get; set; }
		public Int64 ClientID { get; set; }
		public Int64? CustomerID { get; set; }
		public string Token { get; set; }
		public string PushNotificationToken { get; set; }

        /// <summary>
        /// Returns this so the copy can be chained after a constructor; a null r throws
        /// NullReferenceException.
        /// </summary>
        public NRequest SetBaseData(NRequest r)
        {
            AppPlattform = r.AppPlattform;
            Version = r.Version;
            ClientID = r.ClientID;
            CustomerID = r.CustomerID;
            Token = r.Token;
            PushNotificationToken = r.PushNotificationToken;
            return this;
        }
     }
}
