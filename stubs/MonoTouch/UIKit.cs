// Stand-in for iOS's UIKit (MonoTouch.UIKit), which this machine lacks: a text host in which the app
// runs as on a phone. It prints the visible screen and takes taps and device events from standard
// input (the commands are in the README). Only the types and members that the app calls, and what
// the host needs to run them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.WindowsAzure.MobileServices;
using MonoTouch.Foundation;
using Xamarin.Geolocation;

namespace MonoTouch.UIKit
{
	public class UIApplication
	{
		internal UIWindow KeyWindow;

		public static UIApplication SharedApplication { get; private set; }

		public UIApplicationDelegate Delegate { get; private set; }

		public static void Main (string[] args, string principalClassName, string delegateClassName)
		{
			var type = typeof (UIApplication).Assembly.GetTypes ()
				.First (t => t.GetCustomAttributes<RegisterAttribute> (false).Any (r => r.Name == delegateClassName));
			var previous = SynchronizationContext.Current;
			var mainLoop = new MainLoop ();
			SynchronizationContext.SetSynchronizationContext (mainLoop);
			Geolocator.Current = null;
			MobileServiceClient.Offline = false;
			SharedApplication = new UIApplication { Delegate = (UIApplicationDelegate)Activator.CreateInstance (type) };
			// The app's folder stands for the app bundle, where it finds its images.
			Directory.SetCurrentDirectory (Path.GetDirectoryName (type.Assembly.Location));
			SharedApplication.Delegate.FinishedLaunching (SharedApplication, new NSDictionary ());
			string line;
			do {
				mainLoop.RunQueued ();
				var taps = new Dictionary<string, Action> ();
				Console.WriteLine ("----");
				SharedApplication.KeyWindow.RootViewController.Show (taps);
				line = Console.ReadLine ()?.Trim ();
				if (line != null)
					SharedApplication.Execute (line, taps);
			} while (line != null && line != "quit");
			SynchronizationContext.SetSynchronizationContext (previous);
		}

		void Execute (string line, Dictionary<string, Action> taps)
		{
			var words = line.Split (' ', 2);
			var rest = words.Length > 1 ? words [1] : "";
			Action action;
			if (taps.TryGetValue (line, out action)) {
				action ();
			} else if (words [0] == "location") {
				var degrees = rest.Split (' ');
				Geolocator.Current = rest == "off" ? null : new Position {
					Latitude = double.Parse (degrees [0], CultureInfo.InvariantCulture),
					Longitude = double.Parse (degrees [1], CultureInfo.InvariantCulture)
				};
			} else if (words [0] == "network") {
				MobileServiceClient.Offline = rest == "off";
			} else if (words [0] == "push") {
				var payload = new NSDictionary ();
				if (rest != "")
					payload [new NSString ("inAppMessage")] = new NSString (rest);
				Delegate.ReceivedRemoteNotification (this, payload);
			} else if (line != "" && line != "quit") {
				Console.WriteLine ("not on this screen: " + line);
			}
		}

		public void RegisterForRemoteNotificationTypes (UIRemoteNotificationType types)
		{
			// The push service answers later with a new device token.
			var token = new NSData (RandomNumberGenerator.GetBytes (32));
			// The token is random on every run and registration never fails here, while iOS gets
			// the token from Apple's push service.
			SynchronizationContext.Current.Post (state => Delegate.RegisteredForRemoteNotifications (this, token), null);
		}

		// The app's one thread: posted work (continuations, async handlers) runs here, in turn.
		class MainLoop : SynchronizationContext
		{
			readonly Queue<Action> queue = new Queue<Action> ();

			public override void Post (SendOrPostCallback d, object state)
			{
				queue.Enqueue (() => d (state));
			}

			internal void RunQueued ()
			{
				while (queue.Count > 0)
					queue.Dequeue () ();
			}
		}
	}

	public class UIApplicationDelegate
	{
		public virtual bool FinishedLaunching (UIApplication application, NSDictionary launchOptions)
		{
			return false;
		}

		public virtual void RegisteredForRemoteNotifications (UIApplication application, NSData deviceToken)
		{
		}

		public virtual void ReceivedRemoteNotification (UIApplication application, NSDictionary userInfo)
		{
		}
	}

	[Flags]
	public enum UIRemoteNotificationType
	{
		Badge = 1,
		Sound = 2,
		Alert = 4
	}

