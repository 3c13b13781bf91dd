// Stand-in for the Android API, which can't run here: only the types and members the Droid head uses.
// The stand-in phone (Phone.cs) plays the system's part: it starts activities, posts notifications,
// holds the Bluetooth LE scanner and the web views' cookies.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;

namespace Android.OS
{
	public class Bundle { }
}

namespace Android.Util
{
	public class DisplayMetrics
	{
		/// <summary>
		/// Fixed whatever the device; Android reports the real screen size.
		/// </summary>
		public int WidthPixels { get; set; } = 1080;
		public int HeightPixels { get; set; } = 1920;
	}
}

namespace Android.Content.Res
{
	public class Resources
	{
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
	}
}

namespace Android.Content.PM
{
	public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }
	[Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
	public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content
{
	[Flags] public enum ActivityFlags { NewTask = 0x10000000 }

	public class Context
	{
		public const string NotificationService = "notification";
		public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

		/// <summary>
		/// Here only "notification" gives a service and every other name gives null; Android also
		/// returns its other system services.
		/// </summary>
		public object GetSystemService(string name) => name == NotificationService ? Phone.Current.Notifications : null;

		public void StartActivity(Intent intent) => Phone.Current.StartActivity(intent);
	}

	public class Intent
	{
		readonly Dictionary<string, string> extras = new Dictionary<string, string>();
		public Type Component { get; }
		public ActivityFlags Flags { get; private set; }

		public Intent(Context context, Type type) { Component = type; }

		public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
		public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
	}
}

namespace Android.App
{
	using Android.Content;
	using Android.Content.PM;
	using Android.OS;

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Application : Context
	{
		public static Context Context { get; } = new Application();
	}

	public class Activity : Context
	{
		public Intent Intent { get; set; }
		public bool IsFinishing { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnNewIntent(Intent intent) { }

		public void Finish() { IsFinishing = true; Phone.Current.Finish(this); }

		// The phone drives the lifecycle through these.
		internal void Create() => OnCreate(null);
		internal void Start() => OnStart();
		internal void Resume() => OnResume();
		internal void Pause() => OnPause();
		internal void Stop() => OnStop();
		internal void NewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
	}

	[Flags] public enum PendingIntentFlags { UpdateCurrent = 0x8000000, Immutable = 0x4000000 }

	public class PendingIntent
	{
		public Intent Intent { get; private set; }
		/// <summary>
		/// requestCode and flags are ignored, and each call wraps a new object. Android returns the
		/// matching PendingIntent and, with UpdateCurrent, replaces its extras.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
		public void Send() => Phone.Current.StartActivity(Intent);
	}

	public class Notification
	{
		public string Title, Text;
		public int Icon;
		public bool AutoCancel;
		public PendingIntent ContentIntent;

		public class Builder
		{
			readonly Notification n = new Notification();
			public Builder(Context context) { }
			public Builder SetContentTitle(string title) { n.Title = title; return this; }
			public Builder SetContentText(string text) { n.Text = text; return this; }
			public Builder SetSmallIcon(int icon) { n.Icon = icon; return this; }
			public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
			public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
			public Notification Build() => n;
		}
	}

	public class NotificationManager
	{
		internal readonly Dictionary<int, Notification> Posted = new Dictionary<int, Notification>();

		public void Notify(int id, Notification notification)
		{
			Posted[id] = notification;
			Phone.Current.Show($"[notification {id}] {notification.Title}: {notification.Text}");
		}

		public void Cancel(int id) => Posted.Remove(id);
	}
}

namespace Android
{
	public static class Resource
	{
		public static class Drawable
		{
			public const int IcDialogInfo = 17301659;
		}
	}
}

namespace Android.Bluetooth
{
	public class BluetoothAdapter
	{
		/// <summary>
		/// Never null and on by default, with IsEnabled settable. On Android, DefaultAdapter is
		/// null on a device without Bluetooth, and IsEnabled is read-only.
		/// </summary>
		public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
		public bool IsEnabled { get; set; } = true;
		public LE.BluetoothLeScanner BluetoothLeScanner { get; } = new LE.BluetoothLeScanner();
	}
}

namespace Android.Bluetooth.LE
{
	public enum ScanCallbackType { AllMatches = 1 }

	public abstract class ScanCallback
	{
		public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }
		public virtual void OnBatchScanResults(IList<ScanResult> results) { }
	}

	public class ScanRecord
	{
		readonly byte[] bytes;
		public ScanRecord(byte[] bytes) { this.bytes = bytes; }
		public byte[] GetBytes() => bytes;
	}

	public class ScanResult
	{
		public int Rssi { get; set; }
		public ScanRecord ScanRecord { get; set; }
	}

	public class BluetoothLeScanner
	{
		internal readonly List<ScanCallback> Callbacks = new List<ScanCallback>();
		public void StartScan(ScanCallback callback)
		{
			if (!Callbacks.Contains(callback)) Callbacks.Add(callback);
			Phone.Current.Show("[bluetooth] LE scan started");
		}
		public void StopScan(ScanCallback callback) => Callbacks.Remove(callback);
	}
}

namespace Android.Webkit
{
	/// Cookies by host, as the web views send them.
	public class CookieManager
	{
		public static CookieManager Instance { get; } = new CookieManager();
		readonly Dictionary<string, Dictionary<string, string>> byHost = new Dictionary<string, Dictionary<string, string>>();

		/// <summary>
		/// Ignored: cookies are always accepted here.
		/// </summary>
		public void SetAcceptCookie(bool accept) { }

		/// "name=value; expires=...; path=/": an expiry in the past removes the cookie.
		public void SetCookie(string url, string value)
		{
			var parts = value.Split(';').Select(p => p.Trim()).ToList();
			var nv = parts[0].Split(new[] { '=' }, 2);
			var expires = parts.FirstOrDefault(p => p.StartsWith("expires=", StringComparison.OrdinalIgnoreCase));
			// Cookies are keyed by host only, and their Domain and Path attributes are ignored,
			// unlike Android's cookie manager.
			var host = new Uri(url).Host;
			if (!byHost.TryGetValue(host, out var cookies)) byHost[host] = cookies = new Dictionary<string, string>();
			if (expires != null && DateTime.TryParse(expires.Substring(8), out var when) && when < DateTime.Now) cookies.Remove(nv[0]);
			else cookies[nv[0]] = nv.Length > 1 ? nv[1] : "";
		}

		public string GetCookie(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !byHost.TryGetValue(uri.Host, out var cookies) || cookies.Count == 0) return null;
			return string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value));
		}

		/// <summary>
		/// Does nothing here; Android writes the cookies to storage.
		/// </summary>
		public void Flush() { }
	}
}
