/*
 * Holds a country code, country name and region as public strings, set by the three-argument
 * constructor and read either directly or through the three getters.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore.GeoIP
{
	public class Region
	{
		// ctor
		public Region(){
		}
		
		// ctor
		public Region(String countryCode, String countryName, String region){
			this.countryCode = countryCode;
			this.countryName = countryName;
			this.region      = region;
		}
		
		//Get country code
		public String getcountryCode(){
			return countryCode;
		}
		
		//Get country name
		public String getcountryName(){
			return countryName;
		}
		
		//Get region
		public String getregion(){
			return region;
		}
		
		public String countryCode;
		public String countryName;
		public String region;
	}
}
