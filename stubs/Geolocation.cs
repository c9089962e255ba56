// Stand-in for the phone's GPS (Xamarin.Geolocation): it reports the position last set with the text
// host's `location LAT LON` command, as a simulator's custom location does; with none set it fails at
// once, as a phone without a fix does.
using System;
using System.Threading.Tasks;

namespace Xamarin.Geolocation
{
	public class Position
	{
		public double Latitude { get; set; }

		public double Longitude { get; set; }
	}

	public class Geolocator
	{
		internal static Position Current;

		public double DesiredAccuracy { get; set; }

		public Task<Position> GetPositionAsync (int timeout)
		{
			if (Current == null)
				return Task.FromException<Position> (new InvalidOperationException ("No position: the location is off"));
			return Task.FromResult (Current);
		}
	}
}
