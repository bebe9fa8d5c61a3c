/*
 * Contract for removing a given socket server from a listener.
 */
namespace RALROVO.SoftPLC.DataAccess.Server
{
	public interface IListener
	{
		void 					RemoveServer (SocketServer server);
	}
}
