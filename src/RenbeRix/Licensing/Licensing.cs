using System;

using EvbeDex.Licensing;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Licensing
{
	/// <summary>
	/// Licensing class specfic to the ZallaLio application
	/// </summary>
	public class Licensing
	{

		#region public/private properties & variables
		/// <summary>
		/// Cached license, filled on the first read of ProductLicense and cleared when the
		/// activation key changes.
		/// </summary>
		private static EvbeDex.Licensing.License _instance = null;

        /// <summary>
        /// This is the RapidSpellWeb-specific license key.
        /// </summary>
		public const string RAPIDSPELL_LICENSE_KEY = "YOUR_RAPIDSPELL_LICENSE_KEY";
		
		#endregion
		
		#region Constructor
		public Licensing()
		{

		}
		#endregion
		/// <summary>
		/// Method returns indication of whether license key is Free key
		/// </summary>
		/// <returns>True if key is free key, false otherwise</returns>
		public static bool IsFreeKey(string key){
			// A key counts as free if it matches FreeKey or the second literal; comparison is
			// exact and case-sensitive.
			return key==FreeKey||key=="B443CF-1D8038-DB4408-9AB0DE-00A1A4-B3C63A";
		}


		#region Functionality Indicators





		/// <summary>
		/// Property returns the functionality level of the current license
		/// </summary>
		public static FunctionalityKeyType Functionality
		{
			get
			{
				try
				{
					// Only "ENT" after upper-casing and trimming maps to Enterprise; any other
					// value, including an empty one, yields Professional.
					switch (ProductLicense.FunctionalityKey.ToUpper().Trim())
					{
						case "ENT":
							return FunctionalityKeyType.Enterprise;
						default:
							return FunctionalityKeyType.Professional;
					}
				}
				catch
				{
					// Any exception while reading the license, such as a null functionality key or
					// a failed remote call, falls back to Professional.
					return FunctionalityKeyType.Professional;
				}
			}	
		}

		#endregion

        #region public and private properties

		public const string FreeKey = "7F1AA3-60508A-8B4926-B57AC5-FC9434-FD2F63";

		/// <summary>
        /// This makes getting information about the license from the core server code available to the web interface, to do things
        /// such as display license information on Account Settings/License page
        /// </summary>
        public static License ProductLicense
        {
        	get
        	{
				// Not locked, so two first requests at once may each fetch the license; the last
				// assignment wins.
				if(_instance == null)
				{
					//we want to do these all in one swoop on the first call to the property so we aren't
					//doing 5 remote calls everytime we want to check the license to see what to show
					LicenseData LD = RemoteServers.GetLicenseInfo();

					_instance = new License(LD.activationString);
					_instance.LicenseKey = LD.licenseKey;
					_instance.MachineName = LD.machineName;
					_instance.MasterProductName = LD.masterProductName;
					// Product name and version are both taken from the master values; the license
					// data supplies no separate ones.
					_instance.ProductName = LD.masterProductName;
					_instance.MasterVersion = LD.masterProductVersion;
					_instance.ProductVersion = LD.masterProductVersion;
					// All three user limits share userLicenses, and both site limits share
					// domainLicenses.
					_instance.MaxUsers = LD.userLicenses;
					_instance.MaxUsersPerServer = LD.userLicenses;
					_instance.UserLicenses = LD.userLicenses;
					_instance.MaxSites = LD.domainLicenses;
					_instance.SiteLicenses = LD.domainLicenses;
				}
        		return _instance;
        	}
        }

    	/// <summary>
    	/// Property to get and set the current license key
    	/// </summary>
    	public static string CurrentLicenseKey
    	{
    		get
    		{
				// Unlike ProductLicense, this reads the server on every call rather than the
				// cache.
				LicenseData LD = RemoteServers.GetLicenseInfo();
				return LD.licenseKey;
    		}
    		set
    		{
				// Setting the license key leaves the cached license in place, so ProductLicense
				// keeps its old values until the activation key is set.
				RemoteServers.SetLicenseKey(value);
    		}
    	}

    	/// <summary>
    	/// Property to get and set the current activation key
    	/// </summary>
    	public static string CurrentActivationKey
    	{
    		get
    		{
				LicenseData LD = RemoteServers.GetLicenseInfo();
				return LD.activationString;
    		}
    		set
    		{
				RemoteServers.SetActivationKey(value);
				// Drops the cache so the next ProductLicense read fetches the new activation data.
				_instance=null;
    		}
    	}

		#endregion
	}

	/// <summary>
	/// Enumeration for functionality key types which determines features used in ZallaLio.
	/// </summary>
	public enum FunctionalityKeyType : int
	{
		/// <summary>
		/// Indicates that the Functionality key is 'PRO'
		/// </summary>
		Professional		= 1,
		/// <summary>
		/// Indicates that the Functionality Key is 'ENT'.
		/// </summary>
		Enterprise			= 2
	}


}
