using System;
namespace ZallaLio.RemoteInterface.DataClasses {
				//================================//
				// Description of Class: DriveData //
				//================================//
	[Serializable]
	public class DriveData {
					//===================== //
					// Declare Public Fields //
					//===================== //
			public long totalspace;
			/// <summary>
			/// No unit is fixed here; totalspace and freespace must be filled in the same unit to
			/// be compared.
			/// </summary>
			public long freespace;
			/// <summary>
			/// Starts empty so a drive with no letter serializes as "" instead of null.
			/// </summary>
			public string letter = "";
				//====================== //
				// End of Public Fields //
				//====================== //
	}
}
