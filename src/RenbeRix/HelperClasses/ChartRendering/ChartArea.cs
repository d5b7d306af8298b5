using System.Drawing.Imaging;

using System.Web.UI;

using Nevron.NChartServer;
using Nevron.GraphicsCore;
using Nevron.NChart;

namespace RenbeRix.HelperClasses.ChartRendering
{
	/// <summary>
	/// Area chart
	/// </summary>
	public class ChartArea : ChartBase
	{
		#region class constructor/destructor

        /// <summary>
        /// Initializes a new instance of the ChartArea class
        /// </summary>
        /// <param name="is3D">if the chart is to be 3D</param>
		public ChartArea(bool is3D) : base(is3D)
		{
		}
		
		#endregion
	}
}
