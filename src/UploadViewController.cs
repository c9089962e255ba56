/*
 * Records a drive as two GPS fixes taken by two buttons, then inserts them as one Support.Drive
 * row through the app delegate's client. The first handler stores a fix and a start time, then
 * enables the second button. The second handler stores another fix and an end time, then posts the
 * drive. The handlers pass data to PostDrive only through the position and time fields, so the
 * first point must be taken before the second.
 */
using System;
using System.Drawing;
using MonoTouch.UIKit;
using Xamarin.Geolocation;
using System.Threading.Tasks;

namespace LongDriveiOS
{
    public class UploadViewController : UIViewController
    {
        /// <summary>
        /// Filled by the two button handlers and read by PostDrive to give the starting and ending
        /// coordinates.
        /// </summary>
        Position first, second;
        AppDelegate app;
        UIButton btnFirstPoint, btnSecondPoint;

        /// <summary>
        /// UTC times taken on each tap, before the location request, so they mark the press rather
        /// than when the fix arrived.
        /// </summary>
        DateTime startingTime,
                 endingTime;
     
        public UploadViewController() : base()
        {

        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            View.BackgroundColor = UIColor.White;
            btnFirstPoint = UIButton.FromType(UIButtonType.RoundedRect);
            // On a 320-point-wide view this spans x 10 to 310 at y 100; the second button then
            // sits at y 194 (bottom 144 plus 50).
            btnFirstPoint.Frame = new RectangleF(10, 100, View.Bounds.Width - 20, 44);
            btnFirstPoint.SetTitle("Your Drive", UIControlState.Normal);
            btnFirstPoint.TouchUpInside += btnFirstPoint_TouchUpInside;
            View.Add(btnFirstPoint);

            btnSecondPoint = UIButton.FromType(UIButtonType.RoundedRect);
            btnSecondPoint.Frame = new RectangleF(10, btnFirstPoint.Frame.Bottom + 50, View.Bounds.Width - 20, 44);
            btnSecondPoint.SetTitle("Your Second Shot", UIControlState.Normal);
            btnSecondPoint.TouchUpInside += btnSecondPoint_TouchUpInside;
            View.Add(btnSecondPoint);

            // Cached here because PostDrive needs the delegate's device token and client.
            app = (AppDelegate)UIApplication.SharedApplication.Delegate;
        }


        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
            btnFirstPoint.Enabled = true;
            // Every appearance resets to the starting state, where only the first point can be
            // taken.
            btnSecondPoint.Enabled = false;
        }

       


        async void btnSecondPoint_TouchUpInside(object sender, EventArgs e) {
            try
            {
                btnSecondPoint.Enabled = false;
                endingTime = DateTime.UtcNow;
                var geoLocator = new Geolocator { DesiredAccuracy = 1 };
                // t.Result rethrows a failed or timed-out request inside the continuation, so the
                // await faults and the catch re-enables this button.
                await geoLocator.GetPositionAsync(30000)
                        .ContinueWith((t) => { second = t.Result; }, TaskScheduler.FromCurrentSynchronizationContext());

                // The confirmation shows only once the insert has succeeded; a failed insert
                // reaches the catch below, so the ball position can be sent again.
                await PostDrive();

                var alert = new UIAlertView("Drive", "Your drive has been recorded", null, "Ok",null);
                alert.Show();

                btnFirstPoint.Enabled = true;
                btnSecondPoint.Enabled = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // The first fix and start time are kept, so a retry only repeats the second shot
                // and the post.
                btnSecondPoint.Enabled = true;
            }
        }

        async void btnFirstPoint_TouchUpInside(object sender, EventArgs e) {
            try
            {
                btnFirstPoint.Enabled = false;
                startingTime = DateTime.UtcNow;
                var geoLocator = new Geolocator { DesiredAccuracy = 1 };
                // The second button is enabled inside the continuation on the UI context, and only
                // after t.Result has produced a fix.
                await geoLocator.GetPositionAsync(30000)
                        .ContinueWith((t) => { first = t.Result; btnSecondPoint.Enabled = true; }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                btnFirstPoint.Enabled = true;
            }
        }

        /// <summary>
        /// Copies both fixes, both times and the device token into a row, and rethrows insert
        /// errors after logging them.
        /// </summary>
        async Task PostDrive() {
            var drive = new Support.Drive();
            drive.StartingLat = first.Latitude;
            drive.StartingLon = first.Longitude;
            drive.EndingLat = second.Latitude;
            drive.EndingLon = second.Longitude;
            drive.StartingTime = this.startingTime;
            drive.EndingTime = this.endingTime;
            drive.DeviceToken = app.DeviceToken;

            try
            {
                await app.client.GetTable<Support.Drive>().InsertAsync(drive);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

    }
}
