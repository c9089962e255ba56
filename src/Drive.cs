using System;

namespace Support
{
	// One recorded drive: where the tee and the ball were (degrees) and when.
	public class Drive
	{
		public double StartingLat { get; set; }
		public double StartingLon { get; set; }
		public double EndingLat { get; set; }
		public double EndingLon { get; set; }
		public DateTime StartingTime { get; set; }
		public DateTime EndingTime { get; set; }
		public string DeviceToken { get; set; }

		// Metres from the tee to the ball along the Earth's surface (haversine, mean radius).
		public double Distance {
			get {
				const double EarthRadius = 6371000, Radians = Math.PI / 180;
				double dLat = (EndingLat - StartingLat) * Radians, dLon = (EndingLon - StartingLon) * Radians;
				double a = Math.Pow (Math.Sin (dLat / 2), 2)
					+ Math.Cos (StartingLat * Radians) * Math.Cos (EndingLat * Radians) * Math.Pow (Math.Sin (dLon / 2), 2);
				return 2 * EarthRadius * Math.Asin (Math.Sqrt (a));
			}
		}
	}
}
