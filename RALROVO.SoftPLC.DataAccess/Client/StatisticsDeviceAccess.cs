/*
 * Implements the statistics interface by sending a basic-statistics request through the socket
 * client given at construction and unwrapping the typed reply.
 */
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public class StatisticsDeviceAccess : ISoftPLCStatistics
	{
		private SocketClient m_socket_client;

		public StatisticsDeviceAccess (SocketClient socket_client)
		{
			m_socket_client = socket_client;
		}

		public BasicDeviceStatistics BasicStatistics
		{
			get
			{
				GetBasicDeviceStatisticsRequest req = new GetBasicDeviceStatisticsRequest (null);
				SoftPLC.DataAccess.Server.BasicDeviceStatisticsResult res = m_socket_client.SendObject (req, false) as SoftPLC.DataAccess.Server.BasicDeviceStatisticsResult;
				if (res != null)
					return res.Value;
				// A missing or differently typed reply yields the default struct, with both
				// durations 0 and Status Unknown.
				return new BasicDeviceStatistics ();
			}
		}
	}
}
