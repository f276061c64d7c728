// Plays the host application's part, and no more: it starts the plug-in from its manifest, loads
// the files named on the command line through the plug-in's DB server, opens them as the host
// would, and hands the loads to the plug-in's UI server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;

List<string> paths = new List<string>(args);
ControlledApplication application = new ControlledApplication(paths.Remove("--journal"));
UIControlledApplication uiApplication = new UIControlledApplication(application);
List<object> addIns = new List<object>();

string folder = AppContext.BaseDirectory;
foreach (XElement addIn in XElement.Load(Path.Combine(folder, "ConnectedDesktopUI.addin")).Elements("AddIn"))
{
	object instance = Assembly.LoadFrom(Path.Combine(folder, (string)addIn.Element("Assembly"))).CreateInstance((string)addIn.Element("FullClassName"));
	if ((string)addIn.Attribute("Type") == "DBApplication")
		((IExternalDBApplication)instance).OnStartup(application);
	else
		((IExternalApplication)instance).OnStartup(uiApplication);
	addIns.Add(instance);
}

ExternalService resourceService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceService);
ExternalService uiService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceUIService);
foreach (Guid uiServerId in uiService.GetRegisteredServerIds())
{
	IExternalResourceUIServer uiServer = (IExternalResourceUIServer)uiService.GetServer(uiServerId);
	IExternalResourceServer server = (IExternalResourceServer)resourceService.GetServer(uiServer.GetDBServerId());
	List<ExternalResourceLoadData> loads = new List<ExternalResourceLoadData>();
	foreach (string path in paths)
	{
		LinkLoadContent content = new LinkLoadContent();
		ExternalResourceLoadData loadData = new ExternalResourceLoadData(new ExternalResourceReference(server.GetServerId(), path), content);
		server.LoadResource(loadData.GetLoadRequestId(), loadData.GetExternalResourceReference(), content);
		content.GetLinkLoadResult().LoadResult = Open(content);
		loads.Add(loadData);
	}
	uiServer.HandleLoadResourceResults(new Document(), loads);
}

foreach (object addIn in addIns)
{
	if (addIn is IExternalDBApplication dbApplication)
		dbApplication.OnShutdown(application);
	else
		((IExternalApplication)addIn).OnShutdown(uiApplication);
}

/// <summary>
/// Opens the link at the path that the server set: a DWG starts with the bytes "AC".
/// </summary>
static LinkLoadResultType Open(LinkLoadContent content)
{
	if (content.LoadStatus != ExternalResourceLoadStatus.Success)
		return LinkLoadResultType.LinkNotLoadedOtherReason;
	if (!File.Exists(content.LinkDataPath))
		return LinkLoadResultType.LinkNotFound;
	using (BinaryReader reader = new BinaryReader(File.OpenRead(content.LinkDataPath)))
		return reader.ReadBytes(2) is [(byte)'A', (byte)'C'] ? LinkLoadResultType.LinkLoaded : LinkLoadResultType.LinkNotOpenable;
}
