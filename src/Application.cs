/*
 * Starts the iOS app, naming AppDelegate as the delegate class by its registered name.
 */
using MonoTouch.Foundation;
using MonoTouch.UIKit;

using Microsoft.WindowsAzure.MobileServices;

namespace LongDriveiOS
{
	public class Application
	{
		static void Main (string[] args)
		{
			UIApplication.Main (args,null, "AppDelegate");
		}
	}
}
