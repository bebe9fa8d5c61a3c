/*
 * Server-side message that, besides reading and sending itself, builds the message to send back.
 */
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.RemoteAccess
{
	public interface IServerMessageObject : IMessageObject
	{
		IMessageObject				GenerateResponse ();
	}
}
