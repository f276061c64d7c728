// Stands in for the host application's database API, which can't be had here.
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB
{
	public class Document
	{
	}

	public class ExternalResourceReference
	{
		public ExternalResourceReference(Guid serverId, string inSessionPath)
		{
			ServerId = serverId;
			InSessionPath = inSessionPath;
		}

		/// <summary>
		/// The id of the DB server that serves the resource.
		/// </summary>
		public Guid ServerId { get; }
		public string InSessionPath { get; }
	}

	public class ExternalResourceLoadData
	{
		private ExternalResourceReference m_reference;
		private ExternalResourceLoadContent m_loadContent;
		private Guid m_loadRequestId = Guid.NewGuid();

		public ExternalResourceLoadData(ExternalResourceReference reference, ExternalResourceLoadContent loadContent)
		{
			m_reference = reference;
			m_loadContent = loadContent;
		}

		public ExternalResourceLoadStatus LoadStatus
		{
			get { return m_loadContent.LoadStatus; }
		}

		public ExternalResourceReference GetExternalResourceReference()
		{
			return m_reference;
		}

		public Guid GetLoadRequestId()
		{
			return m_loadRequestId;
		}

		public ExternalResourceLoadContent GetLoadContent()
		{
			return m_loadContent;
		}
	}

	public class ExternalResourceLoadContent
	{
		/// <summary>
		/// Set by the DB server that loads the resource, or by the host.
		/// </summary>
		public ExternalResourceLoadStatus LoadStatus { get; set; }
	}

	public class LinkLoadContent : ExternalResourceLoadContent
	{
		private LinkLoadResult m_linkLoadResult = new LinkLoadResult();

		/// <summary>
		/// Where the DB server put the linked file for the host to open.
		/// </summary>
		public string LinkDataPath { get; set; }

		/// <summary>
		/// The host sets its LoadResult after it has tried to open the link.
		/// </summary>
		public LinkLoadResult GetLinkLoadResult()
		{
			return m_linkLoadResult;
		}
	}

	public class LinkLoadResult
	{
		public LinkLoadResultType LoadResult { get; set; }
	}

	public enum LinkLoadResultType
	{
		Uninitialized,
		LinkLoaded,
		LinkNotFound,
		LinkNotOpenable,
		LinkOpenAsHost,
		LinkWorksharingMismatchSameModel,
		LinkWorksharingMismatchSameCentral,
		LinkNotLoadedOtherReason,
		LinkPossiblyUpgrade,
		ExternalServerNotFound,
		LinkAlreadyExists,
		ViewReferenceCannotChange,
		LinkUsedInstance
	}

	public enum ExternalResourceLoadStatus
	{
		Uninitialized,
		Success,
		Failure,
		ResourceAlreadyCurrent
	}

	public interface IExternalResourceServer : IExternalServer
	{
		void LoadResource(Guid loadRequestId, ExternalResourceReference resourceReference, ExternalResourceLoadContent loadContent);
	}

	public enum ExternalDBApplicationResult
	{
		Succeeded
	}

	public interface IExternalDBApplication
	{
		ExternalDBApplicationResult OnStartup(ControlledApplication application);
		ExternalDBApplicationResult OnShutdown(ControlledApplication application);
	}
}

namespace Autodesk.Revit.ApplicationServices
{
	public class ControlledApplication
	{
		private bool m_isJournalPlaying;

		/// <param name="isJournalPlaying">Whether the host was started to replay a journal.</param>
		public ControlledApplication(bool isJournalPlaying)
		{
			m_isJournalPlaying = isJournalPlaying;
		}

		public bool IsJournalPlaying()
		{
			return m_isJournalPlaying;
		}

		public void WriteJournalComment(string comment, bool timeStamp)
		{
			Console.WriteLine("' " + comment);
		}
	}
}
