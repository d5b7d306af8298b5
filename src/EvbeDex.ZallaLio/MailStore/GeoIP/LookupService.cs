using System;
using System.IO;
using System.Net;


namespace EvbeDex.ZallaLio.MailStore.GeoIP
{
	/**
	 * Provides the methods to look up an IP address in the GeoIP
	 * database and to get information about the current database. When you
	 * have created a LookupService you can call its methods many times. This
	 * avoids opening the database many times.
	 *
	 * There are two modes available. Standard mode is the default.
	 * <ul>
	 * <li>In Standard mode, the database is not cached in memory so each query
	 * results in an access to the file system. This mode uses the least amount
	 * of memory and is fairly quick unless you are on a very busy web server.
	 * <li>In Memory Cache mode the whole database is loaded into memory when
	 * the service is created.
	 * </ul>
	 * The Memory Cache mode does not update when the underlying
	 * database file is changed.
	 */
	public class LookupService
	{
		private FileStream file                   = null;
		private DatabaseInfo databaseInfo;
		private int[]        databaseSegments;
		private int          recordLength;
		private int          dboptions;
		private byte[]       dbbuffer;

		static Country UNKNOWN_COUNTRY   = new Country("--", "N/A");
		static int     COUNTRY_BEGIN     = 16776960;
		static int     STRUCTURE_INFO_MAX_SIZE = 20;
		static int     DATABASE_INFO_MAX_SIZE  = 100;
		static int     FULL_RECORD_LENGTH      = 100;
		static int     SEGMENT_RECORD_LENGTH   = 3;
		static int     STANDARD_RECORD_LENGTH  = 3;
		static int     ORG_RECORD_LENGTH       = 4;
		static int     MAX_RECORD_LENGTH       = 4;
		static int     MAX_ORG_RECORD_LENGTH   = 1000;
		static int     FIPS_RANGE        = 360;
		static int     STATE_BEGIN_REV0  = 16700000;
		static int     STATE_BEGIN_REV1  = 16000000;
		static int 	   US_OFFSET         = 1;
		static int 	   CANADA_OFFSET     = 677;
		static int 	   WORLD_OFFSET      = 1353;

		public static int GEOIP_STANDARD        = 0;
		public static int GEOIP_MEMORY_CACHE    = 1;
		public static int GEOIP_UNKNOWN_SPEED   = 0;
		public static int GEOIP_DIALUP_SPEED    = 1;
		public static int GEOIP_CABLEDSL_SPEED  = 2;
		public static int GEOIP_CORPORATE_SPEED = 3;


		public static string CountryNameFromCode(string countryCode)
		{
			string country = "N/A";
			
			int id = Array.IndexOf(global::ZallaLio.Config.Geo.CountryCode.countryCodes, countryCode);
			if (id != -1)
			{
				country = global::ZallaLio.Config.Geo.CountryCode.countryNames[id];
			}
			return country;
		}

		private byte databaseType = Convert.ToByte(DatabaseInfo.COUNTRY_EDITION);

