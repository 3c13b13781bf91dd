using System.Collections.Generic;

namespace SolneVo.Helpers
{
    /// <summary>
    /// Back-end helpers for the URLs the app routes.
    /// </summary>
    public static class BeUtils
    {
        /// <summary>
        /// Returns the URL without its query, which is also the storage key of an offline page.
        /// Values stay encoded; a key without "=" maps to "". Example: "a.offline?x=1&y" gives
        /// "a.offline" with x = "1" and y = "".
        /// </summary>
        public static string ParseUrl(string url, out string urlWithOutParams, out Dictionary<string, string> querystringDict)
        {
            querystringDict = new Dictionary<string, string>();
            int queryStart = url.IndexOf('?');
            if (queryStart < 0)
            {
                urlWithOutParams = url;
                return urlWithOutParams;
            }

            urlWithOutParams = url.Substring(0, queryStart);
            foreach (string pair in url.Substring(queryStart + 1).Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                if (eq < 0)
                {
                    querystringDict[pair] = "";
                }
                else
                {
                    querystringDict[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                }
            }
            return urlWithOutParams;
        }
    }
}
