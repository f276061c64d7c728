using System;
using System.Collections.Generic;

namespace ConnectedDesktopUI
{
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.ExternalService;
	using Autodesk.Revit.UI;

	/// <summary>
	/// Custom UI of the External Resource.
	/// It shows customs UI when an related operation is happened through Revit's UI command.
	/// External Resource UI external server must implement Autodesk.Revit.UI.IExternalResourceUIServer interface.
	/// </summary>
	internal class ConnectedDesktopUIServer : IExternalResourceUIServer
	{
		/// <summary>
		/// Get ValvaVel DB server Id.
		/// </summary>
		/// <returns>External server assigned Id.</returns>
		public Guid GetDBServerId()
		{
			// Must equal the Id the DB server registered with, or GetServer finds nothing and
			// drive errors are never reported.
			return new Guid("BADDC547-D952-4D29-AE01-16E71E75AA63");
		}

		/// <summary>
		/// This method will be called by Revit Platform. An UI server can using this method to handle the operation's feedback.
		/// </summary>
		/// <param name="resultType">Browsing operation's result.</param>
		/// <param name="browsingItemPath">Browsed item's path.</param>
		public void HandleBrowseResult(ExternalResourceUIBrowseResultType resultType, string browsingItemPath)
		{
		}

		/// <summary>
		/// This method will be called by Revit Platform. An UI type server can using this method to customize how to handle the Loading operation's feedback.
		/// </summary>
		/// <param name="document">Current document.</param>
		/// <param name="loadDataList">Loading operation's feedback information.</param>
		public void HandleLoadResourceResults(Document document, IList<ExternalResourceLoadData> loadDataList)
		{
			ExternalService externalService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceService);
			// The cast gives null when the server is missing or of another type; loads are then
			// reported only through their link load result.
			var server = externalService.GetServer(GetDBServerId()) as ConnectedDesktopDB.ValvaVelServer;

			foreach (ExternalResourceLoadData loadData in loadDataList)
			{
				ConnectedDesktopDB.ValvaVelErrorData errData = null;
				string resultStr = null;
				// Read before the branches so both reporting paths name the same in-session path.
				string path = loadData.GetExternalResourceReference().InSessionPath;

				if (server != null)
					errData = server.GetInternalError(loadData.GetLoadRequestId());

				// Drive errors are only collected here and shown once, grouped by code, after the
				// loop.
				if (errData != null)
				{
					ValvaVelUIUtils.CategorizeValvaVelError(errData);
				}
				else if (loadData.LoadStatus != ExternalResourceLoadStatus.Uninitialized
						&& loadData.LoadStatus != ExternalResourceLoadStatus.ResourceAlreadyCurrent)
				{
					// A non-link load content is reported as an unknown error.
					if (loadData.GetLoadContent() is LinkLoadContent loadContent)
					{
						LinkLoadResult result = loadContent.GetLinkLoadResult();
						resultStr = ValvaVelUIUtils.GetLinkLoadResultTypeStr(result.LoadResult);
					}
					else
					{
						resultStr = ValvaVelUIServerResources.ValvaVelUnknownError;
					}

					// Each remaining load shows its own modal dialog, one after another.
					if (!string.IsNullOrWhiteSpace(resultStr))
					{
						ValvaVelUIUtils.ReportLinkLoadResult(resultStr, path);
					}
				}
			}

			// Runs even when nothing was collected; it returns at once when the map is null.
			ValvaVelUIUtils.ReportValvaVelErrorMap();
		}

		/// <summary>
		/// Returns UI server Id.
		/// </summary>
		/// <returns>External server assigned Id.</returns>
		public Guid GetServerId()
		{
			// Must differ from the DB server Id; Revit tells servers apart by this value.
			return new Guid("314DE911-0991-4787-A0FD-914BE9138034");
		}

		/// <summary>
		/// Revit will call this method to get the External Service Id that the UI Server plug-in is serving.
		/// </summary>
		/// <returns>External Service Id that the UI Server plug-in is serving.</returns>
		public ExternalServiceId GetServiceId()
		{
			return ExternalServices.BuiltInExternalServices.ExternalResourceUIService;
		}

		/// <summary>
		/// This method should return the display name of this external server.
		/// </summary>
		/// <returns>The display name.</returns>
		public string GetName()
		{
			return "ValvaVelUI";
		}

		/// <summary>
		/// This method should return the vendor Id of this plug-in.
		/// </summary>
		/// <returns>The vendor Id string.</returns>
		public string GetVendorId()
		{
			// Revit checks this vendor Id when the server is registered.
			return "ADSK";
		}

		/// <summary>
		/// This method provides a description for an external server.
		/// </summary>
		/// <returns>Description text about the external server.</returns>
		public string GetDescription()
		{
			return "Handles user interface operations for linked DWGs from Autodesk Desktop Connector.";
		}
	}
}
