/*
 * Holds one address with the priority and description to apply to it, each as a public field with
 * a property wrapper.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Container for holding detailed information about a global priority override.
	/// </summary>
	[Serializable()]
	public class PriorityOverride
	{
		#region Contructors
		
		/// <summary>
		/// Keeps the defaults: empty address and description, and priority 5.
		/// </summary>
		public PriorityOverride() { }

		public PriorityOverride(string address, int priority, string description)
		{
			this.address = address;
			this.priority = priority;
			this.description = description;
		}
		#endregion
		#region Members

		public string address = "";
		/// <summary>
		/// Neither the constructor nor the setter checks the range of priority.
		/// </summary>
		public int priority = 5;
		public string description = "";
		#endregion

		public string Address { get { return address; } set { address = value; } }
		public int Priority { get { return priority; } set { priority = value; } }
		public string Description { get { return description; } set { description = value; } }
	}
}
