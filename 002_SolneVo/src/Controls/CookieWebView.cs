/*
 * Hooks the base Navigating and Navigated events in the constructor and re-raises them as this
 * class's own events, with its own argument types. An ordinary navigation first goes to the
 * Navigating listeners, and their Cancel is copied back to the platform's event. A finished
 * navigation is mapped to a CookieNavigationMode and passed on with its URL. Callurl and
 * Navigating never both fire for one URL.
 */
using System;
using System.Collections.Generic;
using SolneVo.Helpers;
using Xamarin.Forms;

namespace SolneVo.Controls
{
	/// <summary>
	/// A web view that reports the navigation of its platform through the delegates of
	/// CookieWebViewEventArgs.cs. An app link (a path ending in ".app" or ".offline") is cancelled
	/// and raised as Callurl instead.
	/// </summary>
	public class CookieWebView : WebView
	{
		public event WebViewCallurlHandler Callurl;

		/// <summary>
		/// new hides WebView.Navigating, so a handler added through a WebView-typed reference gets
		/// the base event, app links included.
		/// </summary>
		public new event WebViewNavigatingHandler Navigating;

		public new event WebViewNavigatedHandler Navigated;

		public CookieWebView()
		{
			base.Navigating += WebView_Navigating;
			base.Navigated += WebView_Navigated;
		}

		void WebView_Navigating(object sender, WebNavigatingEventArgs e)
		{
			string path;
			Dictionary<string, string> query;
			BeUtils.ParseUrl(e.Url, out path, out query);
			// Ordinal and case-sensitive, so a path ending in ".APP" is treated as an ordinary
			// page.
			if (path.EndsWith(".app", StringComparison.Ordinal) || path.EndsWith(".offline", StringComparison.Ordinal))
			{
				e.Cancel = true;
				Callurl?.Invoke(this, new WebCallurlEventArgs(e.Url));
				return;
			}

			var args = new CookieNavigatingEventArgs(e.Url);
			Navigating?.Invoke(this, args);
			// With no listener, Cancel stays false and the page loads.
			e.Cancel = args.Cancel;
		}

		void WebView_Navigated(object sender, WebNavigatedEventArgs e)
		{
			// NewPage, and any value not listed below, maps to New.
			CookieNavigationMode mode = CookieNavigationMode.New;
			switch (e.NavigationEvent)
			{
				case WebNavigationEvent.Back: mode = CookieNavigationMode.Back; break;
				case WebNavigationEvent.Forward: mode = CookieNavigationMode.Forward; break;
				case WebNavigationEvent.Refresh: mode = CookieNavigationMode.Refresh; break;
			}
			Navigated?.Invoke(this, new CookieNavigatedEventArgs(e.Url, mode));
		}
	}

	public class WebCallurlEventArgs : EventArgs
	{
		public string Url { get; private set; }

		public WebCallurlEventArgs(string url)
		{
			Url = url;
		}
	}

	public class CookieNavigatingEventArgs : EventArgs
	{
		public string Url { get; private set; }

		public bool Cancel { get; set; }

		public CookieNavigatingEventArgs(string url)
		{
			Url = url;
		}
	}

	public class CookieNavigatedEventArgs : EventArgs
	{
		public string Url { get; private set; }

		public CookieNavigationMode NavigationMode { get; private set; }

		public CookieNavigatedEventArgs(string url, CookieNavigationMode navigationMode)
		{
			Url = url;
			NavigationMode = navigationMode;
		}
	}
}
