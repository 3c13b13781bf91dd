using Android.Webkit;
using SolneVo.Helpers;
using SolneVo.Service;
using Xamarin.Forms;

[assembly: Dependency(typeof(SolneVo.Droid.Service.CookieManager_Droid))]
namespace SolneVo.Droid.Service
{
	/// <summary>
	/// Puts the logged-in customer's ID and token into the web views' cookies for CoreUrl, and
	/// clears them when nobody is logged in.
	/// </summary>
	public class CookieManager_Droid : ICookieManager
	{
		const string Expired = "; expires=Thu, 01 Jan 1970 00:00:00 GMT";

		public void UpdateAuthCookie()
		{
			var cookieManager = CookieManager.Instance;
			cookieManager.SetAcceptCookie(true);

			string url = App.appConfig.CoreUrl;
			var customer = App.Sync?.loggedInCustomer;
			if (FeUtils.IsLoggedIn(customer))
			{
				cookieManager.SetCookie(url, "CustomerID=" + customer.CustomerID + "; path=/");
				cookieManager.SetCookie(url, "Token=" + customer.Token + "; path=/");
			}
			else
			{
				cookieManager.SetCookie(url, "CustomerID=" + Expired + "; path=/");
				cookieManager.SetCookie(url, "Token=" + Expired + "; path=/");
			}
			cookieManager.Flush();
		}
	}
}
