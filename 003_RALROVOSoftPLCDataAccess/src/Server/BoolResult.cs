using System;
using System.IO;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    [Serializable()]
    public class BoolResult : IMessageObject
    {
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_Boolean; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { }
        }

        public void Read(BinaryReader reader)
        {
            m_value = reader.ReadBoolean();
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_Boolean);
            writer.Write(m_value);
        }

        #endregion
        private bool m_value;

        /// <summary>
        /// Value
        /// </summary>
        public bool Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// BoolResult
        /// </summary>
        public BoolResult()
            : this(false)
        {
        }
        /// <summary>
        /// BoolResult
        /// </summary>
        public BoolResult(bool val)
        {
            m_value = val;
        }
    }
}
