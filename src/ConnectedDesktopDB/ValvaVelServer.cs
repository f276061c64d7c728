using System;
using System.Collections.Generic;
using System.IO;

namespace ConnectedDesktopDB
{
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.ExternalService;

	/// <summary>
	/// Serves linked DWG files from the local folder of the ValvaVel drive.
	/// </summary>
	public class ValvaVelServer : IExternalResourceServer
	{
		/// <summary>
		/// Errors of failed loads by load request id, read back by the UI server.
		/// </summary>
		private Dictionary<Guid, ValvaVelErrorData> m_errors = new Dictionary<Guid, ValvaVelErrorData>();

		/// <summary>
		/// Finds the reference's InSessionPath inside the drive's folder, named by VALVAVEL_DRIVE.
		/// </summary>
		public void LoadResource(Guid loadRequestId, ExternalResourceReference resourceReference, ExternalResourceLoadContent loadContent)
		{
			string path = resourceReference.InSessionPath;
			// The drive sets this variable when it is installed.
			string drive = Environment.GetEnvironmentVariable("VALVAVEL_DRIVE");
			string fullPath = null;
			ValvaVelErrorCode? errorCode = null;

			if (String.IsNullOrEmpty(drive))
				errorCode = ValvaVelErrorCode.ValvaVelNotInstalled;
			else if (!Directory.Exists(drive))
				// Installed but not mounted.
				errorCode = ValvaVelErrorCode.ValvaVelNotRunning;
			else if (!File.Exists(fullPath = Path.Combine(drive, path.TrimStart('/', '\\'))))
				errorCode = ValvaVelErrorCode.UnderlyingFileNotFound;

			if (errorCode != null)
			{
				m_errors[loadRequestId] = new ValvaVelErrorData(errorCode.Value, Path.GetFileName(path));
				loadContent.LoadStatus = ExternalResourceLoadStatus.Failure;
				return;
			}

			LinkLoadContent linkContent = loadContent as LinkLoadContent;
			if (linkContent != null)
				linkContent.LinkDataPath = fullPath;
			loadContent.LoadStatus = ExternalResourceLoadStatus.Success;
		}

		/// <returns>The error kept for the load request, or null when it did not fail here.</returns>
		public ValvaVelErrorData GetInternalError(Guid loadRequestId)
		{
			ValvaVelErrorData errData;
			return m_errors.TryGetValue(loadRequestId, out errData) ? errData : null;
		}

		public Guid GetServerId()
		{
			// ConnectedDesktopUIServer.GetDBServerId looks the server up by this Id.
			return new Guid("BADDC547-D952-4D29-AE01-16E71E75AA63");
		}

		public ExternalServiceId GetServiceId()
		{
			return ExternalServices.BuiltInExternalServices.ExternalResourceService;
		}

		public string GetName()
		{
			return "ValvaVel";
		}

		public string GetVendorId()
		{
			return "ADSK";
		}

		public string GetDescription()
		{
			return "Serves linked DWGs from the ValvaVel drive.";
		}
	}
}
