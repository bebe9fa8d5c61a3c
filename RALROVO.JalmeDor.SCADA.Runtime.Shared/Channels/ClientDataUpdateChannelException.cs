/*
 * An ApplicationException subclass that adds no members of its own and passes a message, an inner
 * exception or serialized state to the base class.
 */
using System ;
using System.Runtime.Serialization;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels
{

    /// <summary>
    /// Together with the SerializationInfo constructor, this attribute allows instances to be
    /// serialized and rebuilt.
    /// </summary>
    [Serializable()]
    public class ClientDataUpdateChannelException : System.ApplicationException
    {
        public ClientDataUpdateChannelException()
        {
        }

        public ClientDataUpdateChannelException(string p_message)
            : base(p_message)
        {
        }

        public ClientDataUpdateChannelException(string p_message, Exception p_exception)
            : base(p_message, p_exception)
        {
        }

        /// <summary>
        /// Called by the runtime when a serialized instance is deserialized.
        /// </summary>
        public ClientDataUpdateChannelException(SerializationInfo p_ser_info, StreamingContext p_stream_context)
            : base(p_ser_info, p_stream_context)
        {
        }
    }

}
