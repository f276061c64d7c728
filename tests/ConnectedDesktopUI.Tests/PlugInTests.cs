/*
 * Drives both plug-in applications as the host would, through the process-wide service registry
 * and console. Start registers the servers and points VALVAVEL_DRIVE at a fresh temporary folder.
 * Load sends one path through the DB server that the UI server names and queues the load. Report
 * hands every queued load to the UI server while Capture answers the dialogs from given input and
 * collects what they print. The assertions count titles, help launches and journal lines in that
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using ConnectedDesktopDB;
using Xunit;

// The tests share the host's static service registry and the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectedDesktopUI.Tests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own drive folder and load
	/// list, and Dispose runs after it.
	/// </summary>
	public class PlugInTests : IDisposable
	{
		private static readonly Guid DBServerId = new Guid("BADDC547-D952-4D29-AE01-16E71E75AA63");
		private static readonly Guid UIServerId = new Guid("314DE911-0991-4787-A0FD-914BE9138034");

		private string m_drive = Directory.CreateTempSubdirectory().FullName;
		private List<ExternalResourceLoadData> m_loads = new List<ExternalResourceLoadData>();
		/// <summary>
		/// The UI application: the DB one is named in full in Start, since both are called
		/// ServerApp.
		/// </summary>
		private ServerApp m_uiApp = new ServerApp();
		private UIControlledApplication m_application;

		public void Dispose()
		{
			// The variable is process-wide, so it is cleared here, or the next test would start
			// with this test's folder.
			Environment.SetEnvironmentVariable("VALVAVEL_DRIVE", null);
			Directory.Delete(m_drive, true);
		}

		/// <summary>
		/// Starts both applications as the host does, with the drive at a new folder.
		/// </summary>
		private void Start(bool isJournalPlaying)
		{
			ControlledApplication application = new ControlledApplication(isJournalPlaying);
			new ConnectedDesktopDB.ServerApp().OnStartup(application);
			m_application = new UIControlledApplication(application);
			m_uiApp.OnStartup(m_application);
			// LoadResource reads the variable on every call, so tests may change or clear it after
			// Start and before each Load.
			Environment.SetEnvironmentVariable("VALVAVEL_DRIVE", m_drive);
		}

		private static ExternalService Service(ExternalServiceId serviceId)
		{
			return ExternalServiceRegistry.GetService(serviceId);
		}

		private static IExternalResourceUIServer UIServer()
		{
			return (IExternalResourceUIServer)Service(ExternalServices.BuiltInExternalServices.ExternalResourceUIService).GetServer(UIServerId);
		}

		/// <summary>
		/// Loads the path through the DB server that the UI server names, as the host does.
		/// </summary>
		private ExternalResourceLoadContent Load(string path, ExternalResourceLoadContent content)
		{
			// If the UI server names an id that no DB server was added under, server is null here
			// and the next line throws.
			IExternalResourceServer server = (IExternalResourceServer)Service(ExternalServices.BuiltInExternalServices.ExternalResourceService).GetServer(UIServer().GetDBServerId());
			ExternalResourceLoadData loadData = new ExternalResourceLoadData(new ExternalResourceReference(server.GetServerId(), path), content);
			server.LoadResource(loadData.GetLoadRequestId(), loadData.GetExternalResourceReference(), content);
			// Queued whatever its status, since Report hands every load to the UI server.
			m_loads.Add(loadData);
			return content;
		}

		/// <returns>What the dialogs printed while the input answered them.</returns>
		private static string Capture(string input, Action action)
		{
			StringWriter output = new StringWriter();
			// The stub dialogs write to Console.Out and read their answers line by line from
			// Console.In; an empty string answers OK at once, because ReadLine gives null.
			Console.SetOut(output);
			Console.SetIn(new StringReader(input));
			action();
			return output.ToString();
		}

		private string Report(string input)
		{
			return Capture(input, () => UIServer().HandleLoadResourceResults(new Document(), m_loads));
		}

		private static int Count(string output, string text)
		{
			// For example, "x[T]y[T]" split on "[T]" gives three parts, so the count is 2.
			return output.Split(text).Length - 1;
		}

		[Fact]
		public void StartRegistersBothServers()
		{
			// Null on the first start in the process, otherwise the server that an earlier test
			// registered.
			IExternalServer before = Service(ExternalServices.BuiltInExternalServices.ExternalResourceService).GetServer(DBServerId);
			Start(false);

			IExternalServer dbServer = Service(ExternalServices.BuiltInExternalServices.ExternalResourceService).GetServer(DBServerId);
			Assert.IsType<ValvaVelServer>(dbServer);
			// Each startup adds a new ValvaVelServer under the same id, which replaces the earlier
			// one.
			Assert.NotSame(before, dbServer);
			Assert.IsType<ConnectedDesktopUIServer>(UIServer());
			Assert.Equal(Result.Succeeded, m_uiApp.OnShutdown(m_application));
		}

		[Fact]
		public void DriveErrorsAreReportedOncePerCode()
		{
			Start(false);
			// The drive folder exists but is empty, so both loads fail with
			// UnderlyingFileNotFound.
			Load("a.dwg", new LinkLoadContent());
			Load("b.dwg", new LinkLoadContent());
			Environment.SetEnvironmentVariable("VALVAVEL_DRIVE", null);
			// With the variable cleared, this fails with ValvaVelNotInstalled, kept under the
			// display name "c.dwg" from Path.GetFileName.
			Load("folder/c.dwg", new LinkLoadContent());

			// The first line clicks a footer link once; the later empty lines press OK.
			string output = Report("link\n\n\n");

			// The two not-found loads are expected to share a single dialog, and two dialogs in
			// all should write a journal line.
			Assert.Equal(1, Count(output, "[" + ValvaVelUIServerResources.ValvaVelErrorTitle + "]"));
			Assert.Contains(ValvaVelUIServerResources.AutodeskDirveGenericError, output);
			Assert.Contains(String.Format(ValvaVelUIServerResources.ValvaVelNotInstalled, "c.dwg"), output);
			Assert.Equal(1, Count(output, "Opening " + ValvaVelErrorData.HelpURLs[ValvaVelErrorOtherDataType.SecondaryURL]));
			Assert.Equal(2, Count(output, "Jrn.Data \"TaskDialogResult\""));
		}

		[Fact]
		public void SeveralUninstalledFilesShareTheOpenReloadText()
		{
			Start(false);
			// Cleared before loading, so both loads fail with ValvaVelNotInstalled.
			Environment.SetEnvironmentVariable("VALVAVEL_DRIVE", null);
			Load("a.dwg", new LinkLoadContent());
			Load("b.dwg", new LinkLoadContent());

			string output = Report("");

			Assert.Equal(1, Count(output, "[" + ValvaVelUIServerResources.ValvaVelNotInstalledTitle + "]"));
			Assert.Contains(ValvaVelUIServerResources.ValvaVelNotInstalledOnOpenRelaod, output);
		}

		[Fact]
		public void MissingDriveFolderMeansNotRunning()
		{
			Start(false);
			// The variable is set, but the folder does not exist, so Directory.Exists fails and
			// the load counts as not running.
			Environment.SetEnvironmentVariable("VALVAVEL_DRIVE", Path.Combine(m_drive, "unmounted"));
			ExternalResourceLoadContent content = Load("a.dwg", new LinkLoadContent());

			ValvaVelServer server = (ValvaVelServer)Service(ExternalServices.BuiltInExternalServices.ExternalResourceService).GetServer(DBServerId);
			Assert.Equal(ExternalResourceLoadStatus.Failure, content.LoadStatus);
			Assert.Equal(ValvaVelErrorCode.ValvaVelNotRunning, server.GetInternalError(m_loads[0].GetLoadRequestId()).ErrorCode);
		}

		[Fact]
		public void LinkLoadResultsAreReportedUnlessLoaded()
		{
			Start(false);
			// The file begins with "AC", so every load of a.dwg through the server succeeds, and
			// the load result set afterwards stands for what the host made of it.
			File.WriteAllText(Path.Combine(m_drive, "a.dwg"), "AC1032");
			((LinkLoadContent)Load("a.dwg", new LinkLoadContent())).GetLinkLoadResult().LoadResult = LinkLoadResultType.LinkNotOpenable;
			((LinkLoadContent)Load("a.dwg", new LinkLoadContent())).GetLinkLoadResult().LoadResult = LinkLoadResultType.LinkLoaded;
			Load("a.dwg", new LinkLoadContent()).LoadStatus = ExternalResourceLoadStatus.ResourceAlreadyCurrent;
			// Queued without going through the server, so its status stays Uninitialized and no
			// error is kept for its request id.
			m_loads.Add(new ExternalResourceLoadData(new ExternalResourceReference(DBServerId, "a.dwg"), new LinkLoadContent()));
			// A plain load content: the server still reports success, but it has no link path or
			// link load result to set.
			Load("a.dwg", new ExternalResourceLoadContent());

			string output = Report("");

			// Of the five queued loads, the assertions expect two loading-error dialogs: one pairs
			// the not-openable text with the file name, and the unknown-error text appears as
			// well.
			Assert.Equal(2, Count(output, "[" + ValvaVelUIServerResources.LoadingErrorTitle + "]"));
			Assert.Contains(ValvaVelUIServerResources.LinkNotOpenableError + Environment.NewLine + String.Format(ValvaVelUIServerResources.LoadingError, "a.dwg"), output);
			Assert.Contains(ValvaVelUIServerResources.ValvaVelUnknownError, output);
		}

		[Fact]
		public void JournalReplayShowsThePlainDialogWithoutAJournalLine()
		{
			// The drive folder is empty, so the load fails with UnderlyingFileNotFound while a
			// journal is replaying.
			Start(true);
			Load("a.dwg", new LinkLoadContent());

			// The whole output is just the title line: no message text, no help launch and no
			// journal line.
			Assert.Equal("[" + ValvaVelUIServerResources.ValvaVelErrorTitle + "]" + Environment.NewLine, Report(""));
		}

		[Theory]
		[InlineData(ValvaVelErrorCode.ValvaVelFileTooNew, "ValvaVelRequiresUpdateTitle", ValvaVelErrorOtherDataType.DriveFileTooNew)]
		[InlineData(ValvaVelErrorCode.ValvaVelNotInstalled, "ValvaVelNotInstalledTitle", ValvaVelErrorOtherDataType.DriveNotInstalled)]
		[InlineData(ValvaVelErrorCode.ValvaVelNotRunning, "ValvaVelNotRunningTitle", ValvaVelErrorOtherDataType.DriveNotRunning)]
		[InlineData(ValvaVelErrorCode.RevitFileTooNew, "RevitRequiresUpgradeTitle", ValvaVelErrorOtherDataType.RevitFileTooNew)]
		[InlineData(ValvaVelErrorCode.UnderlyingFileNotFound, "ValvaVelErrorTitle", ValvaVelErrorOtherDataType.SecondaryURL)]
		public void EachErrorCodeHasItsTitleAndHelpAddress(ValvaVelErrorCode errorCode, string titleKey, ValvaVelErrorOtherDataType helpKey)
		{
			Start(false);
			// The single "link" line clicks the footer link, so the help address for the code is
			// launched and printed.
			string output = Capture("link\n", () => ValvaVelUIUtils.ReportValvaVelErrorData(new ValvaVelErrorData(errorCode, "a.dwg"), "a.dwg"));

			Assert.StartsWith("[" + ValvaVelUIServerResources.ResourceManager.GetString(titleKey) + "]", output);
			Assert.Contains("Opening " + ValvaVelErrorData.HelpURLs[helpKey], output);
		}

		[Fact]
		public void ResultTypeWithoutACaseGivesTheUnknownError()
		{
			// 99 is not a member of LinkLoadResultType, whose last member is 12, so no case
			// matches it.
			Assert.Equal(ValvaVelUIServerResources.ValvaVelUnknownError, ValvaVelUIUtils.GetLinkLoadResultTypeStr((LinkLoadResultType)99));
		}
	}
}
