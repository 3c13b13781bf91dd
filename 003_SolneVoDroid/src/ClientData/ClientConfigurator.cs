using System;

namespace SolneVo.Droid.ClientData
{
	/// <summary>
	/// The client's settings for this build of the app.
	/// </summary>
	public static class ClientConfigurator
	{
		public static AppConfig GetConfig()
		{
			// SOLNEVO_CORE_URL points the app at another back-end, e.g. a local test server.
			string coreUrl = Environment.GetEnvironmentVariable("SOLNEVO_CORE_URL");
			if (string.IsNullOrWhiteSpace(coreUrl))
			{
				coreUrl = "http://localhost:5080/";
			}
			if (!coreUrl.EndsWith("/"))
			{
				coreUrl += "/";
			}

			return new AppConfig
			{
				AppTitle = "SolneVo",
				PlatformInfo = "SolneVoDroid",
				ClientID = 1,
				CoreUrl = coreUrl,
				ShopUrl = coreUrl + "shop/",
				Version = 1
			};
		}
	}
}
