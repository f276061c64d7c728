// Stands in for the host application's UI API, which can't be had here: its dialogs print to
// standard output.
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.UI
{
	public enum Result
	{
		Succeeded
	}

	public class UIControlledApplication
	{
		public UIControlledApplication(ControlledApplication controlledApplication)
		{
			ControlledApplication = controlledApplication;
		}

		public ControlledApplication ControlledApplication { get; }
	}

	public interface IExternalApplication
	{
		Result OnStartup(UIControlledApplication application);
		Result OnShutdown(UIControlledApplication application);
	}

	public enum ExternalResourceUIBrowseResultType
	{
	}

	public interface IExternalResourceUIServer : IExternalServer
	{
		Guid GetDBServerId();
		void HandleBrowseResult(ExternalResourceUIBrowseResultType resultType, string browsingItemPath);
		void HandleLoadResourceResults(Document document, IList<ExternalResourceLoadData> loadDataList);
	}

	public enum TaskDialogCommonButtons
	{
		Ok
	}

	public enum TaskDialogIcon
	{
		TaskDialogIconWarning
	}

	public class TaskDialog
	{
		private string m_title;

		public TaskDialog(string title)
		{
			m_title = title;
		}

		public string MainInstruction { get; set; }
		public string MainContent { get; set; }
		public TaskDialogCommonButtons CommonButtons { get; set; }
		public TaskDialogIcon MainIcon { get; set; }
		public bool TitleAutoPrefix { get; set; }

		/// <summary>
		/// Icon, buttons and TitleAutoPrefix are not used here, and this returns nothing, unlike
		/// the host's Show, which returns the button pressed.
		/// </summary>
		public void Show()
		{
			DialogOutput.Print(m_title, MainInstruction, MainContent);
		}
	}

	public enum ContextualHelpType
	{
		Url
	}

	public class ContextualHelp
	{
		private string m_helpPath;

		/// <summary>
		/// The help type is ignored, and Launch only prints "Opening" and the path, where the
		/// host's help opens the address.
		/// </summary>
		public ContextualHelp(ContextualHelpType helpType, string helpPath)
		{
			m_helpPath = helpPath;
		}

		public void Launch()
		{
			Console.WriteLine("Opening " + m_helpPath);
		}
	}

	/// <summary>
	/// Prints what a person would see of a dialog: its title, then each text it has.
	/// </summary>
	internal static class DialogOutput
	{
		internal static void Print(string title, params string[] texts)
		{
			Console.WriteLine("[" + title + "]");
			foreach (string text in texts)
			{
				if (!string.IsNullOrEmpty(text))
					Console.WriteLine(text);
			}
		}
	}
}

namespace Autodesk.Revit.Attributes
{
	public enum JournalingMode
	{
		NoCommandData
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class JournalingAttribute : Attribute
	{
		public JournalingAttribute(JournalingMode mode)
		{
		}
	}
}
