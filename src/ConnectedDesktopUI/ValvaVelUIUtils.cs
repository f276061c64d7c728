/*
 * Registers the UI server with Revit's external resource UI service at startup, and turns link
 * load results into dialogs. Errors from the DB server are grouped by error code in a static map
 * through CategorizeValvaVelError. ReportValvaVelErrorMap must then be called once per batch to
 * show one dialog per code and empty the map. Each dialog's title, message and help link come from
 * GetDialogConfig. During journal replay a plain task dialog is shown instead of the custom one,
 * and after the custom dialog a journal comment records its OK result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ConnectedDesktopUI
{
	using ConnectedDesktopDB;
	using Autodesk.Revit.UI;
	using Autodesk.Revit.DB.ExternalService;
	using Autodesk.Revit.ApplicationServices;
	using Autodesk.Revit.DB;

	public class ServerApp : IExternalApplication
	{
		public Result OnShutdown(UIControlledApplication application)
		{
			return Result.Succeeded;
		}

		public Result OnStartup(UIControlledApplication application)
		{
			// Register the UI server
			ExternalService externalUIService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceUIService);
			// If the UI service can't be found, no server is registered, yet startup still reports
			// success.
			if (externalUIService != null)
			{
				// Set before AddServer so that journaling in ReportValvaVelErrorData has an
				// application whenever Revit calls the server.
				ValvaVelUIUtils.Application = application.ControlledApplication;

				IExternalResourceUIServer server = new ConnectedDesktopUIServer();
				if (server != null)
				{
					externalUIService.AddServer(server);
				}
			}

			return Result.Succeeded;
		}
	}

	internal class ValvaVelUIUtils
	{
		internal static ControlledApplication Application { get; set; }

		/// <summary>
		/// Created on demand by CategorizeValvaVelError and set back to null after each report, so
		/// errors never carry over between load batches.
		/// </summary>
		private static Dictionary<ValvaVelErrorCode, List<ValvaVelErrorData>> ValvaVelErrorMap { get; set; }

		/// <summary>
		/// Every case returns a resource string, LinkLoaded included, and any value not listed
		/// falls through to the unknown-error text.
		/// </summary>
		internal static string GetLinkLoadResultTypeStr(LinkLoadResultType resultType)
		{
			switch (resultType)
			{
				case LinkLoadResultType.Uninitialized:
					return ValvaVelUIServerResources.UninitializedError;
				case LinkLoadResultType.LinkLoaded:
					return ValvaVelUIServerResources.LinkLoaded;
				case LinkLoadResultType.LinkNotFound:
					return ValvaVelUIServerResources.LinkNotFoundError;
				case LinkLoadResultType.LinkNotOpenable:
					return ValvaVelUIServerResources.LinkNotOpenableError;
				case LinkLoadResultType.LinkOpenAsHost:
					return ValvaVelUIServerResources.LinkOpenAsHostError;
				case LinkLoadResultType.LinkWorksharingMismatchSameModel:
					return ValvaVelUIServerResources.SameModelAsHostError;
				case LinkLoadResultType.LinkWorksharingMismatchSameCentral:
					return ValvaVelUIServerResources.SameCentralModelAsHostError;
				case LinkLoadResultType.LinkNotLoadedOtherReason:
					return ValvaVelUIServerResources.LinkNotLoadedOtherError;
				case LinkLoadResultType.LinkPossiblyUpgrade:
					return ValvaVelUIServerResources.LinkMayBeUpgradedError;
				case LinkLoadResultType.ExternalServerNotFound:
					return ValvaVelUIServerResources.ExternalServerMissingError;
				case LinkLoadResultType.LinkAlreadyExists:
					return ValvaVelUIServerResources.LinkExistsError;
				case LinkLoadResultType.ViewReferenceCannotChange:
					return ValvaVelUIServerResources.CouldNotChangeViewReferenceError;
				case LinkLoadResultType.LinkUsedInstance:
					return ValvaVelUIServerResources.UsedExistingError;
				default:
					return ValvaVelUIServerResources.ValvaVelUnknownError;
			}
		}

		/// <summary>
		/// The message becomes the headline and the resource path is formatted into LoadingError as
		/// the body; TitleAutoPrefix is false so the title is shown exactly as given.
		/// </summary>
		internal static void ReportLinkLoadResult(string msg, string resourcePath)
		{
			TaskDialog dlg = new TaskDialog(ValvaVelUIServerResources.LoadingErrorTitle);
			dlg.MainInstruction = msg;
			dlg.MainContent = String.Format(ValvaVelUIServerResources.LoadingError, resourcePath);
			dlg.CommonButtons = TaskDialogCommonButtons.Ok;
			dlg.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
			dlg.TitleAutoPrefix = false;
			dlg.Show();
		}

		/// <summary>
		/// The first error of a code creates that code's list; later errors with the same code are
		/// appended. Example: errors e1 (code A), e2 (code B), e3 (code A) give A to [e1, e3] and B
		/// to [e2].
		/// </summary>
		internal static void CategorizeValvaVelError(ValvaVelErrorData errData)
		{
			if (ValvaVelErrorMap == null)
			{
				ValvaVelErrorMap = new Dictionary<ValvaVelErrorCode, List<ValvaVelErrorData>>();
			}

			if (ValvaVelErrorMap.ContainsKey(errData.ErrorCode) == true)
			{
				ValvaVelErrorMap[errData.ErrorCode].Add(errData);
			}
			else
			{
				List<ValvaVelErrorData> errDataArray = new List<ValvaVelErrorData>();
				errDataArray.Add(errData);
				ValvaVelErrorMap.Add(errData.ErrorCode, errDataArray);
			}
		}

		/// <summary>
		/// Does nothing if no error was categorized since the last report.
		/// </summary>
		internal static void ReportValvaVelErrorMap()
		{
			if (ValvaVelErrorMap == null)
				return;

			foreach (var errMapItem in ValvaVelErrorMap)
			{
				var errArray = errMapItem.Value;
				if (errArray == null)
					continue;
				if (errArray.Count == 0)
					continue;

				// A code with one error passes that error's display name; a code with several
				// passes null, so a generic message is used. Continuing the example, A gives
				// ReportValvaVelErrorData(e1, null) and B gives e2 with its display name. The name
				// only changes the message for ValvaVelNotInstalled.
				if (errArray.Count == 1)
					ReportValvaVelErrorData(errArray[0], errArray[0].OtherData[ValvaVelErrorOtherDataType.DisplayName]);
				else
					ReportValvaVelErrorData(errArray[0], null);
			}

			// Emptying and dropping the map makes the next load batch start from nothing.
			ValvaVelErrorMap.Clear();
			ValvaVelErrorMap = null;
		}

		/// <summary>
		/// Starts from the generic title, message and troubleshooting link, then overrides all four
		/// for the codes it knows; UnderlyingFileNotFound, UnknownError and any other code keep
		/// these defaults. The four keys must match those that IsValidDialogConfig checks and
		/// ReportValvaVelErrorData reads.
		/// </summary>
		private static Dictionary<string, string> GetDialogConfig(ValvaVelErrorData errData, string displayName)
		{
			string title = ValvaVelUIServerResources.ValvaVelErrorTitle;
			string errMsg = ValvaVelUIServerResources.AutodeskDirveGenericError;
			string helpLinkName = ValvaVelUIServerResources.ValvaVelTroubleShootHelpURL;
			string helpLink = ValvaVelErrorData.HelpURLs[ValvaVelErrorOtherDataType.SecondaryURL];

			switch (errData.ErrorCode)
			{
				case ValvaVelErrorCode.ValvaVelFileTooNew:
					title = ValvaVelUIServerResources.ValvaVelRequiresUpdateTitle;
					errMsg = ValvaVelUIServerResources.ValvaVelRequiresUpdate;
					helpLinkName = ValvaVelUIServerResources.ValvaVelUpdateHelpURL;
					helpLink = ValvaVelErrorData.HelpURLs[ValvaVelErrorOtherDataType.DriveFileTooNew];
					break;
				case ValvaVelErrorCode.ValvaVelNotInstalled:
					title = ValvaVelUIServerResources.ValvaVelNotInstalledTitle;
					// With no display name, as when several errors share this code, the
					// open/reload variant of the message is used.
					if (!String.IsNullOrEmpty(displayName))
						errMsg = String.Format(ValvaVelUIServerResources.ValvaVelNotInstalled, displayName);
					else
						errMsg = ValvaVelUIServerResources.ValvaVelNotInstalledOnOpenRelaod;
					helpLinkName = ValvaVelUIServerResources.ValvaVelInstallURL;
					helpLink = ValvaVelErrorData.HelpURLs[ValvaVelErrorOtherDataType.DriveNotInstalled];
					break;
				case ValvaVelErrorCode.ValvaVelNotRunning:
					title = ValvaVelUIServerResources.ValvaVelNotRunningTitle;
					errMsg = ValvaVelUIServerResources.ValvaVelNotRunning;
					helpLinkName = ValvaVelUIServerResources.ValvaVelNotRunningHelpURL;
					helpLink = ValvaVelErrorData.HelpURLs[ValvaVelErrorOtherDataType.DriveNotRunning];
					break;
				case ValvaVelErrorCode.RevitFileTooNew:
					title = ValvaVelUIServerResources.RevitRequiresUpgradeTitle;
					errMsg = ValvaVelUIServerResources.RevitRequiresUpgrade;
					helpLinkName = ValvaVelUIServerResources.RevitHelpURL;
					helpLink = ValvaVelErrorData.HelpURLs[ValvaVelErrorOtherDataType.RevitFileTooNew];
					break;
				case ValvaVelErrorCode.UnderlyingFileNotFound:
				case ValvaVelErrorCode.UnknownError:
				default:
					//default settings
					break;
			}

			Dictionary<string, string> dialogConfig = new Dictionary<string, string>();

			dialogConfig["title"] = title;
			dialogConfig["errMsg"] = errMsg;
			dialogConfig["helpLinkName"] = helpLinkName;
			dialogConfig["helpLink"] = helpLink;

			return dialogConfig;
		}

		/// <summary>
		/// Guards ReportValvaVelErrorData, which indexes all four keys, against a null or
		/// incomplete configuration.
		/// </summary>
		private static bool IsValidDialogConfig(Dictionary<string, string> config)
		{
			if (config == null)
				return false;

			return config.ContainsKey("title")
					&& config.ContainsKey("errMsg")
					&& config.ContainsKey("helpLinkName")
					&& config.ContainsKey("helpLink");
		}

		internal static void ReportValvaVelErrorData(ValvaVelErrorData errData, string displayName)
		{
			var dialogConfig = GetDialogConfig(errData, displayName);

			// While a journal is replaying, and also for an invalid configuration, only a plain
			// task dialog with the error title and an OK button is shown.
			bool isJournalReplaying = BrowserUtility.IsJournalReplaying();
			if (isJournalReplaying == true || IsValidDialogConfig(dialogConfig) == false)
			{
				TaskDialog dlg = new TaskDialog(ValvaVelUIServerResources.ValvaVelErrorTitle);
				dlg.CommonButtons = TaskDialogCommonButtons.Ok;
				dlg.Show();
			}
			else
			{
				ValvaVelErrorReportDialog dlg = new ValvaVelErrorReportDialog(dialogConfig["title"], dialogConfig["errMsg"], dialogConfig["helpLinkName"], dialogConfig["helpLink"], ContextualHelpType.Url);

				// The Revit process's main window becomes the dialog's owner.
				Process currentProcess = Process.GetCurrentProcess();

				// Show the dialog with the owner set to the current process main window.
				dlg.Show(currentProcess.MainWindowHandle);

				// Records the dialog's message and its OK result as a journal comment. This
				// depends on Application, which OnStartup sets before the server is added.
				Application.WriteJournalComment("Jrn.Data \"TaskDialogResult\", \"" + dialogConfig["errMsg"] + "\", \"Ok\", \"IDOK\"", true);
			}
		}
	}
}