	public class UIScreen
	{
		public static UIScreen MainScreen { get; } = new UIScreen ();

		public RectangleF Bounds {
			// In this stub this is always a fixed 320 by 480 rectangle, whatever the device, while
			// iOS reports the size of the actual screen.
			get { return new RectangleF (0, 0, 320, 480); }
		}
	}

	public class UIWindow
	{
		UIViewController root;

		/// <summary>
		/// The frame is ignored here, whereas a UIWindow on iOS takes it as its frame.
		/// </summary>
		public UIWindow (RectangleF frame)
		{
		}

		public UIViewController RootViewController {
			get { return root; }
			set {
				root = value;
				if (UIApplication.SharedApplication.KeyWindow == this)
					root.Appear ();
			}
		}

		public void MakeKeyAndVisible ()
		{
			UIApplication.SharedApplication.KeyWindow = this;
			root.Appear ();
		}
	}

	public class UIViewController
	{
		UIView view;

		public string Title { get; set; }

		public UINavigationItem NavigationItem { get; } = new UINavigationItem ();

		public UIView View {
			get {
				if (view == null) {
					view = CreateView ();
					ViewDidLoad ();
				}
				return view;
			}
		}

		public virtual void ViewDidLoad ()
		{
		}

		public virtual void ViewWillAppear (bool animated)
		{
		}

		public virtual void ViewDidAppear (bool animated)
		{
		}

		public virtual void DidReceiveMemoryWarning ()
		{
		}

		internal virtual UIView CreateView ()
		{
			return new UIView { Frame = UIScreen.MainScreen.Bounds };
		}

		// As on iOS, the view is loaded before the controller is told that it appears.
		internal virtual void Appear ()
		{
			_ = View;
			ViewWillAppear (false);
			ViewDidAppear (false);
		}

		internal virtual void Show (Dictionary<string, Action> taps)
		{
			View.Show (taps);
		}
	}

	public class UINavigationItem
	{
		public UIBarButtonItem LeftBarButtonItem { get; set; }

		public UIBarButtonItem RightBarButtonItem { get; set; }
	}

	public class UINavigationController : UIViewController
	{
		readonly UIViewController root;

		public UINavigationController (UIViewController rootViewController)
		{
			root = rootViewController;
		}

		internal override void Appear ()
		{
			root.Appear ();
		}

		internal override void Show (Dictionary<string, Action> taps)
		{
			var item = root.NavigationItem;
			var bar = new [] { item.LeftBarButtonItem?.Show (taps), root.Title, item.RightBarButtonItem?.Show (taps) };
			if (bar.Any (part => part != null))
				Console.WriteLine (string.Join ("  ", bar.Where (part => part != null)));
			root.Show (taps);
		}
	}

	public class UITabBarController : UIViewController
	{
		UIViewController[] controllers;
		int selected;

		public UITabBar TabBar { get; } = new UITabBar ();

		public UIViewController[] ViewControllers {
			get { return controllers; }
			set {
				controllers = value;
				// The items are new objects with no title or image, not each controller's own tab
				// bar item as on iOS.
				TabBar.Items = value.Select (controller => new UITabBarItem ()).ToArray ();
			}
		}

		internal override void Appear ()
		{
			controllers [selected].Appear ();
		}

		internal override void Show (Dictionary<string, Action> taps)
		{
			for (int i = 0; i < controllers.Length; i++) {
				int index = i;
				// Another tab appears when it is selected; the selected one stays as it is.
				taps ["tab " + controllers [i].Title] = () => {
					if (index != selected) {
						selected = index;
						Appear ();
					}
				};
			}
			Console.WriteLine ("tabs: " + string.Join (" | ", controllers.Select ((c, i) => i == selected ? c.Title + "*" : c.Title)));
			controllers [selected].Show (taps);
		}
	}

	public class UITabBar
	{
		public UITabBarItem[] Items { get; internal set; }
	}

	public class UITabBarItem
	{
		public UIImage Image { get; set; }
	}

	public class UIImage
	{
		// As on iOS: null where there is no such file.
		public static UIImage FromFile (string filename)
		{
			return File.Exists (filename) ? new UIImage () : null;
		}
	}

	public class UIColor
	{
		public static UIColor White { get; } = new UIColor ();
	}

