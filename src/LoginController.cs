/*
 * Shows a login screen with Facebook and Twitter buttons; either one runs the Mobile Services
 * login for its provider on the AppDelegate's shared client, stores the returned user on that
 * client, then asks the AppDelegate to replace this screen with the tab bar. A failed or cancelled
 * login is caught and its message written to the console, leaving this screen in place. The
 * handlers use the AppDelegate reference fetched in ViewDidLoad.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using Microsoft.WindowsAzure.MobileServices;

namespace LongDriveiOS
{
	public class LoginController : UIViewController
	{
		private AppDelegate app;
		private UIButton btnFacebookLogin;
		private UIButton btnTwitterLogin;

		public LoginController ()
		{

		}

		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			View.BackgroundColor = UIColor.White;

			app = (AppDelegate)UIApplication.SharedApplication.Delegate;
			
			// Create Facebook Login 
			// Rounded type button and set become parent view, set frame and add button text.
			btnFacebookLogin = UIButton.FromType (UIButtonType.RoundedRect); 
			btnFacebookLogin.Frame = new RectangleF (10, 100, View.Frame.Width - 20, 44);
			btnFacebookLogin.SetTitle ("Login w/ Facebook", UIControlState.Normal);
			btnFacebookLogin.TouchUpInside += btnFacebookLogin_TouchUpInside;
			View.Add (btnFacebookLogin);  

			// Create Twitter button
			btnTwitterLogin = UIButton.FromType (UIButtonType.RoundedRect);
			// Placed 22 points below the Facebook button's bottom edge: that button sits at y 100
			// with height 44, so this one starts at y 166.
			btnTwitterLogin.Frame = new RectangleF (10, btnFacebookLogin.Frame.Bottom + 22, View.Frame.Width - 20, 44);
			btnTwitterLogin.SetTitle ("Login w/ Twitter", UIControlState.Normal);
			btnTwitterLogin.TouchUpInside += btnTwitterLogin_TouchUpInside;
			View.Add (btnTwitterLogin);
		}


		private async void btnTwitterLogin_TouchUpInside (object sender, EventArgs e)
		{
			// Use try statement.
			try {
				MobileServiceUser user = await app.client.LoginAsync (this, MobileServiceAuthenticationProvider.Twitter);

				app.client.CurrentUser = user;

				// Move to next page.
				SuccessfulLogin ();
			} catch (Exception ex) {
				Console.WriteLine (ex.Message);
			}
		}
		
		
		async void btnFacebookLogin_TouchUpInside (object sender, EventArgs e)
		{
			// Use try statement.
			try {
				MobileServiceUser user = await app.client.LoginAsync (this, MobileServiceAuthenticationProvider.Facebook);
				app.client.CurrentUser = user;
				SuccessfulLogin ();
			} catch (Exception ex) {
				System.Console.WriteLine (ex.Message);
			}
		}
		
		private void SuccessfulLogin ()
		{
			// Switches screens only when the stored user's id is not empty; otherwise the login
			// screen stays.
			if (app.client.CurrentUser.UserId != string.Empty) {
				app.ChangeLoginControllerToTabBarController ();
			}
		}
	}
}
