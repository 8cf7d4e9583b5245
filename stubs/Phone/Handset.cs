// The stand-in phone: it runs a Forms application on its main loop, does what a renderer would
// (marks pages as shown, sends Start and Appearing/Disappearing, shows alerts), prints the visible
// page as text and takes typed touches. It knows nothing of the app it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
	public sealed class Handset : IDisposable
	{
		readonly MainLoop loop = new MainLoop ();
		readonly List<AlertArguments> dialogs = new List<AlertArguments> ();
		readonly List<(ListView list, object item, int index)> rows = new List<(ListView, object, int)> ();
		readonly List<(string name, View view)> targets = new List<(string, View)> ();
		List<Page> shown = new List<Page> ();
		Application app;

		public const string Help = "commands: tap N | tap TEXT | type TEXT | slide N | menu | back | yes | no | ok | wait S | notification | network on|off | quit";

		Handset ()
		{
			var platform = new FormsPlatform (loop);
			Device.PlatformServices = platform;
			// The idiom is fixed as Phone, whereas a real Android head picks Tablet on wide
			// screens.
			Device.SetIdiom (TargetIdiom.Phone);
			DependencyService.RegisterSingleton<ISystemResourcesProvider> (platform);
			loop.AfterWork = Sync;
			loop.Invoke (() => {
				MessagingCenter.Subscribe<Page, AlertArguments> (this, Page.AlertSignalName, (page, alert) => {
					if (RootOf (page) == app)
						dialogs.Add (alert);
				});
				return true;
			});
		}

		/// <summary>Starts the app that the head creates, as the phone does when its icon is tapped.</summary>
		public static Handset Start (Func<Application> launch)
		{
			var handset = new Handset ();
			handset.Launch (launch);
			return handset;
		}

		void Launch (Func<Application> launch)
		{
			loop.Invoke (() => {
				dialogs.Clear ();
				shown.Clear ();
				app = launch ();
				app.SendStart ();
				Sync ();
				return true;
			});
		}

		public Application App => app;

		/// <summary>Runs code on the phone's main thread, as a platform head's code would run.</summary>
		public T OnMainThread<T> (Func<T> function) => loop.Invoke (function);

		/// <summary>Prints the screen, then reads commands until quit or the end of input.</summary>
		public void RunInteractive (TextReader input)
		{
			loop.Settle (TimeSpan.FromSeconds (1), TimeSpan.FromSeconds (10));
			DeviceServices.Print (Help);
			DeviceServices.Print (Screen ());
			string line;
			while ((line = input.ReadLine ()) != null && line.Trim () != "quit") {
				if (line.Trim ().Length == 0)
					continue;
				DeviceServices.Print ("> " + line.Trim ());
				DeviceServices.Print (Do (line));
			}
		}

		/// <summary>Carries out one command, waits for the app to settle and gives the screen.</summary>
		public string Do (string command)
		{
			command = command.Trim ();
			var verb = command.Split (' ') [0];
			var argument = command.Substring (verb.Length).Trim ();
			if (verb == "wait") {
				Thread.Sleep (TimeSpan.FromSeconds (double.Parse (argument, System.Globalization.CultureInfo.InvariantCulture)));
			} else if (verb == "notification") {
				if (DeviceServices.NowPlaying == null || DeviceServices.NotificationTapped == null)
					DeviceServices.Print ("[phone] no notification to tap");
				else
					Launch (DeviceServices.NotificationTapped);
			} else {
				var said = loop.Invoke (() => Touch (verb, argument));
				if (said != null)
					DeviceServices.Print ("[phone] " + said);
			}
			loop.Settle (TimeSpan.FromMilliseconds (400), TimeSpan.FromSeconds (10));
			return Screen ();
		}

		/// <summary>Waits until the screen shows the text, and gives it; throws with the screen after the time.</summary>
		public string WaitFor (string text, double seconds = 20)
		{
			var end = DateTime.UtcNow.AddSeconds (seconds);
			string screen;
			while (!(screen = Screen ()).Contains (text)) {
				if (DateTime.UtcNow > end)
					throw new TimeoutException ("\"" + text + "\" did not show; the screen:\n" + screen);
				Thread.Sleep (100);
			}
			return screen;
		}

		string Touch (string verb, string argument)
		{
			Render ();
			var flyout = Pages (app.MainPage).OfType<FlyoutPage> ().FirstOrDefault ();
			switch (verb) {
			case "tap":
				if (dialogs.Count > 0)
					return "answer the dialog first";
				if (int.TryParse (argument, out var number)) {
					if (number < 1 || number > rows.Count)
						return "no row " + number;
					var row = rows [number - 1];
					row.list.NotifyRowTapped (row.index, null);
					return null;
				}
				var target = targets.FirstOrDefault (t => string.Equals (t.name, argument, StringComparison.OrdinalIgnoreCase));
				if (target.view == null)
					target = targets.FirstOrDefault (t => t.name.IndexOf (argument, StringComparison.OrdinalIgnoreCase) >= 0);
				if (target.view == null)
					return "nothing to tap named " + argument;
				// Clicks the button even when it is disabled, whereas a real button gets no
				// touches then.
				if (target.view is Button button)
					((IButtonController) button).SendClicked ();
				for (Element e = target.view; e is View view; e = e.Parent) {
					var taps = view.GestureRecognizers.OfType<TapGestureRecognizer> ().ToList ();
					foreach (var tap in taps)
						tap.SendTapped (view);
					if (taps.Count > 0)
						break;
				}
				return null;
			case "type":
				var search = targets.Select (t => t.view).OfType<SearchBar> ().FirstOrDefault ();
				if (search == null)
					return "no search bar";
				search.Text = argument;
				return null;
			case "slide":
				var slider = targets.Select (t => t.view).OfType<Slider> ().FirstOrDefault ();
				if (slider == null)
					return "no slider";
				foreach (var tap in slider.GestureRecognizers.OfType<TapGestureRecognizer> ())
					tap.SendTapped (slider);
				// The value is set at once after the tap gestures, and no drag-started or
				// drag-completed events are sent as a real slider's touch would send them.
				slider.Value = double.Parse (argument, System.Globalization.CultureInfo.InvariantCulture);
				return null;
			case "menu":
				if (flyout == null)
					return "no menu";
				flyout.IsPresented = true;
				return null;
			case "back":
				if (flyout != null && flyout.IsPresented) {
					flyout.IsPresented = false;
					return null;
				}
				var navigation = Pages (app.MainPage).OfType<NavigationPage> ().LastOrDefault (n => n.StackDepth > 1);
				if (navigation == null)
					return "nothing to go back to";
				navigation.PopAsync ();
				return null;
			case "yes":
			case "no":
			case "ok":
				if (dialogs.Count == 0)
					return "no dialog";
				var dialog = dialogs [0];
				dialogs.RemoveAt (0);
				dialog.SetResult (verb != "no" && dialog.Accept != null);
				return null;
			case "network":
				Settings.Connected = argument != "off";
				return "network " + (Settings.Connected ? "on" : "off");
			default:
				return Help;
			}
		}

		static Element RootOf (Element element)
		{
			while (element.Parent != null)
				element = element.Parent;
			return element;
		}

		/// <summary>The pages on screen, outermost first.</summary>
		static List<Page> Pages (Page page)
		{
			var pages = new List<Page> ();
			while (page != null) {
				pages.Add (page);
				if (page is FlyoutPage flyout)
					page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
				else if (page is NavigationPage navigation)
					page = navigation.CurrentPage;
				else
					page = null;
			}
			return pages;
		}

		/// <summary>What a renderer does: shows the pages and tells them when they appear and go.</summary>
		void Sync ()
		{
			// Pages on screen are marked enabled and get Appearing and Disappearing, but no
			// renderer is made and no layout or measure pass is run.
			if (app?.MainPage == null)
				return;
			var now = Pages (app.MainPage);
			foreach (var page in now) {
				page.IsPlatformEnabled = true;
				if (page is FlyoutPage flyout)
					flyout.Flyout.IsPlatformEnabled = true;
			}
			var gone = shown.Except (now).Reverse ().ToList ();
			var come = now.Except (shown).ToList ();
			shown = now;
			foreach (var page in gone)
				page.SendDisappearing ();
			foreach (var page in come)
				page.SendAppearing ();
		}

		public string Screen () => loop.Invoke (Render);

		string Render ()
		{
			rows.Clear ();
			targets.Clear ();
			var text = new StringBuilder ();
			if (app?.MainPage == null)
				return "(blank screen)";
			var page = Pages (app.MainPage).Last ();
			text.AppendLine ("== " + page.Title + " ==");
			if (page.IsBusy)
				text.AppendLine ("[busy]");
			if (page is ContentPage content)
				foreach (var line in Lines (content.Content))
					text.AppendLine (line);
			foreach (var dialog in dialogs.Take (1))
				text.AppendLine ("[dialog] " + dialog.Title + ": " + dialog.Message + " [" + string.Join (" / ", new [] { dialog.Accept, dialog.Cancel }.Where (s => s != null)) + "]");
			return text.ToString ().TrimEnd ();
		}

		List<string> Lines (Element element)
		{
			var lines = new List<string> ();
			if (element == null || (element is VisualElement visual && !visual.IsVisible))
				return lines;
			void Target (string name, View view)
			{
				if (!string.IsNullOrEmpty (name))
					targets.Add ((name, view));
			}
			switch (element) {
			case Label label:
				if (!string.IsNullOrEmpty (label.Text))
					lines.Add (label.Text);
				Target (label.Text, label);
				break;
			case Button button:
				var name = string.IsNullOrEmpty (button.Text) ? ImageName (button.ImageSource) : button.Text;
				lines.Add ("[button " + name + "]");
				Target (name, button);
				break;
			case Image image:
				var file = ImageName (image.Source);
				if (file.Length > 0)
					lines.Add ("[image " + file + "]");
				Target (file, image);
				break;
			case SearchBar search:
				lines.Add ("[search: " + search.Text + "]");
				Target ("search", search);
				break;
			case Slider slider:
				lines.Add ("[slider " + slider.Value.ToString ("0") + " of " + slider.Maximum.ToString ("0") + "]");
				Target ("slider", slider);
				break;
			case ActivityIndicator indicator:
				if (indicator.IsRunning)
					lines.Add ("[working...]");
				break;
			case ListView list:
				if (list.IsRefreshing)
					lines.Add ("[refreshing]");
				var index = 0;
				foreach (var item in (list.ItemsSource as IEnumerable) ?? new object [0]) {
					var cell = list.ItemTemplate?.CreateContent () as Cell;
					string row;
					if (cell == null) {
						row = item?.ToString ();
					} else {
						cell.BindingContext = item;
						row = cell is TextCell textCell ? textCell.Text : string.Join (" | ", Lines ((cell as ViewCell)?.View).Where (l => l.Length > 0));
					}
					rows.Add ((list, item, index++));
					lines.Add (rows.Count + ". " + row);
				}
				break;
			case Layout<View> layout:
				var inner = layout.Children.SelectMany (Lines).ToList ();
				if (layout is StackLayout stack && stack.Orientation == StackOrientation.Horizontal && inner.Count > 0)
					lines.Add (string.Join ("  ", inner));
				else
					lines.AddRange (inner);
				break;
			case ContentView contentView:
				lines.AddRange (Lines (contentView.Content));
				break;
			case ScrollView scroll:
				lines.AddRange (Lines (scroll.Content));
				break;
			default:
				lines.Add ("[" + element.GetType ().Name + "]");
				break;
			}
			return lines;
		}

		static string ImageName (ImageSource source)
		{
			switch (source) {
			case FileImageSource file:
				return file.File ?? "";
			case UriImageSource uri:
				return uri.Uri?.Segments.LastOrDefault () ?? "";
			case null:
				return "";
			default:
				return source.GetType ().Name;
			}
		}

		public void Dispose ()
		{
			loop.Invoke (() => {
				MessagingCenter.Unsubscribe<Page, AlertArguments> (this, Page.AlertSignalName);
				return true;
			});
			loop.Stop ();
		}
	}
}