	public class UIView
	{
		readonly List<UIView> subviews = new List<UIView> ();

		public RectangleF Frame { get; set; }

		public RectangleF Bounds {
			get { return new RectangleF (PointF.Empty, Frame.Size); }
		}

		public UIColor BackgroundColor { get; set; }

		public void Add (UIView view)
		{
			subviews.Add (view);
		}

		internal virtual void Show (Dictionary<string, Action> taps)
		{
			foreach (var view in subviews)
				view.Show (taps);
		}
	}

	public class UILabel : UIView
	{
		public string Text { get; set; }
	}

	public enum UIButtonType
	{
		RoundedRect
	}

	public enum UIControlState
	{
		Normal
	}

	public class UIButton : UIView
	{
		string title;

		public bool Enabled { get; set; } = true;

		public event EventHandler TouchUpInside;

		public static UIButton FromType (UIButtonType type)
		{
			// The type is ignored and a plain button comes back, where UIKit builds a button of
			// the given type.
			return new UIButton ();
		}

		/// <summary>
		/// One title serves every state here because the state argument is ignored, while UIKit
		/// keeps a title for each control state.
		/// </summary>
		public void SetTitle (string title, UIControlState forState)
		{
			this.title = title;
		}

		internal override void Show (Dictionary<string, Action> taps)
		{
			Console.WriteLine (Enabled ? "[{0}]" : "[{0}] (disabled)", title);
			// A disabled button ignores the tap, as on iOS.
			taps ["tap " + title] = () => {
				if (Enabled)
					TouchUpInside?.Invoke (this, EventArgs.Empty);
			};
		}
	}

	public enum UIBarButtonItemStyle
	{
		Plain
	}

	public class UIBarButtonItem
	{
		public string Title { get; set; }

		public UIBarButtonItemStyle Style { get; set; }

		public event EventHandler Clicked;

		internal string Show (Dictionary<string, Action> taps)
		{
			taps ["tap " + Title] = () => Clicked?.Invoke (this, EventArgs.Empty);
			return "[" + Title + "]";
		}
	}

	public class UITableViewController : UIViewController
	{
		public UITableView TableView {
			get { return (UITableView)View; }
		}

		public virtual int RowsInSection (UITableView tableview, int section)
		{
			return 0;
		}

		public virtual UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
		{
			return null;
		}

		internal override UIView CreateView ()
		{
			return new UITableView (this) { Frame = UIScreen.MainScreen.Bounds };
		}
	}

	public class UITableView : UIView
	{
		readonly UITableViewController source;
		readonly List<UITableViewCell> cells = new List<UITableViewCell> ();

		internal UITableView (UITableViewController source)
		{
			this.source = source;
		}

		// The host shows every row, so no cell scrolls off to be kept for reuse.
		public UITableViewCell DequeueReusableCell (string identifier)
		{
			return null;
		}

		public void ReloadData ()
		{
			cells.Clear ();
			for (int row = 0; row < source.RowsInSection (this, 0); row++)
				cells.Add (source.GetCell (this, new NSIndexPath (row)));
		}

		internal override void Show (Dictionary<string, Action> taps)
		{
			foreach (var cell in cells)
				Console.WriteLine ("{0} | {1}", cell.TextLabel.Text, cell.DetailTextLabel.Text);
		}
	}

	public enum UITableViewCellStyle
	{
		Subtitle
	}

	public class UITableViewCell : UIView
	{
		public UITableViewCell (UITableViewCellStyle style, string reuseIdentifier)
		{
		}

		public UILabel TextLabel { get; } = new UILabel ();

		public UILabel DetailTextLabel { get; } = new UILabel ();
	}

	public class UIAlertView
	{
		readonly string title, message, cancelButtonTitle;

		/// <summary>
		/// The delegate and the other button titles are dropped in this stub, so Show prints only
		/// the cancel button and no tap reaches a delegate. iOS shows every button and reports the
		/// tapped one to the delegate.
		/// </summary>
		public UIAlertView (string title, string message, object del, string cancelButtonTitle, params string[] otherButtons)
		{
			this.title = title;
			this.message = message;
			this.cancelButtonTitle = cancelButtonTitle;
		}

		public void Show ()
		{
			Console.WriteLine ("alert: {0} | {1} | [{2}]", title, message, cancelButtonTitle);
		}
	}
}
