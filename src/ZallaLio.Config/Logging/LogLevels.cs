using System;

namespace ZallaLio.Config.Logging
{
	/// <summary>
	/// Options for log levels
	/// </summary>
	public enum LogLevels : int
	{
		#region Normal logging levels

		/// <summary>
		/// This level will log only exceptions
		/// </summary>
		Exception = 1000,
		/// <summary>
		/// This level will log exceptions and errors
		/// </summary>
		Normal = 100,
		
		/// <summary>
		/// This level will log exceptions, errors and detailed information
		/// </summary>
		Detailed = 10,
		
		#endregion Normal logging levels

		#region Debugging levels

		/// <summary>
		/// This level will log exceptions, errors, detailed and light debug information
        /// Light debug info includes only basic info
		/// </summary>
		LightDebug = -10,
		
		/// <summary>
		/// This level will log exceptions, errors, detailed and normal debug information
        /// Normal debug info includes basic and detailed info
		/// </summary>
		NormalDebug = -100,

        /// <summary>
        /// This level will log exceptions, errors, detailed and detailed debug information
        /// Detailed Debug info includes basic, detailed, and verbose detailed info
        /// </summary>
		DetailedDebug = -1000,

		#endregion Debugging levels

		/// <summary>
		/// Always logged, whatever the log's level (activation and licence events)
		/// </summary>
		Forced = 10000
	}	
}
