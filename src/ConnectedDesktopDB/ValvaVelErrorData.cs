using System.Collections.Generic;

namespace ConnectedDesktopDB
{
	public enum ValvaVelErrorCode
	{
		ValvaVelFileTooNew,
		ValvaVelNotInstalled,
		ValvaVelNotRunning,
		RevitFileTooNew,
		UnderlyingFileNotFound,
		UnknownError
	}

	public enum ValvaVelErrorOtherDataType
	{
		DisplayName,
		SecondaryURL,
		DriveFileTooNew,
		DriveNotInstalled,
		DriveNotRunning,
		RevitFileTooNew
	}

	/// <summary>
	/// A failed load of the ValvaVel drive, kept by the DB server for the UI server to report.
	/// </summary>
	public class ValvaVelErrorData
	{
		private const string HelpSite = "https://help.valvavel.example/drive/";

		/// <summary>
		/// The help page of each error, under the URL keys of ValvaVelErrorOtherDataType.
		/// </summary>
		public static readonly Dictionary<ValvaVelErrorOtherDataType, string> HelpURLs = new Dictionary<ValvaVelErrorOtherDataType, string>
		{
			{ ValvaVelErrorOtherDataType.SecondaryURL, HelpSite + "troubleshooting" },
			{ ValvaVelErrorOtherDataType.DriveFileTooNew, HelpSite + "update" },
			{ ValvaVelErrorOtherDataType.DriveNotInstalled, HelpSite + "install" },
			{ ValvaVelErrorOtherDataType.DriveNotRunning, HelpSite + "start" },
			{ ValvaVelErrorOtherDataType.RevitFileTooNew, HelpSite + "host-upgrade" },
		};

		public ValvaVelErrorData(ValvaVelErrorCode errorCode, string displayName)
		{
			ErrorCode = errorCode;
			// Always set, as ReportValvaVelErrorMap reads it for a single failure.
			OtherData[ValvaVelErrorOtherDataType.DisplayName] = displayName;
		}

		public ValvaVelErrorCode ErrorCode { get; }
		public Dictionary<ValvaVelErrorOtherDataType, string> OtherData { get; } = new Dictionary<ValvaVelErrorOtherDataType, string>();
	}
}
