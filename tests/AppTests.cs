/*
 * Runs the whole app end to end: each test feeds text commands to the app's entry point through a
 * redirected console, then checks what the text host printed, the AppDelegate left in
 * UIApplication.SharedApplication and the drives in that delegate's Drive table. Run puts the real
 * console back even when the app throws. RunSignedIn adds a sign-in and the switch to the Your
 * Drive tab before the given commands. Screens splits the output on the host's "----" separator,
 * so the last screen is the one drawn after the final command. App and StoredDrives read whatever
 * the most recent Run left behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MonoTouch.UIKit;
using Support;
using Xunit;

// The tests share the console that the app reads and prints to.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace LongDriveiOS.Tests
{
	public class AppTests
	{
		// Starts the app through its entry point, types the commands, and returns all it printed.
		static string Run (params string[] commands)
		{
			var input = Console.In;
			var output = Console.Out;
			var printed = new StringWriter ();
			Console.SetIn (new StringReader (string.Join ("\n", commands)));
			Console.SetOut (printed);
			try {
				// Main reads commands until the input runs out, so this call returns after the
				// last one; an exception thrown inside the app comes out wrapped in a
				// TargetInvocationException.
				typeof (Application).Assembly.EntryPoint.Invoke (null, new object[] { new string[0] });
			} finally {
				Console.SetIn (input);
				Console.SetOut (output);
			}
			return printed.ToString ();
		}

		// The same, after signing in and opening the "Your Drive" tab.
		static string RunSignedIn (params string[] commands)
		{
			return Run (new [] { "tap Login w/ Twitter", "tab Your Drive" }.Concat (commands).ToArray ());
		}

		// Each screen that the host printed, as its lines.
		static string[][] Screens (string output)
		{
			// The first part is whatever was printed before the first screen; trimming drops
			// indentation and any carriage return, so Contains can match whole lines.
			return output.Split ("----").Select (screen => screen.Split ('\n').Select (line => line.Trim ()).ToArray ()).ToArray ();
		}

		static string[] LastScreen (string output)
		{
			return Screens (output).Last ();
		}

		static AppDelegate App {
			get { return (AppDelegate)UIApplication.SharedApplication.Delegate; }
		}

		static Drive[] StoredDrives ()
		{
			return App.client.GetTable<Drive> ().OrderByDescending (drive => drive.Distance).ToListAsync ().Result.ToArray ();
		}

		[Fact]
		public void StartShowsTheSignInScreen ()
		{
			var screen = LastScreen (Run ());
			Assert.Contains ("[Login w/ Facebook]", screen);
			Assert.Contains ("[Login w/ Twitter]", screen);
		}

		[Fact]
		public void PushShowsItsMessageAndTheDeviceTokenIsKept ()
		{
			var output = Run ("push You lead", "push");
			// Only the push with text raises an alert; a bare push sends an empty payload.
			Assert.Single (Regex.Matches (output, "alert:"));
			Assert.Contains ("alert: Got push notification | You lead", output);
			// The stored token must be 32 bytes of hex in eight space-separated groups, with no
			// angle brackets.
			Assert.Matches ("^[0-9a-f]{8}( [0-9a-f]{8}){7}$", App.DeviceToken);
		}

		[Theory]
		[InlineData ("Facebook")]
		[InlineData ("Twitter")]
		public void SignInLeadsToTheTabs (string provider)
		{
			var screen = LastScreen (Run ("tap Login w/ " + provider));
			Assert.Contains ("tabs: Dashboard* | Your Drive", screen);
			Assert.DoesNotContain ("[Login w/ " + provider + "]", screen);
		}

		[Fact]
		public void TwoTapsRecordADrive ()
		{
			var before = DateTime.UtcNow;
			var output = RunSignedIn ("location 51.5 -0.1", "tap Your Drive", "location 51.5018 -0.1", "tap Your Second Shot");
			Assert.Contains ("alert: Drive | Your drive has been recorded | [Ok]", output);
			Assert.Contains ("[Your Second Shot] (disabled)", LastScreen (output));
			var drive = Assert.Single (StoredDrives ());
			Assert.Equal ((51.5, -0.1, 51.5018, -0.1), (drive.StartingLat, drive.StartingLon, drive.EndingLat, drive.EndingLon));
			Assert.InRange (drive.StartingTime, before, drive.EndingTime);
			Assert.InRange (drive.EndingTime, drive.StartingTime, DateTime.UtcNow);
			Assert.NotNull (drive.DeviceToken);
			Assert.Equal (App.DeviceToken, drive.DeviceToken);
			// 0.0018 degrees of latitude is 6371000 × 0.0018 × π/180 ≈ 200.2 m.
			Assert.InRange (drive.Distance, 199, 201);
		}

		[Fact]
		public void AFailedLookupOrInsertEnablesTheTappedButtonAgain ()
		{
			var screen = LastScreen (RunSignedIn ("location off", "tap Your Drive"));
			Assert.Contains ("[Your Drive]", screen);
			Assert.Contains ("[Your Second Shot] (disabled)", screen);

			var output = RunSignedIn ("location 51.5 -0.1", "tap Your Drive", "location off", "tap Your Second Shot");
			Assert.Contains ("[Your Second Shot]", LastScreen (output));
			Assert.DoesNotContain ("alert:", output);
			Assert.Empty (StoredDrives ());

			// A failed insert is not confirmed, and the ball position can be sent again.
			output = RunSignedIn ("location 51.5 -0.1", "tap Your Drive", "network off", "tap Your Second Shot", "network on", "tap Your Second Shot");
			// [^2] is the screen after "network on", which still shows the state that the failed
			// insert left.
			Assert.Contains ("[Your Second Shot]", Screens (output) [^2]);
			Assert.Single (Regex.Matches (output, "alert: Drive"));
			Assert.Single (StoredDrives ());
		}

		[Fact]
		public void DistanceIsTheGreatCircleInMetres ()
		{
			// A quarter turn on the equator is π/2 × 6371000 ≈ 10007543.4 m. At 60° latitude, one
			// degree of longitude is about 55597.5 m along the parallel, but the great circle is
			// shorter at 55596.9 m.
			Assert.Equal (10007543.4, new Drive { EndingLon = 90 }.Distance, 1);
			Assert.Equal (55596.9, new Drive { StartingLat = 60, EndingLat = 60, EndingLon = 1 }.Distance, 1);
		}

		[Fact]
		public void TheScoreboardShowsTheLongestDrivesFirstTwentyAPage ()
		{
			var commands = new List<string> ();
			for (int i = 1; i <= 21; i++)
				commands.AddRange (new [] { "location 51.5 -0.1", "tap Your Drive", $"location 51.5{i:D3} -0.1", "tap Your Second Shot" });
			// The second "< Previous" is tapped on page one, so the page stays there; the last
			// five screens follow these five taps.
			commands.AddRange (new [] { "tab Dashboard", "tap Next >", "tap < Previous", "tap < Previous", "tap Next >" });
			var screens = Screens (RunSignedIn (commands.ToArray ()));
			var pages = screens.Skip (screens.Length - 5).Select (screen => screen.Where (line => line.Contains (" yards | ")).ToArray ()).ToArray ();
			var first = pages [0];
			Assert.Equal (20, first.Length);
			Assert.Equal ("255 yards", first [0].Split (" | ") [0]);
			// Index 3 is the fourth-longest drive, number 18, and its row shows that drive's start
			// time.
			var tee = StoredDrives () [3].StartingTime;
			Assert.Equal ("218 yards | " + tee.ToShortDateString () + " " + tee.ToShortTimeString (), first [3]);
			Assert.Equal ("24 yards", first [19].Split (" | ") [0]);
			var yards = first.Select (row => int.Parse (row.Split (' ') [0])).ToArray ();
			Assert.Equal (yards.OrderByDescending (y => y), yards);
			Assert.Equal ("12 yards", Assert.Single (pages [1]).Split (" | ") [0]);
			Assert.Equal (first, pages [2]);
			Assert.Equal (first, pages [3]);
			Assert.Equal (pages [1], pages [4]);
		}
	}
}
