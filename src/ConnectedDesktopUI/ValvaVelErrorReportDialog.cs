/*
 * Shows a load error as an information task dialog whose footer hyperlink opens contextual help.
 * The footer link's href is only "#", so a click is handled by the callback rather than by
 * navigation. The callback reads m_helpLink and m_linkType when the click happens, so setting them
 * after the callback is assigned still gives it the right values.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Autodesk.Revit.Attributes;

namespace ConnectedDesktopUI
{
	[Journaling(JournalingMode.NoCommandData)]
	internal class ValvaVelErrorReportDialog : Autodesk.Windows.TaskDialog
	{
		private string m_helpLink;
		private ContextualHelpType m_linkType;

		internal ValvaVelErrorReportDialog(string title, string errorMessage, string helpLinkName, string helpLink, ContextualHelpType linkType)
		{
			this.WindowTitle = title;
			this.MainInstruction = errorMessage;
			this.FooterText = "<a href=\"#\">" + helpLinkName + "</a>";

			this.MainIcon = Autodesk.Windows.TaskDialogIcon.Information;

			this.EnableHyperlinks = true;
			this.AllowDialogCancellation = true;
			this.CommonButtons = Autodesk.Windows.TaskDialogCommonButtons.Ok;
			this.DefaultButton = 1;
			this.Callback = (_taskDialog, _args, _callbackData) =>
			{
				if (_args.Notification == TaskDialogNotification.HyperlinkClicked)
				{ // Received when the user clicks on a hyperlink in the footer
					ContextualHelp help = new ContextualHelp(m_linkType, m_helpLink);
					help.Launch();
				}
				return false;
			};

			this.m_helpLink = helpLink;
			this.m_linkType = linkType;
		}
	} //end of class
}
