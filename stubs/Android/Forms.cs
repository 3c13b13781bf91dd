// Stand-in for Xamarin.Forms' Android platform, which can't run here: Forms.Init installs headless
// platform services (a main-thread queue, timers, animations that finish at once, Android as the
// runtime platform) and FormsApplicationActivity hands the lifecycle to the Application. There are
// no renderers: the stand-in phone (Phone.cs) shows the pages as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
		{
			Device.PlatformServices = new HeadlessPlatform(Phone.Current.Main);
			Device.Info = new HeadlessDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			Device.SetFlowDirection(FlowDirection.LeftToRight);
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			DependencyService.Register<IDeserializer, MemoryDeserializer>();
		}

		sealed class HeadlessDeviceInfo : DeviceInfo
		{
			public override Size PixelScreenSize => new Size(1080, 1920);
			public override Size ScaledScreenSize => new Size(360, 640);
			public override double ScalingFactor => 3;
		}

		sealed class SystemResources : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		sealed class MemoryDeserializer : IDeserializer
		{
			/// <summary>
			/// Properties live only in this static dictionary and are lost when the process ends;
			/// Forms on Android saves them to a file.
			/// </summary>
			static IDictionary<string, object> store = new Dictionary<string, object>();
			public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(store);
			public Task SerializePropertiesAsync(IDictionary<string, object> properties) { store = new Dictionary<string, object>(properties); return Task.CompletedTask; }
		}
	}

	sealed class HeadlessPlatform : IPlatformServices
	{
		readonly MainThread main;
		public HeadlessPlatform(MainThread main) { this.main = main; }

		public bool IsInvokeRequired => !main.IsCurrent;
		public string RuntimePlatform => Device.Android;
		public OSAppTheme RequestedTheme => OSAppTheme.Light;
		public void BeginInvokeOnMainThread(Action action) => main.Post(action);
		public Ticker CreateTicker() => new DisabledTicker();
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;   // one-shot, re-armed after each callback that returns true
			timer = new Timer(_ => main.Post(() =>
			{
				if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
				else timer.Dispose();
			}), null, interval, Timeout.InfiniteTimeSpan);
		}

		public string GetHash(string input) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)));
		public string GetMD5Hash(string input) => GetHash(input);
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
			size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 14 : size == NamedSize.Large ? 22 : 16;
		public Color GetNamedColor(string name) => Color.Default;
		/// <summary>
		/// Always throws, so images and other content from a URI never load here.
		/// </summary>
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken token) => throw new NotSupportedException(uri.ToString());
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		/// <summary>
		/// Prints the address instead of opening a browser.
		/// </summary>
		public void OpenUriAction(Uri uri) => Phone.Current.Show($"[browser] {uri}");
		/// <summary>
		/// Does nothing; the app keeps running.
		/// </summary>
		public void QuitApplication() { }
		/// <summary>
		/// Every view measures 100 by 40, whatever its content.
		/// </summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

		sealed class DisabledTicker : Ticker
		{
			public override bool SystemEnabled => false;  // animations finish at once
			protected override void EnableTimer() { }
			protected override void DisableTimer() { }
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsApplicationActivity : global::Android.App.Activity
	{
		Application application;
		bool started, paused;

		protected override void OnCreate(global::Android.OS.Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

		protected void LoadApplication(Application app)
		{
			application = app;
			Phone.Current.Application = app;
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (!started && application != null) { started = true; application.SendStart(); }
		}

		protected override void OnPause()
		{
			base.OnPause();
			paused = true;
			application?.SendSleep();
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (paused && application != null) { paused = false; application.SendResume(); }
		}
	}
}
