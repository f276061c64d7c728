// Stands in for the host application's own task dialog, which can't be had here: it prints to
// standard output and reads its answers from standard input.
using System;
using Autodesk.Revit.UI;

namespace Autodesk.Windows
{
	public enum TaskDialogIcon
	{
		Information
	}

	public enum TaskDialogCommonButtons
	{
		Ok
	}

	public enum TaskDialogNotification
	{
		HyperlinkClicked
	}

	public class TaskDialogNotificationArgs
	{
		public TaskDialogNotification Notification { get; set; }
	}

	/// <returns>True to close the dialog.</returns>
	public delegate bool TaskDialogCallback(TaskDialog taskDialog, TaskDialogNotificationArgs args, object callbackData);

	public class TaskDialog
	{
		public string WindowTitle { get; set; }
		public string MainInstruction { get; set; }
		public string FooterText { get; set; }
		public TaskDialogIcon MainIcon { get; set; }
		public bool EnableHyperlinks { get; set; }
		public bool AllowDialogCancellation { get; set; }
		public TaskDialogCommonButtons CommonButtons { get; set; }
		public int DefaultButton { get; set; }
		public TaskDialogCallback Callback { get; set; }

		/// <summary>
		/// A line "link" clicks the footer hyperlink; an empty line or the end of input presses OK.
		/// </summary>
		public void Show(IntPtr owner)
		{
			DialogOutput.Print(WindowTitle, MainInstruction, FooterText);
			string line;
			while (!string.IsNullOrEmpty(line = Console.ReadLine()))
			{
				TaskDialogNotificationArgs args = new TaskDialogNotificationArgs { Notification = TaskDialogNotification.HyperlinkClicked };
				if (line.Trim() == "link" && Callback != null && Callback(this, args, null))
					return;
			}
		}
	}
}
