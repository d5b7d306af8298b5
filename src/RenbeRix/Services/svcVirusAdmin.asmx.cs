using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using RenbeRix.HelperClasses;
using EvbeDex.Common.Attributes;
using EvbeDex.Common.Logging;

namespace RenbeRix.Services
{
	[WebService( Namespace = "http://tempuri.org/", Description = "This web service contains functions that modify virus settings." )]
	[WebServiceBinding( ConformsTo = WsiProfiles.BasicProfile1_1 )]
	[System.ComponentModel.ToolboxItem( false )]
	public class svcVirusAdmin : WebService
	{
		private string CreateLogString( System.Reflection.MethodBase method, List<string> arguments )
		{
			string colOut = ListToString( arguments.ToArray() );
			if ( method != null )
				return this.GetType().Name + " - " + method.Name + ": " + colOut;
			return "";
		}

		private string ListToString( string[] items )
		{
			System.Text.StringBuilder sb;
			if ( items != null )
			{
				sb = new System.Text.StringBuilder( "(" );
				foreach ( string item in items )
				{
					sb.Append( item + ", " );
				}

				sb.Append( ")" );
				return sb.ToString();
			}
			return "";
		}

		private bool Login( string AuthUserName, string AuthPassword, GenericResult result, out UserData USER )
		{
			USER = RemoteWrapper.Login( AuthUserName, AuthPassword, Context );
			if ( USER == null )
			{
				result.ResultCode = -20;
				result.Message = ( "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator." );
				result.Result = false;
				return false;
			}

			if ( USER == UserData.Empty )
			{
				result.ResultCode = -1;
				result.Message = ( "Failed to log in." );
				result.Result = false;
				return false;
			}

			if ( !USER.SecurityFlags.IsSystemAdmin )
			{
				result.ResultCode = -20;
				result.Message = ( "Invalid Permissions." );
				result.Result = false;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Set current anti-virus options
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <param name="avSettings">ANTI-VIRUS SETTINGS TO SET</param>
		/// <returns>GenericResult object</returns>
		[WebMethod( Description = "Set current settings for the AntiVirus options." )]
		public GenericResult SetAntivirusOptions( string AuthUserName, string AuthPassword, [WSD( "New settings to apply, as defined in the AntivirisuOptionsSettings class" )] AntivirusOptionsSettings avSettings )
		{
			UserData USER = null;
			GenericResult result = new GenericResult ( ) { ResultCode = 0, Message = "", Result = true};

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}

				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );

				switch ( avSettings.QuarantineLength )
				{
					case 15:
						settings.VirusSettings.virusQuarantineEnabled = true;
						settings.VirusSettings.virusQuarantineDays = 15;
						break;
					case 30:
						settings.VirusSettings.virusQuarantineEnabled = true;
						settings.VirusSettings.virusQuarantineDays = 30;
						break;
					default:
						settings.VirusSettings.virusQuarantineEnabled = false;
						settings.VirusSettings.virusQuarantineDays = 0;
						break;
				}

				settings.SpamCheckClamD.Enabled = avSettings.EnableClamAv;
				settings.VirusSettings.virusCommandEnabled = avSettings.EnableCommandLineAv;
				settings.SpamCheckCommtouch.AntiVirusEnabled = avSettings.EnableCommTouchAv;

				RemoteWrapper.SetGlobalMailSettings( USER, settings );
				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}
		
