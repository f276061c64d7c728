/*
 * Registers a fresh ValvaVel DB server with the host's external resource service at startup, and
 * keeps the host application in a static so that other code can ask whether a journal is
 * replaying.
 */
namespace ConnectedDesktopDB
{
	using Autodesk.Revit.ApplicationServices;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.ExternalService;

	public class ServerApp : IExternalDBApplication
	{
		public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
		{
			return ExternalDBApplicationResult.Succeeded;
		}

		public ExternalDBApplicationResult OnStartup(ControlledApplication application)
		{
			// Stored before anything else, so IsJournalReplaying gives false only until this runs.
			BrowserUtility.Application = application;

			// Register the DB server
			ExternalService externalService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceService);
			// Without the service, no server is registered, yet startup still succeeds.
			if (externalService != null)
			{
				externalService.AddServer(new ValvaVelServer());
			}

			return ExternalDBApplicationResult.Succeeded;
		}
	}

	internal class BrowserUtility
	{
		internal static ControlledApplication Application { get; set; }

		/// <returns>False before startup, when no application is known.</returns>
		internal static bool IsJournalReplaying()
		{
			return Application != null && Application.IsJournalPlaying();
		}
	}
}
