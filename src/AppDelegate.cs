using System;
using System.Linq;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System.Diagnostics;
using Microsoft.WindowsAzure.MobileServices;


namespace LongDriveiOS
{
	// The UIApplicationDelegate for the application. This class is responsible for launching the
	// User Interface of the application, as well as listening (and optionally responding) to application events from iOS.
	[Register ("AppDelegate")]
	public class AppDelegate : UIApplicationDelegate
	{
		/// <summary>
		/// The mobile service client is built from this address and key at launch.
		/// </summary>
		private const string applicationURL = @"https://golf-drives.example/";
		private const string applicationKey = @"YOUR_APPLICATION_KEY";

		/// <summary>
		/// The controllers reach this client through the shared delegate, so it must exist before
		/// any of them queries or logs in.
		/// </summary>
		public MobileServiceClient client;
		public MobileServiceUser user;

		private UIWindow window;

		private LoginController login;
		private UITabBarController tbc;

		/// <summary>
		/// Stays null until iOS reports a token, which may come after launch or never.
		/// </summary>
		private string deviceTokenValue;
		public string DeviceToken
		{
			get { return deviceTokenValue; }
			set { deviceTokenValue = value; }
		}

		public override bool FinishedLaunching (UIApplication app, NSDictionary options)
		{
			// Need permission from the user to be able to receive notifications.
			UIRemoteNotificationType notificationTypes = UIRemoteNotificationType.Alert | 
				UIRemoteNotificationType.Badge | 
				UIRemoteNotificationType.Sound;
			// The result arrives later through RegisteredForRemoteNotifications, not from this
			// call.
			UIApplication.SharedApplication.RegisterForRemoteNotificationTypes (notificationTypes);

			client = new MobileServiceClient (applicationURL, applicationKey);

			window = new UIWindow (UIScreen.MainScreen.Bounds);

			login = new LoginController ();
			window.RootViewController = new UINavigationController (login);

			window.MakeKeyAndVisible (); // This makes the window visible.

			CurrentPlatform.Init (); // So we can send push notifications.

			return true;
		}


		/// <summary>
		/// LoginController calls this after a login; the tab bar replaces the login screen as root.
		/// </summary>
		internal void ChangeLoginControllerToTabBarController ()
		{
			// Login Successful.
			tbc = new UITabBarController ();

			var scoreboard = new CurrentStandingsController ();
			var upload = new UploadViewController ();

			var standingsPage = new UINavigationController (scoreboard);
			var uploadPage = new UINavigationController (upload);

			// The tab bar items follow this order, so the icon indexes below must change with it.
			tbc.ViewControllers = new UIViewController[] { standingsPage, uploadPage};
			standingsPage.Title = "Dashboard";
			uploadPage.Title = "Your Drive";

			// Add icons to the tabs.
			tbc.TabBar.Items [0].Image = UIImage.FromFile ("./images/dashboard.png");
			tbc.TabBar.Items [1].Image = UIImage.FromFile ("./images/drive.png");


			// With the root replaced, there is no way back to the login screen.
			window.RootViewController = tbc;
		}

		// Called when the app has been registered to receive push notifications.
		public override void RegisteredForRemoteNotifications (UIApplication application, NSData deviceToken)
		{
			// The device token is returned to the App. So it is a notification token. This is the Device ID visible in iOS to Azure.
			var token = deviceToken.Description;
			// If the token is valid, process it
			if (!string.IsNullOrWhiteSpace (token)) {
				// Trim strips only the ends, so a description like "<ab12 cd34>" becomes "ab12
				// cd34" with the inner space kept.
				token = token.Trim ('<');
				token = token.Trim ('>');
			}
			
			// A blank token is stored unchanged.
			DeviceToken = token;
			
			//Note: For simplicity, leave the token in the app and register after authentication
		}

		//
		// Called when a notification arrives while the app is running
		// ReceivedRemoteNotification is how we respond to push notifications.
		//
		public override void ReceivedRemoteNotification (UIApplication application, NSDictionary userInfo)
		{
			Debug.WriteLine (userInfo.ToString ());

			//Show an alert with the inAppMessage portion of our payload
			NSObject inAppMessage;
			// Only payloads with an inAppMessage key show an alert; the rest are only logged.
			var success = userInfo.TryGetValue (new NSString ("inAppMessage"), out inAppMessage);
			if (success) {
				var alert = new UIAlertView ("Got push notification", inAppMessage.ToString (), null, "OK", null);
				alert.Show ();
			}
		}
	}
}