		/// <summary>
		/// Get current anti-virus settings
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <returns>GetAntivisusOptionsSettingsResult object</returns>
		[WebMethod (Description = "Get current settings for the AntiVirus options")]
		public GetAntivirusOptionsSettingsResult GetAntivirusOptions( string AuthUserName, string AuthPassword )
		{
			UserData USER = null;
			GetAntivirusOptionsSettingsResult result = new GetAntivirusOptionsSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new AntivirusOptionsSettings() };

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}

				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );

				result.settings.EnableClamAv = settings.SpamCheckClamD.Enabled;
				result.settings.EnableCommandLineAv = settings.VirusSettings.virusCommandEnabled;
				result.settings.EnableCommTouchAv = settings.SpamCheckCommtouch.AntiVirusEnabled;
				result.settings.QuarantineLength = settings.VirusSettings.virusQuarantineDays;
                
				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}

		/// <summary>
		/// Set current ClamAV settings
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <param name="clamSettings">ClamAV settings to apply</param>
		/// <returns>GenericResult object</returns>
		[WebMethod( Description = "Set current settings specific to ClamAV" )]
		public GenericResult SetClamAvSettings( string AuthUserName, string AuthPassword, [WSD( "Settings to apply, as defined in the ClamAvSettings Class" )] ClamAvSettings clamSettings )
		{
			UserData USER = null;
			GenericResult result = new GenericResult ( ) { ResultCode = 0, Message = "", Result = true};

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}

				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );

				settings.SpamCheckClamD.IP = clamSettings.ClamIpAddress;
				settings.SpamCheckClamD.Port = clamSettings.ClamPort;
				settings.SpamCheckClamD.Remote = clamSettings.IsRemoteServer;
				settings.SpamCheckClamD.Timeout = clamSettings.Timeout;
				settings.SpamCheckClamD.FailuresBeforeRestart = clamSettings.NumOfFailures;

				RemoteWrapper.SetGlobalMailSettings  ( USER, settings );
				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}
		/// <summary>
		/// Get current ClamAV settings
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <returns>GetClamAvSettingsResult object</returns>
		[WebMethod( Description = "Get current settings specific to ClamAV" )]
		public GetClamAvSettingsResult GetClamAvSettings( string AuthUserName, string AuthPassword )
		{
			UserData USER = null;
			GetClamAvSettingsResult result = new GetClamAvSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new ClamAvSettings() };

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}
				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );
				

				result.settings.ClamIpAddress = settings.SpamCheckClamD.IP;
				result.settings.ClamPort = settings.SpamCheckClamD.Port;
				result.settings.IsRemoteServer = settings.SpamCheckClamD.Remote;
				result.settings.Timeout = settings.SpamCheckClamD.Timeout;
				result.settings.NumOfFailures = settings.SpamCheckClamD.FailuresBeforeRestart;

				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}

		/// <summary>
		/// Set current Realtime-AV settings
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <param name="realtimeSettings">Realtime settings to be set, as defined in the RealtimeAvSettings class</param>
		/// <returns>GenericResult object</returns>
		[WebMethod( Description = "Set current settings specific to Real-Time AV" )]
		public GenericResult SetRealtimeAvSettings( string AuthUserName, string AuthPassword, [WSD( "settings to apply, as defined in the RealtimeAvSettings class" )] RealtimeAvSettings realtimeSettings )
		{
			UserData USER = null;
			GenericResult result = new GenericResult ( ) { ResultCode = 0, Message = "", Result = true};

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}

				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );

				settings.VirusSettings.virusQuarantineDirectory = realtimeSettings.QuarnentineDirectory;

				RemoteWrapper.SetGlobalMailSettings  ( USER, settings );
				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}
		/// <summary>
		/// Get current Realtime-AV settings
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <returns>GetRealtimeAvSettingsResult object</returns>
		[WebMethod( Description = "Get current settings specific to Real-time AV" )]
		public GetRealtimeAvSettingsResult GetRealtimeAvSettings( string AuthUserName, string AuthPassword )
		{
			UserData USER = null;
			GetRealtimeAvSettingsResult result = new GetRealtimeAvSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new RealtimeAvSettings() };

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}
				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );

				result.settings.QuarnentineDirectory = settings.VirusSettings.virusQuarantineDirectory;
				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}

		/// <summary>
		/// Set current Command-Line AV settings
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <param name="commandLineSettings">Command-Line AV settings to be set, as defined in the CommandLineAvSettings class</param>
		/// <sampleResponse>
		/// 	&lt;GenericResult xsi:type="tns:GenericResult"&gt;
		/// 		&lt;Result&gt;true&lt;/Result&gt;
		///			&lt;ResultCode&gt;0&lt;/ResultCode&gt;
		///			&lt;Message&gt;&lt;/Message&gt;
		///		&lt;/GenericResult&gt;
		/// </sampleResponse>
		///<sampleResponse>
		///		&lt;GenericResult xsi:type="tns:GenericResult"&gt;
		/// 		&lt;Result&gt;false&lt;/Result&gt;
		///			&lt;ResultCode&gt;-20&lt;/ResultCode&gt;
		///			&lt;Message&gt;Invalid Permissions.&lt;/Message&gt;
		///		&lt;/GenericResult&gt;
		/// </sampleResponse>
		/// <returns>GenericResult object</returns>
		[WebMethod( Description = "Set current settings specific to Command-line AV" )]
		public GenericResult SetCommandLineAvSettings( string AuthUserName, string AuthPassword, [WSD( "settings to apply, as deined in the CommandLineAvSettings class" )] CommandLineAvSettings commandLineSettings )
		{
			UserData USER = null;
			GenericResult result = new GenericResult ( ) { ResultCode = 0, Message = "", Result = true};

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}

				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );

				settings.VirusSettings.virusCommandPath = commandLineSettings.CommandLine;

				RemoteWrapper.SetGlobalMailSettings  ( USER, settings );
				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}
		/// <summary>
		/// Get current Command-Line AV settings
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <sampleResponse>
		/// 	&lt;GetCommandLineAvSettingsResult xsi:type="tns:GetCommandLineAvSettingsResult"&gt;
		/// 		&lt;Result&gt;true&lt;/Result&gt;
		///			&lt;ResultCode&gt;0&lt;/ResultCode&gt;
		///			&lt;Message&gt;&lt;/Message&gt;
		///			&lt;settings&gt;			
		///				&lt;CommandLine&gt;Executable Path&lt;/CommandLine&gt;
		///			&lt;/settings&gt;
		///		&lt;/GetCommandLineAvSettingsResult&gt;
		/// </sampleResponse>
		///<sampleResponse>
		///  	&lt;GetCommandLineAvSettingsResult xsi:type="tns:GetCommandLineAvSettingsResult"&gt;
		/// 		&lt;Result&gt;false&lt;/Result&gt;
		///			&lt;ResultCode&gt;-20&lt;/ResultCode&gt;
		///			&lt;Message&gt;Invalid Permissions.&lt;/Message&gt;
		///		&lt;/GetCommandLineAvSettingsResult&gt;
		/// </sampleResponse>
		/// <returns>GetCommandLineAvSettingsResult object</returns>
		[WebMethod( Description = "Get current settings specific to Command-Line AV" )]
		public GetCommandLineAvSettingsResult GetCommandLineAvSettings( string AuthUserName, string AuthPassword )
		{
			UserData USER = null;
			GetCommandLineAvSettingsResult result = new GetCommandLineAvSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new CommandLineAvSettings() };

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}
				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );

				result.settings.CommandLine = settings.VirusSettings.virusCommandPath;
				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}

		/// <summary>
		/// Set current CommTouch Zero-hour settings
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <param name="CommtouchSettings">CommTouch settings to be set, as defined in the  CommtouchZeroHourSettings class</param>
		/// <sampleResponse>
		/// 	&lt;GenericResult xsi:type="tns:GenericResult"&gt;
		/// 		&lt;Result&gt;true&lt;/Result&gt;
		///			&lt;ResultCode&gt;0&lt;/ResultCode&gt;
		///			&lt;Message /&gt;
		///		&lt;/GenericResult&gt;
		/// </sampleResponse>
		///<sampleResponse>
		/// 	&lt;GenericResult xsi:type="tns:GenericResult"&gt;
		/// 		&lt;Result&gt;false&lt;/Result&gt;
		///			&lt;ResultCode&gt;-20&lt;/ResultCode&gt;
		///			&lt;Message&gt;Invalid Permissions.&lt;/Message&gt;
		///		&lt;/GenericResult&gt;
		/// </sampleResponse>
		[WebMethod( Description = "Set current settings specific to Command-line AV" )]
		public GenericResult SetCommtouchZeroHourSettings( string AuthUserName, string AuthPassword, [WSD( "settings to apply, as deined in the CommtouchZeroHourSettings class" )] CommtouchZeroHourSettings CommtouchSettings )
		{
			UserData USER = null;
			GenericResult result = new GenericResult ( ) { ResultCode = 0, Message = "", Result = true};

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}

				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );

				settings.SpamCheckCommtouch.VirusAntiVirusAction = CommtouchSettings.VirusResultAction;
				settings.SpamCheckCommtouch.HighAntiVirusAction = CommtouchSettings.HighResultAction;
				settings.SpamCheckCommtouch.MediumAntiVirusAction = CommtouchSettings.MediumResultAction;

				RemoteWrapper.SetGlobalMailSettings  ( USER, settings );
				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}
		/// <summary>
		/// Get current CommTouch Zero-hour settings
		/// </summary>
		/// <param name="AuthUserName">account username for login. requires: system admin privileges</param>
		/// <param name="AuthPassword">account password for login. requires: system admin privileges</param>
		/// <sampleResponse>
		/// 	&lt;GetCommtouchZeroHourSettingsResult xsi:type="tns:GetCommtouchZeroHourSettingsResult"&gt;
		/// 		&lt;Result&gt;true&lt;/Result&gt;
		///			&lt;ResultCode&gt;0&lt;/ResultCode&gt;
		///			&lt;Message&gt;&lt;/Message&gt;
		///			&lt;Settings&gt;			
		///				&lt;VirusResultAction&gt;-1&lt;/VirusResultAction&gt;
		///				&lt;HighResultAction&gt;1&lt;/HighResultAction&gt;
		///				&lt;MediumResultAction&gt;0&lt;/MediumResultAction&gt;
		///			&lt;/Settings&gt;
		///		&lt;/GetCommtouchZeroHourSettingsResult&gt;
		/// </sampleResponse>
		///<sampleResponse>
		/// 	&lt;GetCommtouchZeroHourSettingsResult xsi:type="tns:GetCommtouchZeroHourSettingsResult"&gt;
		/// 		&lt;Result&gt;false&lt;/Result&gt;
		///			&lt;ResultCode&gt;-20&lt;/ResultCode&gt;
		///			&lt;Message&gt;Invalid Permissions.&lt;/Message&gt;
		///		&lt;/GetCommtouchZeroHourSettingsResult&gt;
		/// </sampleResponse>
		/// <returns>GetCommtouchZeroHourSettingsResult object</returns>
		[WebMethod( Description = "Set current settings specific to CommTouch Zero-Hour anti-virus" )]
		public GetCommtouchZeroHourSettingsResult GetCommtouchZeroHourSettings( string AuthUserName, string AuthPassword )
		{
			UserData USER = null;
			GetCommtouchZeroHourSettingsResult result = new GetCommtouchZeroHourSettingsResult { ResultCode = 0, Message = "", Result = true, Settings = new CommtouchZeroHourSettings() };

			try
			{
				if ( !Login( AuthUserName, AuthPassword, result, out USER ) )
				{
					return result;
				}
				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( USER );

				result.Settings.VirusResultAction = settings.SpamCheckCommtouch.VirusAntiVirusAction;
				result.Settings.HighResultAction = settings.SpamCheckCommtouch.HighAntiVirusAction;
				result.Settings.MediumResultAction = settings.SpamCheckCommtouch.MediumAntiVirusAction;
				return result;
			}
			catch ( Exception e )
			{
				result.Result = false;
				result.ResultCode = -2;
				result.Message = "An internal error occurred.";
				return result;
			}
		}
	}

	public class GenericResult
	{
		/// <summary>whether the result was a success (true) or a failure (false)</summary>
		public bool Result;
		/// <summary>result code; 0 on success, negative on failure</summary>
		public int ResultCode;
		/// <summary>description of the result</summary>
		public string Message;
	}

	public class GetAntivirusOptionsSettingsResult : GenericResult
	{
		[WSD ( "Item details, as defined in the AntivirusOptionsSettings class" )]
		public AntivirusOptionsSettings settings;
	}

	public class GetClamAvSettingsResult : GenericResult
	{
		[WSD ( "Item details, as defined in the AntivirusOptionsSettings class" )]
		public ClamAvSettings settings;
	}

	public class GetRealtimeAvSettingsResult : GenericResult
	{
		[WSD ( "Item details, as defined in the RealtimeAvSettings class" )]
		public RealtimeAvSettings settings;
	}
}
