using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
				
namespace ZallaLio.Config.AutoClean
{
	/// <summary>
	/// An individual auto clean setting
	/// </summary>
	[Serializable]
	public sealed class AutoCleanSetting
	{
	    /// <summary>
	    /// Nothing shown writes or reads this dictionary, so it is not part of the XML round trip.
	    /// </summary>
	    public Dictionary<string, int> LastDateCheck = new Dictionary<string, int>();
        
        /// <summary>
		/// The name of the folder to clean
		/// </summary>
		public string FolderName = "";
		
		/// <summary>
		/// The age (in days) of the folder to clean things out
		/// </summary>
		public int ThresholdDays = 30;
		
		/// <summary>
		/// A setting of the process threshold of the auto clean (in MB)
		/// </summary>
		public int ProcessThresholdMB {
			get { 
				return processThresholdMB; 
			}
			set {
				processThresholdMB = value;
				// Resetting the cached byte value to -1 forces ProcessThresholdBytes to recompute
				// from the new MB value.
				_processThresholdBytes = -1;
			}
		}
		public int processThresholdMB = 10;
		
		/// <summary>
		/// A setting of the process goal of the auto clean (in MB)
		/// </summary>
		public int ProcessGoalMB {
			get { 
				return processGoalMB; 
			}
			set {
				processGoalMB = value;
				// Same cache reset as for the threshold, so ProcessGoalBytes follows the new MB
				// value.
				_processGoalBytes = -1;
			}
		}
		public int processGoalMB = 5;
		
		/// <summary>
		/// The processing goal of the auto clean (in bytes)
		/// </summary>
		public long ProcessGoalBytes {
			get {
				if (_processGoalBytes == -1) {
					// The multiplication is long arithmetic, e.g. 5 MB gives 5 * 1024 * 1024 =
					// 5242880 bytes; values of 2048 MB or more do not overflow.
					_processGoalBytes = (long)ProcessGoalMB * 1024 * 1024;
				}
				return _processGoalBytes;
			}
		}
		private long _processGoalBytes = -1;
		
		/// <summary>
		/// The processing threshold of the auto clean (in bytes)
		/// </summary>
		public long ProcessThresholdBytes {
			get {
				if (_processThresholdBytes == -1) {
					// Same arithmetic as the goal: the default 10 MB gives 10485760 bytes.
					_processThresholdBytes = (long)ProcessThresholdMB * 1024 * 1024;
				}
				return _processThresholdBytes;
			}
		}
		private long _processThresholdBytes = -1;
		
		/// <summary>
		/// The guid of the setting
		/// </summary>
		public string Guid = "";
		
		/// <summary>
		/// The type
		/// </summary>
		public AutoCleanType Type;
		
		/// <summary>
		/// Whether or not it's enabled
		/// </summary>
		public bool Enabled;

		/// <summary>
		/// Creates a new AutoCleanSetting
		/// </summary>
		/// <param name="_guid">The guid</param>
		/// <param name="_folderName">The folder name</param>
		/// <param name="_enabled">Whether or not it's enabled</param>
		/// <param name="_processThresholdMB">The int to set ProcessThreshold to</param>
		/// <param name="_processGoalMB">The int to set PRocessGoalMB to</param>
		public AutoCleanSetting(string _guid, string _folderName, bool _enabled, int _processThresholdMB, int _processGoalMB) 
		{
			// This constructor always builds a Size setting; ThresholdDays keeps its field default
			// of 30.
			Type = AutoCleanType.Size;
			Guid = _guid;
			FolderName = _folderName;
			Enabled = _enabled;
			ProcessThresholdMB = _processThresholdMB;
			ProcessGoalMB = _processGoalMB;
		}
		
		/// <summary>
		/// Creates a new AutoCleanSetting
		/// </summary>
		/// <param name="_guid">The guid</param>
		/// <param name="_folderName">The folder name</param>
		/// <param name="_enabled">Whether or not it's enabled</param>
		/// <param name="_thresholdDays">The int to set ThresholdDays to</param>
		public AutoCleanSetting(string _guid, string _folderName, bool _enabled, int _thresholdDays) 
		{
			// This constructor always builds a Date setting; the MB limits keep their field
			// defaults of 10 and 5.
			Type = AutoCleanType.Date;
			Guid = _guid;
			FolderName = _folderName;
			Enabled = _enabled;
            ThresholdDays = _thresholdDays;
		}
		
		/// <summary>
		/// Saves an AutoCleanSetting to an XmlTextWriter
		/// </summary>
		/// <param name="writer">The XmlTextWriter</param>
		/// <param name="tagName">The name for the AutoCleanSetting Tag</param>
		public void SaveToXml(XmlTextWriter writer, string tagName)
		{
			
			writer.WriteStartElement(tagName);
				// Both size and date values are always written regardless of Type, so switching
				// type later keeps the other values.
				writer.WriteElementString("Folder", this.FolderName.ToString());
				writer.WriteElementString("Guid", this.Guid.ToString());
				writer.WriteElementString("Enabled", this.Enabled.ToString());
				writer.WriteElementString("ProcessThresholdMB", this.ProcessThresholdMB.ToString());
				writer.WriteElementString("ProcessGoalMB", this.ProcessGoalMB.ToString());
                writer.WriteElementString("ThresholdDays", this.ThresholdDays.ToString());
				writer.WriteElementString("Type", this.Type.ToString());
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Loads an AutoCleanSetting from XmlTextReader
		/// </summary>
		/// <param name="reader">The XmlTextReader</param>
		/// <param name="tagName">The name of the settin' tag</param>
        /// <returns>An AutoCleanSetting or null</returns>
		public static AutoCleanSetting LoadFromXml(XmlTextReader reader, string tagName) 
		{
		
			string folderName = "";
			bool enabled = false;
			int processThreshold = 10;
			int processGoal = 5;
			// A setting saved without a Guid gets a fresh one prefixed "XX", which differs on
			// every load.
			string guid = "XX" + System.Guid.NewGuid().ToString();
			AutoCleanType type = AutoCleanType.Size;
			int thresholdDays = 30;

			string tmpName = "";
			
			while(reader.Read()) {
                // exit function when the setting's end node is encountered
                if(reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == tagName.ToLowerInvariant())
                    break;

                if(reader.NodeType == XmlNodeType.Element) {
					tmpName = reader.Name;
				} else if (reader.NodeType == XmlNodeType.Text) {
					switch(tmpName.ToLowerInvariant()) {
						case "folder":
							folderName = reader.Value;
							break;
						case "guid":
							guid = reader.Value;
							break;
						case "enabled":
							enabled = Boolean.Parse(reader.Value);
							break;
						case "processthresholdmb":
							// Int32.Parse throws on non-numeric text, aborting the load of this
							// setting.
							processThreshold = Int32.Parse(reader.Value);
							break;
						case "processgoalmb":
							processGoal = Int32.Parse(reader.Value);
							break;
						case "thresholddays":
							thresholdDays = Int32.Parse(reader.Value);
							break;
						case "type":
							// An unrecognised type value leaves the default Size in place.
							switch(reader.Value.ToLowerInvariant()) {
								case "date":
									type = AutoCleanType.Date;
									break;
								case "size":
									type = AutoCleanType.Size;
									break;
							}
							break;
					}
				}
			}
			// A setting without a folder name yields null, and callers must handle that.
			if (folderName != "") {
				if (type == AutoCleanType.Size) {
					return new AutoCleanSetting(guid, folderName, enabled, processThreshold, processGoal);
				} else {
					return new AutoCleanSetting(guid, folderName, enabled, thresholdDays);
				}
			} else {
				return null;
			}
		}
	}
}
