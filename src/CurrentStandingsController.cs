using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using Microsoft.WindowsAzure.MobileServices;
using Support;

namespace LongDriveiOS
{
	/// <summary>
	/// Shows drives from longest to shortest, one page of PageSize rows starting at startingPoint.
	/// </summary>
	public class CurrentStandingsController : UITableViewController
	{
		private List<Drive> listedDrives;
		private AppDelegate app;
		private UIBarButtonItem previous;
		private UIBarButtonItem next;
		private int startingPoint = 0;
		private int PageSize = 20;
		private string cellIdentifier = "DriveCell";

		public CurrentStandingsController ()
		{
			// Relies on the delegate having created the client in FinishedLaunching.
			app = (AppDelegate)UIApplication.SharedApplication.Delegate;
			listedDrives = new List<Drive> ();
		}

		public override void DidReceiveMemoryWarning ()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning ();
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			Title = "Scoreboard";

			// Instantiate my button view.
			previous = new UIBarButtonItem ();
			previous.Title = "< Previous";
			previous.Style = UIBarButtonItemStyle.Plain;
			previous.Clicked += previous_Clicked;

			NavigationItem.LeftBarButtonItem = previous;

			next = new UIBarButtonItem ();
			next.Title = "Next >";
			next.Style = UIBarButtonItemStyle.Plain;
			next.Clicked += next_Clicked;

			NavigationItem.RightBarButtonItem = next;

		}


		public async override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);

			// Reloads each time the view appears, so coming back to the tab refreshes the current
			// page.
			await DisplayDriveInfo ();

		}

		// This is an async method so we await the query for the drive records.
		// Because the method is accessed so much, we need to do some error handling,
		private async Task DisplayDriveInfo ()
		{
			// Failures are only logged; listedDrives and the table keep the previous page.
			try {
				// Get the table.
				var driveTable = app.client.GetTable<Drive> ();

				// Instantiate separate object for ordering and paging.
				var request = driveTable
					               .OrderByDescending (drive => drive.Distance)
					               .Skip (startingPoint)
					               .Take (PageSize);

				// Execute the query and wait for it to finish.
				listedDrives = await request.ToListAsync ();

				// Repopulate table.
				TableView.ReloadData ();

			} catch (Exception ex) {
				Console.WriteLine (ex.Message);
			}
		}

		async void next_Clicked (object sender, EventArgs e)
		{
			// A page that is not full is the last one.
			if (listedDrives.Count < PageSize) {
				return;
			}
			startingPoint = startingPoint + PageSize;
			await DisplayDriveInfo ();
		}

		async void previous_Clicked (object sender, EventArgs e)
		{
			startingPoint = startingPoint - PageSize;
			// Previous on the first page clamps to zero and reloads page one.
			if (startingPoint < 0) {
				startingPoint = 0;
			}
			await DisplayDriveInfo ();
		}

		public override void ViewDidAppear (bool animated)
		{
			base.ViewDidAppear (animated);
		}

		// Row display. Implementers should *always* try to reuse cells by setting each cell's ReuseIdentifier and querying for available reusable cells with DequeueReusableCell.
		// Cell gets reused by TableView, so we need to check that this is not a required new one. If nil it means we have to create a new cell. Either way cell gets updated with the new data.
		// DequeueReusableCell is define in UITableView.
		public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
		{
			// Reuble the cell if exists (first time round must allocate new one).
			var cell = TableView.DequeueReusableCell (cellIdentifier);
			if (cell == null) {
				// Must create a new cell.
				cell = new UITableViewCell (UITableViewCellStyle.Subtitle, cellIdentifier);
			}

			// Populate the cell with the data.
			// Need to convert metres to yards. These values are stored as metres in the Azure Mobile Service.
			int yards = Convert.ToInt32 (listedDrives [indexPath.Row].Distance * 1.09);
			cell.TextLabel.Text = String.Format ("{0:D} yards", yards);

			var date = listedDrives [indexPath.Row].StartingTime.ToShortDateString ();
			var time = listedDrives [indexPath.Row].StartingTime.ToShortTimeString ();

			cell.DetailTextLabel.Text = String.Format ("{0} {1}", date, time);

			return cell;
		}

		public override int RowsInSection (UITableView tableview, int section)
		{
			// The row count is the size of the current page, so GetCell indexes stay inside
			// listedDrives.
			return listedDrives.Count;
		}
	}
}
