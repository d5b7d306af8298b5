namespace RenbeRix.HelperClasses.Weather
{
	/// <summary>
	/// Represents a latitude longitude pair
	/// </summary>
	public class LatitudeLongitude
	{
		/// <summary>
		/// Latitude
		/// </summary>
		public decimal Lat;
		/// <summary>
		/// Longitude
		/// </summary>
		public decimal Long;
	}
}
