/*
 * Declares the navigation modes and the three handler signatures for a web view's call-URL,
 * navigating and navigated events.
 */
using Xamarin.Forms;

namespace SolneVo.Controls
{
	public enum CookieNavigationMode
	{
		Back,
		Forward,
		New,
		Refresh,
		Reset        
	}

	public delegate void WebViewCallurlHandler(object sender, WebCallurlEventArgs args);

	public delegate void WebViewNavigatingHandler (object sender, CookieNavigatingEventArgs args);

	public delegate void WebViewNavigatedHandler (object sender, CookieNavigatedEventArgs args);
}
