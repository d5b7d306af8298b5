using System;

namespace TcpServerLib
{
	#region Delegates

    /// <summary>
	/// Represents a method to handle error events.
	/// </summary>
	public delegate void ErrorHandler(Exception ex);

    /// <summary>
    /// Represents a method to handle stat report:
    /// </summary>
    /// <param name="total">the total number of bytes reported (for bandwidth stats), 
    ///                              the total number of bad commands reported (for bad command stats),
    ///                              the total number of terminations (for termination stats).</param>
    public delegate void TcpSessionStatReportDelegate(long total);
	#endregion
}
