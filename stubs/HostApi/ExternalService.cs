// Stands in for the host application's external service API, which can't be had here.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExternalService
{
	public class ExternalServiceId
	{
	}

	public static class ExternalServices
	{
		public static class BuiltInExternalServices
		{
			public static ExternalServiceId ExternalResourceService { get; } = new ExternalServiceId();
			public static ExternalServiceId ExternalResourceUIService { get; } = new ExternalServiceId();
		}
	}

	/// <summary>
	/// One service per id, made on first request and kept for the whole process.
	/// </summary>
	public static class ExternalServiceRegistry
	{
		private static Dictionary<ExternalServiceId, ExternalService> m_services = new Dictionary<ExternalServiceId, ExternalService>();

		public static ExternalService GetService(ExternalServiceId serviceId)
		{
			if (!m_services.ContainsKey(serviceId))
				m_services[serviceId] = new ExternalService();
			return m_services[serviceId];
		}
	}

	public class ExternalService
	{
		private Dictionary<Guid, IExternalServer> m_servers = new Dictionary<Guid, IExternalServer>();

		/// <summary>
		/// A server added again under the same id replaces the one before it.
		/// </summary>
		public void AddServer(IExternalServer server)
		{
			m_servers[server.GetServerId()] = server;
		}

		public IExternalServer GetServer(Guid serverId)
		{
			IExternalServer server;
			return m_servers.TryGetValue(serverId, out server) ? server : null;
		}

		public IList<Guid> GetRegisteredServerIds()
		{
			return new List<Guid>(m_servers.Keys);
		}
	}

	public interface IExternalServer
	{
		Guid GetServerId();
		ExternalServiceId GetServiceId();
		string GetName();
		string GetVendorId();
		string GetDescription();
	}
}
