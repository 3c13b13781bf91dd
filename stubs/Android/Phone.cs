// Stand-in for the phone itself, which this machine lacks: a console device that starts the app's
// launcher activity, prints the screen after every step and takes typed touches from standard input
// (see the README for the touches). It plays the system's part for the app: the activity lifecycle,
// a main-thread queue, page appearing/disappearing, alerts, scroll requests, web views, the camera,
// the Bluetooth LE radio and the notification shade.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Xamarin.Forms;

namespace Android.StandIn
{
	/// The app's main thread: a queue drained by Run(), also the thread's SynchronizationContext.
	public sealed class MainThread : SynchronizationContext
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		int threadId, busy;
		long lastWork = Environment.TickCount64;
		public bool IsCurrent => Environment.CurrentManagedThreadId == threadId;
		public bool IsIdle => queue.Count == 0 && busy == 0 && Environment.TickCount64 - lastWork > 250;
		public Action AfterWork;

		public void Post(Action a)
		{
			try { queue.Add(a); }
			catch (InvalidOperationException) { }   // the phone is off: late timers and replies go nowhere
		}
		public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));
		public override SynchronizationContext CreateCopy() => this;
		public void Stop() => queue.CompleteAdding();
		public void Touch() => lastWork = Environment.TickCount64;   // work goes on elsewhere, e.g. a reply being read

		public void Run()
		{
			threadId = Environment.CurrentManagedThreadId;
			SetSynchronizationContext(this);
			foreach (var action in queue.GetConsumingEnumerable())
			{
				busy = 1;
				action();
				AfterWork?.Invoke();
				lastWork = Environment.TickCount64;
				busy = 0;
			}
		}

		/// Runs f on the main thread and waits for it.
		public T Invoke<T>(Func<T> f)
		{
			var done = new TaskCompletionSourceLite<T>();
			Post(() => { try { done.Set(f(), null); } catch (Exception e) { done.Set(default, e); } });
			return done.Wait();
		}

		sealed class TaskCompletionSourceLite<T>
		{
			readonly ManualResetEventSlim set = new ManualResetEventSlim();
			T value; Exception error;
			public void Set(T v, Exception e) { value = v; error = e; set.Set(); }
			public T Wait() { set.Wait(); if (error != null) throw new TargetInvocationException(error); return value; }
		}
	}

	public sealed class Phone : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
	{
		public static Phone Current { get; private set; }
		public MainThread Main { get; } = new MainThread();
		public NotificationManager Notifications { get; } = new NotificationManager();
		public Xamarin.Forms.Application Application { get; set; }

		readonly Assembly app;
		readonly TextWriter output;
		readonly List<Activity> activities = new List<Activity>();
		readonly ConditionalWeakTable<WebView, List<string>> scripts = new ConditionalWeakTable<WebView, List<string>>();
		readonly ConditionalWeakTable<ScrollView, object> scrollViews = new ConditionalWeakTable<ScrollView, object>();
		Page shown;
		string lastScreen;
		bool coloured;   // the side menu's labels show their colour
		int httpInFlight;

		Phone(Assembly app, TextWriter output) { this.app = app; this.output = output; }

		/// Starts the launcher activity of the app's assembly and plays the touches read from input.
		public static int Run(Assembly app, TextReader input, TextWriter output)
		{
			var data = Environment.GetEnvironmentVariable("ANDROID_DATA");
			if (string.IsNullOrEmpty(data))
				data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".android-device", app.GetName().Name);
			Directory.CreateDirectory(data);
			Environment.SetEnvironmentVariable("HOME", data);   // the app's private storage

			var phone = Current = new Phone(app, output);
			phone.Main.AfterWork = phone.ShowNewPage;
			DiagnosticListener.AllListeners.Subscribe(phone);
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(phone, Page.AlertSignalName, (p, a) =>
			{
				phone.Show($"[alert] {a.Title}: {a.Message} [{a.Accept ?? a.Cancel}]");
				// Every alert is answered at once: true when it has an Accept button, otherwise
				// false. On a phone, the alert waits for a tap.
				a.SetResult(a.Accept != null);
			});

			int exit = 0;
			var player = new Thread(() =>
			{
				try
				{
					phone.Main.Invoke(() =>
					{
						var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
						phone.StartActivity(new Intent(Android.App.Application.Context, launcher));
						return 0;
					});
					phone.Step();
					string line;
					while ((line = input.ReadLine()) != null)
					{
						line = line.Trim();
						if (line.Length == 0 || line.StartsWith("#")) continue;
						phone.Show("> " + line);
						phone.lastScreen = null;
						if (line == "quit") break;
						if (line.StartsWith("wait ")) { Thread.Sleep(TimeSpan.FromSeconds(double.Parse(line.Substring(5), System.Globalization.CultureInfo.InvariantCulture))); }
						else phone.Main.Invoke(() => { phone.Touch(line); return 0; });
						phone.Step();
					}
				}
				catch (Exception e) { output.WriteLine("[crash] " + (e.InnerException ?? e)); exit = 1; }
				phone.Main.Stop();
			});
			player.IsBackground = true;
			player.Start();
			try { phone.Main.Run(); }
			catch (Exception e) { output.WriteLine("[crash] " + e); exit = 1; }
			output.Flush();
			return exit;
		}

		/// A page that came up while the app works is printed at once, as a person would see it pass.
		void ShowNewPage()
		{
			if (Application != null && CurrentPage() != shown) Show(lastScreen = Render().TrimEnd());
		}

		/// Writes a line the app caused (toast, notification, alert).
		public void Show(string line) { lock (output) output.WriteLine(line); }

		/// Waits until the app is idle (no queued work, no HTTP call or other background work under way), then prints the screen.
		void Step()
		{
			var until = Environment.TickCount64 + 30000;
			do Thread.Sleep(50);
			while ((!Main.IsIdle || httpInFlight > 0 || ThreadPool.PendingWorkItemCount > 0) && Environment.TickCount64 < until);
			var screen = Main.Invoke(Render).TrimEnd();
			if (screen != lastScreen) Show(lastScreen = screen);
			lock (output) output.Flush();
		}

		#region activities

		public void StartActivity(Intent intent) => Main.Post(() =>
		{
			var top = activities.LastOrDefault();
			var attr = intent.Component.GetCustomAttribute<ActivityAttribute>();
			var existing = activities.FirstOrDefault(a => a.GetType() == intent.Component);
			// Only SingleTask and SingleInstance reuse an activity, and the activities above it
			// are moved below it rather than finished. Android also reuses a SingleTop activity
			// that is already on top, and it finishes the activities above a reused SingleTask
			// one.
			if (existing != null && attr?.LaunchMode >= Android.Content.PM.LaunchMode.SingleTask)
			{
				if (existing == top) { existing.NewIntent(intent); return; }
				top?.Pause();
				activities.Remove(existing);
				activities.Add(existing);
				existing.NewIntent(intent);
				existing.Resume();
				return;
			}
			top?.Pause();
			var activity = (Activity)Activator.CreateInstance(intent.Component);
			activity.Intent = intent;
			activities.Add(activity);
			activity.Create();
			if (activity.IsFinishing) return;
			activity.Start();
			activity.Resume();
		});

		public void Finish(Activity activity) => Main.Post(() =>
		{
			bool wasTop = activities.LastOrDefault() == activity;
			if (!activities.Remove(activity)) return;
			if (wasTop) { activity.Pause(); activities.LastOrDefault()?.Resume(); }
			activity.Stop();
		});

		#endregion

		#region touches

		void Touch(string line)
		{
			var cmd = line.Split(' ', 2);
			var arg = cmd.Length > 1 ? cmd[1] : "";
			var master = Application?.MainPage as MasterDetailPage;
			var page = CurrentPage();
			switch (cmd[0])
			{
				case "tap": Tap(arg, master, page); break;
				case "type":
					var t = arg.Split(' ', 2);
					var entry = Visible(page).OfType<Entry>().ElementAtOrDefault(int.Parse(t[0]) - 1);
					if (entry == null) Show("[device] no such entry");
					else entry.Text = t.Length > 1 ? t[1] : "";
					break;
				case "toggle":
					var s = Visible(page).OfType<Switch>().ElementAtOrDefault(int.Parse(arg) - 1);
					if (s == null) Show("[device] no such switch");
					else if (s.IsEnabled) s.IsToggled = !s.IsToggled;
					break;
				case "back":
					if (master != null && master.IsPresented) master.IsPresented = false;
					else if (page?.Navigation.NavigationStack.Count > 1) page.Navigation.PopAsync();
					break;
				case "menu": if (master != null) master.IsPresented = true; break;
				case "link":
					var web = Visible(page).OfType<WebView>().FirstOrDefault();
					if (web == null) Show("[device] no web page open");
					else FollowLink(web, arg);
					break;
				case "camera": Camera(page, arg); break;
				case "beacons": Beacons(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
				case "notification":
					var id = int.Parse(arg);
					if (Notifications.Posted.TryGetValue(id, out var n))
					{
						if (n.AutoCancel) Notifications.Cancel(id);
						n.ContentIntent?.Send();
					}
					break;
				case "home": activities.LastOrDefault()?.Pause(); activities.LastOrDefault()?.Stop(); break;
				case "resume": activities.LastOrDefault()?.Start(); activities.LastOrDefault()?.Resume(); break;
				default: Show("[device] unknown touch: " + line); break;
			}
		}

		void Tap(string text, MasterDetailPage master, Page page)
		{
			Element root = master != null && master.IsPresented ? master.Master : page;
			if (!(master != null && master.IsPresented) && page != null)
			{
				var item = page.ToolbarItems.FirstOrDefault(i => Has(i.Text, text) || Has((i.IconImageSource as FileImageSource)?.File, text));
				if (item != null) { ((IMenuItemController)item).Activate(); return; }
			}
			foreach (var e in Visible(root))
			{
				if (e is Button b && Has(b.Text, text)) { b.SendClicked(); return; }
				if (e is ListView lv)
				{
					var rows = lv.ItemsSource?.Cast<object>().Count() ?? 0;
					for (int i = 0; i < rows; i++)
					{
						var cell = lv.TemplatedItems[i];
						if (cell is ViewCell vc && Visible(vc.View).OfType<Label>().Any(l => Has(l.Text, text))) { lv.NotifyRowTapped(i, cell); return; }
					}
				}
				if (e is Label l2 && Has(l2.Text, text))
				{
					for (Element p = l2; p != null; p = p.Parent)
						if (p is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap) { tap.SendTapped(v); return; }
				}
			}
			Show("[device] nothing to tap: " + text);
		}

		static bool Has(string s, string text) => !string.IsNullOrEmpty(s) && s.Contains(text);

		void FollowLink(WebView web, string url)
		{
			var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
			((IWebViewController)web).SendNavigating(args);
			if (args.Cancel) return;
			// The page counts as loaded at once: Navigated reports success without fetching
			// anything.
			web.Source = url;
			((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
		}

		/// The camera sees a PGM picture (P5 binary or P2 text) and hands its luminance to the scanner view.
		void Camera(Page page, string file)
		{
			var view = Visible(page).OfType<ZXing.Net.Mobile.Forms.ZXingScannerView>().FirstOrDefault();
			if (view == null) { Show("[device] no camera view open"); return; }
			var bytes = File.ReadAllBytes(file);
			int pos = 0;
			string Token()
			{
				while (true)
				{
					while (char.IsWhiteSpace((char)bytes[pos])) pos++;
					if (bytes[pos] != '#') break;
					while (bytes[pos] != '\n') pos++;
				}
				int start = pos;
				while (!char.IsWhiteSpace((char)bytes[pos])) pos++;
				return System.Text.Encoding.ASCII.GetString(bytes, start, pos - start);
			}
			var magic = Token();
			int w = int.Parse(Token()), h = int.Parse(Token()), max = int.Parse(Token());
			var lum = new byte[w * h];
			if (magic == "P5") Array.Copy(bytes, pos + 1, lum, 0, lum.Length);
			else for (int i = 0; i < lum.Length; i++) lum[i] = (byte)(int.Parse(Token()) * 255 / max);
			view.ProcessCameraFrame(lum, w, h);
		}

		/// One Bluetooth LE scan hears these iBeacons: UUID:MAJOR:MINOR:RSSI[:TXPOWER].
		void Beacons(string[] specs)
		{
			var results = new List<ScanResult>();
			foreach (var spec in specs)
			{
				var p = spec.Split(':');
				var uuid = Guid.Parse(p[0]).ToString("N");
				var frame = new List<byte> { 0x02, 0x01, 0x06, 0x1A, 0xFF, 0x4C, 0x00, 0x02, 0x15 };
				for (int i = 0; i < 32; i += 2) frame.Add(Convert.ToByte(uuid.Substring(i, 2), 16));
				int major = int.Parse(p[1]), minor = int.Parse(p[2]);
				frame.AddRange(new[] { (byte)(major >> 8), (byte)major, (byte)(minor >> 8), (byte)minor, (byte)(sbyte)(p.Length > 4 ? int.Parse(p[4]) : -59) });
				results.Add(new ScanResult { Rssi = int.Parse(p[3]), ScanRecord = new ScanRecord(frame.ToArray()) });
			}
			if (!BluetoothAdapter.DefaultAdapter.IsEnabled) return;
			// Results arrive only through OnBatchScanResults. With Android's default scan settings
			// they come one by one through OnScanResult, so a callback that overrides only
			// OnScanResult hears nothing here.
			foreach (var callback in BluetoothAdapter.DefaultAdapter.BluetoothLeScanner.Callbacks.ToList()) callback.OnBatchScanResults(results);
		}

		#endregion

		#region screen

		Page CurrentPage()
		{
			Page page = Application?.MainPage;
			while (true)
			{
				if (page is MasterDetailPage md) page = md.Detail;
				else if (page is NavigationPage np && np.CurrentPage != null) page = np.CurrentPage;
				else return page;
			}
		}

		/// The page's elements in screen order, hidden ones left out.
		static IEnumerable<Element> Visible(Element root)
		{
			if (root == null) yield break;
			if (root is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0)) yield break;
			yield return root;
			if (root is ListView) yield break;
			foreach (var child in ((IElementController)root).LogicalChildren.ToList())
				foreach (var e in Visible(child)) yield return e;
		}

		string Render()
		{
			var page = CurrentPage();
			if (page != shown)
			{
				(shown as IPageController)?.SendDisappearing();
				shown = page;
				if (page != null) { page.IsPlatformEnabled = true; ((IPageController)page).SendAppearing(); }
			}
			var sb = new System.Text.StringBuilder();
			if (page == null) return "=== (no page) ===\n";
			var tools = string.Join(" | ", page.ToolbarItems.Select(i => i.Text + (i.IconImageSource is FileImageSource f && !string.IsNullOrEmpty(f.File) ? " (" + f.File + ")" : "")));
			sb.Append($"=== {page.Title} ===" + (tools.Length > 0 ? "   [" + tools + "]" : "") + "\n");
			foreach (var line in Lines(page)) sb.Append("  ").Append(line).Append('\n');
			if (Application.MainPage is MasterDetailPage md && md.IsPresented)
			{
				sb.Append("--- menu ---\n");
				coloured = true;
				foreach (var line in Lines(md.Master)) sb.Append("  ").Append(line).Append('\n');
				coloured = false;
			}
			return sb.ToString();
		}

		/// Lines of an element; the children of a horizontal row or a grid share one line.
		List<string> Lines(Element e)
		{
			var lines = new List<string>();
			if (e is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0)) return lines;
			var own = Text(e);
			if (own != null) lines.Add(own);
			if (e is ListView lv)
			{
				var rows = lv.ItemsSource?.Cast<object>().Count() ?? 0;
				bool wasColoured = coloured;
				coloured = false;
				for (int i = 0; i < rows; i++)
					if (lv.TemplatedItems[i] is ViewCell vc)
					{
						var row = string.Join("  ", Lines(vc.View));
						var colours = Visible(vc.View).OfType<VisualElement>().Select(v => v.BackgroundColor).FirstOrDefault(c => !c.IsDefault);
						var label = Visible(vc.View).OfType<Label>().FirstOrDefault();
						lines.Add("- " + row + (label != null && !label.TextColor.IsDefault ? $"  {{{label.TextColor.ToHex()} on {colours.ToHex()}}}" : ""));
					}
				coloured = wasColoured;
				return lines;
			}
			if (e is ScrollView sv && !scrollViews.TryGetValue(sv, out _))
			{
				scrollViews.Add(sv, null);
				// Scroll requests finish at once, and nothing moves.
				sv.ScrollToRequested += (s, a) => ((IScrollViewController)sv).SendScrollFinished();
			}
			var children = ((IElementController)e).LogicalChildren.SelectMany(Lines).ToList();
			if ((e is StackLayout st && st.Orientation == StackOrientation.Horizontal) || e is Grid)
			{
				if (children.Count > 0) lines.Add(string.Join("  ", children));
			}
			else lines.AddRange(children);
			return lines;
		}

		string Text(Element e)
		{
			switch (e)
			{
				case Label l:
					if (string.IsNullOrEmpty(l.Text)) return null;
					return (l.FontAttributes.HasFlag(FontAttributes.Italic) ? "_" + l.Text + "_" : l.Text)
						+ (coloured && !l.TextColor.IsDefault ? " {" + l.TextColor.ToHex() + "}" : "") + (l.Opacity < 1 ? " (faded)" : "");
				case Button b: return "[ " + b.Text + " ]";
				case Entry en:
					var n = Visible(shown).OfType<Entry>().ToList().IndexOf(en) + 1;
					var shownText = string.IsNullOrEmpty(en.Text) ? "(" + en.Placeholder + ")" : en.IsPassword ? new string('*', en.Text.Length) : en.Text;
					return $"[entry {n}: {shownText}]";
				case Switch s: return $"[switch {Visible(shown).OfType<Switch>().ToList().IndexOf(s) + 1}: {(s.IsToggled ? "on" : "off")}{(s.IsEnabled ? "" : ", disabled")}]";
				case Image img:
					return img.Source is FileImageSource f ? "[image " + f.File + "]" : img.Source != null ? "[image]" : null;
				case BoxView box:
					return "[" + (box.Opacity < 1 ? "□" : "■") + (box.HeightRequest > 0 ? " " + box.HeightRequest + "px" : "") + (box.Color.IsDefault ? box.BackgroundColor.IsDefault ? "" : " " + box.BackgroundColor.ToHex() : " " + box.Color.ToHex()) + "]";
				case ActivityIndicator ai: return ai.IsRunning ? "[busy]" : null;
				case WebView web: return WebLines(web);
			}
			return null;
		}

		string WebLines(WebView web)
		{
			if (!scripts.TryGetValue(web, out var ran))
			{
				scripts.Add(web, ran = new List<string>());
				// Scripts the app evaluates are only recorded for printing and never run.
				web.EvalRequested += (s, a) => ran.Add(a.Script);
			}
			string url = null, text;
			if (web.Source is UrlWebViewSource u) text = "[web " + (url = u.Url) + "]";
			else if (web.Source is HtmlWebViewSource h) text = $"[offline page, base {url = h.BaseUrl}, {h.Html?.Length ?? 0} characters of HTML]";
			else return "[web (empty)]";
			var cookies = url == null ? null : Android.Webkit.CookieManager.Instance.GetCookie(url);
			if (cookies != null) text += "\n  cookies: " + cookies;
			foreach (var script in ran) text += "\n  script: " + script;
			return text;
		}

		#endregion

		#region HTTP calls under way, so a step waits for them

		void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
		{
			if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, (name, a, b) => name.StartsWith("System.Net.Http.HttpRequestOut"));
		}

		void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
		{
			if (e.Key.EndsWith(".Start")) Interlocked.Increment(ref httpInFlight);
			else if (e.Key.EndsWith(".Stop")) { Main.Touch(); Interlocked.Decrement(ref httpInFlight); }
		}

		void IObserver<DiagnosticListener>.OnCompleted() { }
		void IObserver<DiagnosticListener>.OnError(Exception error) { }
		void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
		void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }

		#endregion
	}
}
