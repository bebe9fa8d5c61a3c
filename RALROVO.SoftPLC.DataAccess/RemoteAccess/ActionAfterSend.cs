/*
 * Tells a message sender, after each send, whether to read a response and whether it should be
 * called again.
 */
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.RemoteAccess
{
	public enum ActionAfterSend
	{
		ReceiveResponseAndReturn,
		DontReceiveResponseAndCallMeOnceMore,
		ReceiveResponseAndCallMeOnceMore,
	}
}
