/*
 * Contract for a typed protocol message: it reads itself from a binary reader, or asynchronously
 * from a communicator's stream, and writes itself for a target platform. Send reports through its
 * ref parameter whether a response follows and whether to repeat the call.
 */
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.RemoteAccess {
    public interface IMessageObject {
        MessageType             MessageType { get; }
        IMessageObject          LastReceivedMessage { set; }

        void                    Read (BinaryReader reader);
        void                    Send (BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send);

        Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream);
    }
}
