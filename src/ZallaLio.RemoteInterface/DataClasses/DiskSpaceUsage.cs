/*
 * A serializable size figure with a name and an optional maximum; adding two instances with +
 * yields a new instance that holds only the summed size.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Summary description for DiskSpaceUsage.
	/// </summary>
	[Serializable()]
	public class DiskSpaceUsage
	{
		//				 ______________________________________________________________
		//	 _______________________________________________ METHODS AND FIELDS: -- CONSTRUCTORS
		// ‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾

        public DiskSpaceUsage()
        {
           
        }
        
        /// <summary>
        /// Leaves maxDiskSpace at its default of 0.
        /// </summary>
        public DiskSpaceUsage(string name,long diskSpace)
		{
			this.name = name;
			this.diskSpace = diskSpace;
		}

		public DiskSpaceUsage(string name,long diskSpace, long maxDiskSpace)
		{
			this.name = name;
			this.diskSpace = diskSpace;
            this.maxDiskSpace = maxDiskSpace;
		}

		//				 ______________________________________________________________
		//	 _______________________________________________ METHODS AND FIELDS: -- PUBLIC FIELDS
		// ‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾

		public string name = "";
		public long diskSpace = 0;
        public long maxDiskSpace = 0;
		
		//				 ______________________________________________________________
		//	 _______________________________________________ METHODS AND FIELDS: -- OPERATORS
		// ‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾

		public static DiskSpaceUsage operator + (DiskSpaceUsage a,DiskSpaceUsage b)
		{
			// Only diskSpace is added, and both names and both maxDiskSpace values are dropped.
			// For 300 + 200 the result is named "sum" with diskSpace 500 and maxDiskSpace 0. A
			// null operand throws NullReferenceException.
			return new DiskSpaceUsage("sum", a.diskSpace + b.diskSpace);
		}

		public string Name { get { return name; } set { name = value; } }
		public long DiskSpace { get { return diskSpace; } set { diskSpace = value; } }
		public long MaxDiskSpace { get { return maxDiskSpace; } set { maxDiskSpace = value; } }
	}
}