		/**
		 * Constructor
		 *
		 * @param databaseFile String representation of the database file.
		 * @param options Database options. Current options are GEOIP_STANDARD (read database from disk)
		 * 				and GEOIP_MEMORY_CACHE (cache the database in memory)
		 */
		public LookupService(string databaseFile, int options)
		{
			try
			{
				file      = new FileStream(databaseFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				dboptions = options;
				init();
			}
			catch
			{
				Console.Write("cannot open file " + databaseFile + "\n");
			}
		}

		/**
		 * Constructor
		 *
		 * @param databaseFile String representation of the database file.
		 */
		public LookupService(string databaseFile) : this(databaseFile, GEOIP_STANDARD)
		{
		}


		private void init()
		{
			int i;
			int j;
			byte [] delim           = new byte[3];
			byte [] buf             = new byte [SEGMENT_RECORD_LENGTH];

			databaseType   = (byte)DatabaseInfo.COUNTRY_EDITION;
			recordLength   = STANDARD_RECORD_LENGTH;
			file.Seek(-3L, SeekOrigin.End);

			for (i = 0; i < STRUCTURE_INFO_MAX_SIZE; i++)
			{
				file.Read(delim,0,3);
				if ((delim[0] == 255) && (delim[1] == 255) && (delim[2] == 255))
				{
					databaseType = (byte)Convert.ToByte(file.ReadByte());
					if(databaseType >= 106)
					{
						databaseType -= 105;
					}
					if(databaseType==DatabaseInfo.REGION_EDITION_REV0)
					{
						databaseSegments = new int[1];
						databaseSegments[0] = STATE_BEGIN_REV0;
						
						recordLength = STANDARD_RECORD_LENGTH;
						break;
					}
					else if(databaseType==DatabaseInfo.REGION_EDITION_REV1)
					{
						databaseSegments = new int[1];
						databaseSegments[0] = STATE_BEGIN_REV1;
						
						recordLength = STANDARD_RECORD_LENGTH;
						break;
					}
					else if((databaseType==DatabaseInfo.CITY_EDITION_REV0)||
						(databaseType==DatabaseInfo.CITY_EDITION_REV1)||
						(databaseType==DatabaseInfo.ORG_EDITION)||
						(databaseType==DatabaseInfo.ISP_EDITION)||
						(databaseType==DatabaseInfo.ASNUM_EDITION))
					{
						databaseSegments = new int[1];
						databaseSegments[0] = 0;

						if((databaseType==DatabaseInfo.CITY_EDITION_REV0)||
							(databaseType==DatabaseInfo.CITY_EDITION_REV1))
						{
							recordLength = STANDARD_RECORD_LENGTH;
						}
						else
						{
							recordLength = ORG_RECORD_LENGTH;
						}

						file.Read(buf, 0, SEGMENT_RECORD_LENGTH);
						for (j = 0; j < SEGMENT_RECORD_LENGTH; j++)
						{
							databaseSegments[0] += (unsignedByteToInt(buf[j])<<(j * 8));
						}
						break;
					}
					else
					{
						break;
					}
				}
				else
				{
					file.Seek( -4, SeekOrigin.Current );
				}
			}

			if ((databaseType == DatabaseInfo.COUNTRY_EDITION) | (databaseType == DatabaseInfo.PROXY_EDITION) | (databaseType == DatabaseInfo.NETSPEED_EDITION))
			{
				databaseSegments = new int[1];
				databaseSegments[0] = COUNTRY_BEGIN;
				recordLength = STANDARD_RECORD_LENGTH;
			}


			if ((dboptions & GEOIP_MEMORY_CACHE) == 1)
			{
				int l = (int)file.Length;
				dbbuffer = new byte[l];
				// load database into memory
				file.Seek(0, SeekOrigin.Begin);
				file.Read(dbbuffer, 0, l);
			}
		}


		/**
		 * Closes the database
		 */
		public void close()
		{
			try
			{
				file.Close();
				file = null;
			}
			catch
			{
				// do nothing
			}
		}

		/**
		 * Returns the country the IP address is in.
		 *
		 * @param ipAddress IP address as an IPAddress
		 * @return the country the IP address is from. Unknown country is represented
		 * as country code "--" and name "N/A"
		 */
		public Country getCountry(System.Net.IPAddress ipAddress)
		{
			return getCountry(bytestoLong(ipAddress.GetAddressBytes()));
		}

		/**
		 * Returns the country the IP address is in.
		 *
		 * @param ipAddress String version of an IPv4 address, e.g. "64.0.0.1"
		 * @return the country the IP address is from. Unknown country is represented
		 * as country code "--" and name "N/A"
		 */
		public Country getCountry(string ipAddress)
		{
			System.Net.IPAddress addr;

			try
			{
				addr = IPAddress.Parse(ipAddress);
			}
			catch (Exception e)
			{
				Console.Write(e.Message);
				return UNKNOWN_COUNTRY;
			}

			return getCountry(bytestoLong(addr.GetAddressBytes()));
		}

		/**
		 * Gets the country index from a numerical IP address
		 *
		 * @param ipAddress the long representation of the IP address
		 * @return the country the IP address is from. Unknown country is represented
		 * as country code "--" and name "N/A"
		 */
		public Country getCountry(long ipAddress)
		{
			if (file == null)
			{
				throw new Exception("Database has been closed.");
			}
			int ret = SeekCountry(ipAddress) - COUNTRY_BEGIN;
			if (ret == 0)
			{
				return UNKNOWN_COUNTRY;
			}
			else
			{
				return new Country(global::ZallaLio.Config.Geo.CountryCode.countryCodes[ret], global::ZallaLio.Config.Geo.CountryCode.countryNames[ret]);
			}
		}

		/**
		 * 
		 * Returns the record offset of the IP address relative to the first database segment.
		 *
		 * @param ipAddress String version of an IPv4 address in the format "x.x.x.x"
		 * @return int specifying the record offset.
		 */
		public int getID(string ipAddress) 
		{
			System.Net.IPAddress addr;

			try
			{
				addr = IPAddress.Parse(ipAddress);
			}
			catch (Exception e)
			{
				Console.Write(e.Message);
				return 0;
			}

			return getID(bytestoLong(addr.GetAddressBytes()));
		}

		/**
		 * 
		 * Returns the record offset of the IP address relative to the first database segment.
		 *
		 * @param ipAddress IP address as an IPAddress.
		 * @return int specifying the record offset.
		 */
		public int getID(System.Net.IPAddress ipAddress) 
		{
			return getID(bytestoLong(ipAddress.GetAddressBytes()));
		}


		/**
		 * 
		 * Returns the record offset of the IP address relative to the first database segment.
		 *
		 * @param ipAddress long representation of the IP address
		 * @return int specifying the record offset.
		 */
		public int getID(long ipAddress) 
		{
			if (file == null)
			{
				throw new Exception("Database has been closed.");
			}

			int ret = SeekCountry(ipAddress) - databaseSegments[0];
			return ret;
		}

		/**
		 * Method to get database info from the GeoIP Database.
		 *
		 * @return DatabaseInfo
		 */
		public DatabaseInfo getDatabaseInfo()
		{
			if (databaseInfo != null)
			{
				return databaseInfo;
			}
			try
			{
				bool hasStructureInfo = false;
				byte [] delim = new byte[3];
				// advance to part of file where database info is stored
				file.Seek(-3, SeekOrigin.End);
				for( int i = 0; i < STRUCTURE_INFO_MAX_SIZE; i++) 
				{
					file.Read(delim,0,3);
					if ((delim[0] == 255) &&  (delim[1] == 255) && (delim[2] == 255)) 
					{
						hasStructureInfo = true;
						break;
					}
					file.Seek( -4, SeekOrigin.Current );
				}
				if (hasStructureInfo) 
				{
					file.Seek(-3, SeekOrigin.Current);
				}
				else 
				{
					// no structure info, must be pre Sep 2002 database, go back to end.
					file.Seek(-3, SeekOrigin.End);
				}
				for(int i = 0; i < DATABASE_INFO_MAX_SIZE; i++) 
				{
					file.Read(delim,0,3);
					if ( delim[0] == 0 && delim[1] == 0 && delim[2] == 0 ) 
					{
						byte [] buffer = new byte[i];
						char [] dbinfo = new char[i];

						file.Read(buffer, 0, i);
						for(int j = 0; j < i; j++) 
						{
							dbinfo[j] = Convert.ToChar(buffer[j]);
						}
						databaseInfo = new DatabaseInfo(new String(dbinfo));

						return databaseInfo;
					}
					file.Seek( -4, SeekOrigin.Current );
				}
			}
			catch(Exception e)// Catch errors
			{
				Console.Write(e.Message);
			}
			return (new DatabaseInfo(""));
		}


		/**
		 * Returns information about the area the IP address is in. The
		 * area is a range of IP address for which the location information
		 * is the same. Returns an empty Region if the database file does not
		 * match region information.
		 *
		 * @param ipAddress System.Net.IPAddress object with IP address to
		 *                  lookup in it's byte representation e.g
		 *                  {64,0,0,1} for the IP address 64.0.0.1
		 * @return a Region object containing the country code,
		 *         two letter region code, and the country name
		 *         for the IP address.
		 */
		public Region getRegion(System.Net.IPAddress ipAddress)
		{
			return getRegion(bytestoLong(ipAddress.GetAddressBytes()));
		}


		/**
		 * Returns information about the area the IP address is in. The
		 * area is a range of IP address for which the location information
		 * is the same. Returns an empty Region if the database file does not
		 * match region information, and null if the address cannot be parsed.
		 *
		 * @param ipAddress String version of an IPv4 address, e.g. "64.0.0.1"
		 * @return a Region object containing the country code,
		 *         two letter region code, and the country name
		 *         for the IP address.
		 */
		public Region getRegion(string str)
		{
			System.Net.IPAddress addr;

			try
			{
				addr = IPAddress.Parse(str);
			}
			catch (Exception e)
			{
				Console.Write(e.Message);
				return null;
			}

			return getRegion(bytestoLong(addr.GetAddressBytes()));
		}


		/**
		 * Returns information about the area the IP address is in. The
		 * area is a range of IP address for which the location information
		 * is the same. Returns an empty Region if the database file does not
		 * match region information.
		 *
		 * @param ipnum Long representation of IP address.
		 * @return a Region object containing the country code,
		 *         two letter region code, and the country name
		 *         for the IP address.
		 */

		public Region getRegion(long ipnum) {
			Region record = new Region();
			int seek_region = 0;

			if (databaseType == DatabaseInfo.REGION_EDITION_REV0) {
				/* This is both the offset and
				* the region code (region code is +1, 'A' becomes 'B', 'B' -> 'C') 
				*/
				seek_region = SeekCountry(ipnum) - STATE_BEGIN_REV0;
				char [] dchar = new char[2];
				if(seek_region >=1000) 
				{
					record.countryCode = "US";
					record.countryName = "United States";
					dchar[0] = (char)(((seek_region - 1000) / 26) + 65);
					dchar[1] = (char)(((seek_region - 1000) % 26) + 65);
					record.region = new String(dchar);
				}
				else 
				{
					record.countryCode = global::ZallaLio.Config.Geo.CountryCode.countryCodes[seek_region];
					record.countryName = global::ZallaLio.Config.Geo.CountryCode.countryNames[seek_region];
					record.region = "";            
				}
			}
			else if (databaseType == DatabaseInfo.REGION_EDITION_REV1) {
				seek_region = SeekCountry(ipnum) - STATE_BEGIN_REV1;
				char [] dchar = new char[2];
				if(seek_region < US_OFFSET) {
					record.countryCode = "";
					record.countryName = "";
					record.region = "";
				} else if(seek_region < CANADA_OFFSET) {
					record.countryCode = "US";
					record.countryName = "United States";
					dchar[0] = (char)(((seek_region - US_OFFSET) / 26) + 65);
					dchar[1] = (char)(((seek_region - US_OFFSET) % 26) + 65);
					record.region = new String(dchar);
				} else if(seek_region < WORLD_OFFSET) {
					record.countryCode = "CA";
					record.countryName = "Canada";
					dchar[0] = (char)(((seek_region - CANADA_OFFSET) / 26) + 65);
					dchar[1] = (char)(((seek_region - CANADA_OFFSET) % 26) + 65);
					record.region = new String(dchar);
				} else {
					record.countryCode = global::ZallaLio.Config.Geo.CountryCode.countryCodes[(seek_region - WORLD_OFFSET) / FIPS_RANGE];
					record.countryName = global::ZallaLio.Config.Geo.CountryCode.countryNames[(seek_region - WORLD_OFFSET) / FIPS_RANGE];
					record.region = "";
				}
			}
			return record;
		}


		/**
		 * Returns the Location object for the given IP address.
		 *
		 * @param System.Net.IPAddress IP address as System.Net.IPAddress object
		 * @return Location object or null if not found
		 */
		public Location getLocation(System.Net.IPAddress addr)
		{
			return getLocation(bytestoLong(addr.GetAddressBytes()));
		}

		/**
		 * Returns the Location object for the given IP address.
		 *
		 * @param ipAddress String version of an IPv4 address
		 * @return Location object or null if not found
		 */
		public Location getLocation(string str)
		{
			System.Net.IPAddress addr;

			try
			{
				addr = IPAddress.Parse(str);
			}
			catch (Exception e)
			{
				Console.Write(e.Message);
				return null;
			}

			return getLocation(bytestoLong(addr.GetAddressBytes()));
		}

		/**
		 * Returns the Location object for the given IP address.
		 *
		 * @param ipnum IP address as a long
		 * @return Location object or null if not found
		 */
		public Location getLocation(long ipnum) 
		{
			int seek_org;
			int record_pointer;

			byte [] record_buf = new byte[FULL_RECORD_LENGTH];
			char [] record_cha = new char[FULL_RECORD_LENGTH];
			int record_buf_offset = 0;
			Location record = new Location();
			int str_length =0;
			double latitude = 0;
			double longitude = 0;

			try 
			{
				seek_org = SeekCountry(ipnum);
				if (seek_org == databaseSegments[0]) {
					return null;
				}

				record_pointer = seek_org + (2 * recordLength - 1) * databaseSegments[0];

				if ((dboptions & GEOIP_MEMORY_CACHE) == 1)
				{
					// read from memory
					for (int i = 0; i < FULL_RECORD_LENGTH; i++)
					{
						record_buf[i] = dbbuffer[i + record_pointer];
					}
				}
				else 
				{
					// read from disk
					file.Seek(record_pointer, SeekOrigin.Begin);
					file.Read(record_buf,0,FULL_RECORD_LENGTH);
				}

				for(int i = 0; i < FULL_RECORD_LENGTH; i++) {
					record_cha[i] = Convert.ToChar(record_buf[i]);
				}

				// get country
				record.countryCode = global::ZallaLio.Config.Geo.CountryCode.countryCodes[unsignedByteToInt(record_buf[0])];
				record.countryName = global::ZallaLio.Config.Geo.CountryCode.countryNames[unsignedByteToInt(record_buf[0])];
				record_buf_offset++;

				/* get region */
				while(record_buf[record_buf_offset+str_length] != '\0')
					str_length++;
				if(str_length > 0) 
				{
					record.region = new String(record_cha,record_buf_offset, str_length);
				}
				record_buf_offset += str_length + 1;
				str_length = 0;

				/* get city */
				while(record_buf[record_buf_offset+str_length] != '\0')
					str_length++;
				if( str_length > 0 ) 
				{
					record.city = new String(record_cha, record_buf_offset, str_length);
				}
				record_buf_offset += str_length + 1;
				str_length = 0;

				/* get the postal code */
				while(record_buf[record_buf_offset+str_length] != '\0')
					str_length++;
				if( str_length > 0 ) 
				{
					record.postalCode = new String(record_cha, record_buf_offset, str_length);
				}
				record_buf_offset += str_length + 1;

				/* get the latitude */
				int j;
				for( j = 0; j < 3; j++ ) 
				{
					latitude += (unsignedByteToInt(record_buf[record_buf_offset+j])<<(j*8));
				}
				record.latitude = (float)latitude/10000 - 180;
				record_buf_offset += 3;

				/* get the longitude */
				for( j = 0; j < 3; j++ ) 
				{
					longitude += (unsignedByteToInt(record_buf[record_buf_offset+j])<<(j*8));
				}
				record.longitude = (float)longitude/10000 - 180;

				record.dma_code = 0;
				record.area_code = 0;

				int metroareacombo;
				if(databaseType == DatabaseInfo.CITY_EDITION_REV1) 
				{
					/* get the DMA/MSA area code for USA only*/
					metroareacombo = 0;
					if(record.countryCode == "US") 
					{
						record_buf_offset += 3;
						for ( j = 0; j < 3; j++ ) 
						{
							metroareacombo += (unsignedByteToInt(record_buf[record_buf_offset+j])<<(j*8));
						}
						record.dma_code = (int)(metroareacombo/1000);
						record.area_code = metroareacombo%1000;
					}
				}


			} 
			catch 
			{
				Console.Write("IO Exception while seting up segments");
			}

			return record;
		}

		/**
		 * Returns the name of the internet service provider.
		 *. 
		 * Requires the GeoIP ISP or Org database. This is
		 * the same as the getOrg function.
		 *
		 */
		public string getOrg(System.Net.IPAddress addr)
		{
			return getOrg(bytestoLong(addr.GetAddressBytes()));
		}


		/**
		 * Returns the name of the internet service provider.
		 *. 
		 * Requires the GeoIP ISP or Org database. This is
		 * the same as the getOrg function.
		 *
		 */
		public string getOrg(string str)
		{
			System.Net.IPAddress addr;

			try
			{
				addr = IPAddress.Parse(str);
			}
			catch (Exception e)
			{
				Console.Write(e.Message);
				return null;
			}

			return getOrg(bytestoLong(addr.GetAddressBytes()));
		}


		/**
		 * Returns the organization name for the given IP address
		 *
		 * @param ipnum the long version of an IPv4 address
		 * @return name of organization associated with the given IP address
		 */
		public string getOrg(long ipnum) 
		{
			int seek_org;
			int record_pointer;

			int str_length = 0;

			byte [] buf = new byte[MAX_ORG_RECORD_LENGTH];
			char [] buf2 = new char[MAX_ORG_RECORD_LENGTH];
			try 
			{
				seek_org = SeekCountry(ipnum);
				if (seek_org == databaseSegments[0])
				{
					return null;
				}

				record_pointer = seek_org + (2 * recordLength - 1) * databaseSegments[0];

				if ((dboptions & GEOIP_MEMORY_CACHE) == 1) 
				{
					// read from memory
					for (int i = 0; i < MAX_ORG_RECORD_LENGTH; i++)
					{
						buf[i] = dbbuffer[i + record_pointer];
					}
				} 
				else 
				{
					// read from disk
					file.Seek(record_pointer, SeekOrigin.Begin);
					file.Read(buf, 0, MAX_ORG_RECORD_LENGTH);
				}

				while (buf[str_length] != '\0')
				{
					buf2[str_length] = Convert.ToChar(buf[str_length]);
					str_length++; 
				}
				buf2[str_length] = '\0';
				string toString = new String(buf2, 0, str_length);
				return toString;

			} 
			catch 
			{
				Console.Write("IO Exception");
				return null;
			}

		}


		/**
		 * returns database offset of country for the given IP address
		 *
		 * @param long representation of IP address
		 * @returns int offset to database.
		 */
		private int SeekCountry(long ipAddress)
		{
			// array for two record pointers
			byte [] buf = new byte[2 * MAX_RECORD_LENGTH];
			int[] x     = new int [2];
			int offset  = 0;


			for (int depth = 31; depth >= 0; depth--) 
			{
				try 
				{
					if ((dboptions & GEOIP_MEMORY_CACHE) == 1) 
					{
						// read from memory
						for (int i = 0; i < 2*MAX_RECORD_LENGTH; i++) 
						{
							buf[i] = dbbuffer[i + 2 * recordLength * offset];
						}
					} 
					else 
					{
						// read from disk
						file.Seek(2 * recordLength * offset, SeekOrigin.Begin);
						file.Read(buf, 0, 2 * MAX_RECORD_LENGTH);
					}
				} 
				catch 
				{
					Console.Write("IO Exception");
				}

				// using up to the first three bytes of the array
				// unwrapping a byte into an integer i.e.
				// val      = b3 b2 b1 b0
				// x[0]     = (0  0  0  b2 << 16)
				// x[0]     = x[0] + (0  0  0  b1 << 8)
				// x[0]     = x[0] + (0  0  0  b0)
				for(int i=0; i < 2; ++i) 
				{
					x[i] = 0;
					for (int j = 0; j < (int)recordLength; j++) 
					{
						int y = buf[(i * (int) recordLength) + j];
						if (y < 0) 
						{
							y+= 256;
						}
						x[i] += (y<<(j*8));
					}
				}

				// Find in x which side was searched and assign the value of the other side
				// to offset for the next search: simulates 
				// if (ipnum & (1 << depth)) {	offset = rec[1];	} else {	offset = rec[0];	}
				// "AND" the ip address with the "depth power of two"
				if ((ipAddress & (1 << depth)) > 0) 
				{
					if ( x[1] >= databaseSegments[0] ) 						
					{
						return x[1];
					}
					offset = x[1];
				} 
				else 
				{
					if ( x[0] >= databaseSegments[0] ) 						
					{
						return x[0];
					}
					offset = x[0];
				} 
			}
			Console.Write("Error Seeking country while Seeking " + ipAddress);
			return 0;
		}

		/**
		 * Reverses the byte order of the low 32 bits of the given value.
		 */
		private static long swapbytes(long ipAddress) 
		{
			return ( (ipAddress & 0xFF) << 24) | ( (ipAddress >> 8 & 0xFF) << 16) | ( (ipAddress >> 16 & 0xFF) << 8) | (ipAddress >> 24 & 0xFF);
		}


		private static long bytestoLong(byte [] address) 
		{
			long j;
			long retID = 0;
			for (int i = 0; i < 4; i++) 
			{
				j = address[i];
				if(j<0)
					j = j + 256;
				retID+=(j<<((3-i)*8));
			}
		
			return retID;
		}


		private static int unsignedByteToInt(byte b)
		{
			return (int)b & 0xFF;
		}
	}
}
