using System;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.Core.BinarySerialization;
using RALROVO.SoftPLC.DataAccess;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    /// <summary>
    /// For  Networked Communicator set HwScadaPriorityUpdate attribute of every item with
    /// item.Guid contained in variableGuids array. HwScadaPriorityUpdate is set for whole communicator,
    /// so setting may be overrided by another client or is overriding setting of another client.
    /// Priority update period is determine by priorityUpdatePeriod property.
    /// </summary>
    public class HwPriorityUpdateRequest : ISerializableMessageObject
    {
        private ISoftPLCDeviceConfiguration m_soft_plc_device_configuration;
        private Guid[] m_variableGuids;
        private TimeSpan m_priorityUpdatePeriod;

        /// <summary>
        /// Ctor for custom serialization.
        /// </summary>
        /// <param name="soft_plc_device_configuration">When method send is successfully
        /// finished, any runtime configuration will depend on some communication section
        /// reserved to deviceConfiguration.</param>
        /// <param name="variableGuids">variable Guids array.</param>
        /// <param name="priorityUpdatePeriod">priority update period.</param>
        public HwPriorityUpdateRequest(ISoftPLCDeviceConfiguration soft_plc_device_configuration, Guid[] variableGuids, TimeSpan priorityUpdatePeriod)
        {
            m_soft_plc_device_configuration = soft_plc_device_configuration;
            m_variableGuids = variableGuids;
            m_priorityUpdatePeriod = priorityUpdatePeriod;
        }

        #region ISerializableMessageObject Members

        /// <summary>
        /// Support for custom serialization.
        /// </summary>
        MessageType IServerMessageObject.MessageType
        {
            get { return MessageType.Req_HwPriorityUpdate; }
        }

        void IMessageObject.Read(System.IO.BinaryReader reader)
        {
            Int32 varCount = reader.ReadInt32();
            if (varCount < 0)
                throw new System.IO.InvalidDataException("Invalid variable count.");
            System.Collections.Generic.List<Guid> variableGuids = new System.Collections.Generic.List<Guid>();

            for (Int32 i = 0; i < varCount; i++)
            {
                variableGuids.Add(new Guid(reader.ReadBytes(16)));
            }
            m_variableGuids = variableGuids.ToArray();

            m_priorityUpdatePeriod = new TimeSpan(reader.ReadInt64());
        }

        void IMessageObject.Send(System.IO.BinaryWriter writer, RALROVO.EvaluationEngine.FBD.Platforms.IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write(m_variableGuids.Length);

            foreach (Guid varGuid in m_variableGuids)
            {
                writer.Write(varGuid.ToByteArray());
            }

            writer.Write(m_priorityUpdatePeriod.Ticks);
        }

        #endregion
    }
}
