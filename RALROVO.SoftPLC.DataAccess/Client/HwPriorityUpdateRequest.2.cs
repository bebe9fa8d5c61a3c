/*
 * Asks the device to refresh a set of variables, identified by Guid, with priority at a given
 * period. Send writes the message type, the period as ticks, a count and 16 bytes per Guid. Read
 * and ReadNonBlock parse the same layout after the message type, and GenerateResponse passes the
 * ids and period to SetHwPriorityUpdate. No reply message is produced.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    public class HwPriorityUpdateRequest : IServerMessageObject
    {
        private ISoftPLCDeviceConfiguration m_SoftPlcDeviceConfiguration;
        private Guid[] m_VariableIdsToUpdate;
        private TimeSpan m_PriorityUpdatePeriod;

        /// <summary>
        /// Server-side form: the ids and the period stay at null and TimeSpan.MinValue until a read
        /// fills them.
        /// </summary>
        public HwPriorityUpdateRequest(ISoftPLCDeviceConfiguration softPlcDeviceConfiguration)
            : this(softPlcDeviceConfiguration, null, TimeSpan.MinValue) { }

        public HwPriorityUpdateRequest(ISoftPLCDeviceConfiguration softPlcDeviceConfiguration, Guid[] variableIdsToUpdate, TimeSpan priorityUpdatePeriod)
        {
            this.m_SoftPlcDeviceConfiguration = softPlcDeviceConfiguration;
            this.m_VariableIdsToUpdate = variableIdsToUpdate;
            this.m_PriorityUpdatePeriod = priorityUpdatePeriod;
        }

        public IMessageObject GenerateResponse()
        {
            if (this.m_SoftPlcDeviceConfiguration != null)
            {
                this.m_SoftPlcDeviceConfiguration.SetHwPriorityUpdate(this.m_VariableIdsToUpdate, this.m_PriorityUpdatePeriod);
            }
            // Null is returned whether or not a configuration is attached, so the sender gets no
            // reply object for this request.
            return null;
        }

        public MessageType MessageType
        {
            get { return MessageType.Req_SetHwPriorityUpdate; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { return; }
        }

        public void Read(BinaryReader reader)
        {
            // Message type has already been read!
            this.m_PriorityUpdatePeriod = TimeSpan.FromTicks(reader.ReadInt64());
            // The count is capped at 100 ids. A negative count makes the array allocation throw
            // OverflowException.
            Int32 len = reader.ReadInt32();
            if (len > 100)
            {
                throw new ArgumentOutOfRangeException("Cannot set so many HW priority updates.");
            }
            this.m_VariableIdsToUpdate = new Guid[len];
            for (Int32 i = 0; i < len; ++i)
            {
                // Each id is 16 raw bytes in the order Guid.ToByteArray produces in Send. If the
                // stream ends early, fewer bytes come back and the Guid constructor throws.
                m_VariableIdsToUpdate[i] = new Guid(reader.ReadBytes(16));
            }
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // Message type has already been read!
            await Helpers.EnsureByteCount(dataCommunicator, stream, 8);
            // Byte counts are awaited before each read, so the little-endian conversion runs only
            // on data already received. The 8-byte period comes first, matching Read.
            this.m_PriorityUpdatePeriod = TimeSpan.FromTicks(RALROVO.Core.Platforms.GenericBitConverter.ReadInt64(RALROVO.Core.Platforms.Endianness.LittleEndian, stream));
            await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
            Int32 count = RALROVO.Core.Platforms.GenericBitConverter.ReadInt32(RALROVO.Core.Platforms.Endianness.LittleEndian, stream);
            // Same 100-id cap as Read, and a negative count again throws when the array is
            // allocated.
            if (count > 100)
            {
                throw new ArgumentOutOfRangeException("Cannot set so many HW priority updates.");
            }
            this.m_VariableIdsToUpdate = new Guid[count];
            for (Int32 i = 0; i < count; ++i)
            {
                // Each id is awaited separately, so a large set can arrive over several receives.
                await Helpers.EnsureByteCount(dataCommunicator, stream, 16);
                this.m_VariableIdsToUpdate[i] = new Guid(RALROVO.Core.Platforms.GenericBitConverter.ReadBytes(stream, 16));
            }
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((Int32)MessageType.Req_SetHwPriorityUpdate);
            writer.Write(this.m_PriorityUpdatePeriod.Ticks);
            // A null id array is written as count 0. For three ids the layout is 4 bytes of type,
            // 8 bytes of ticks, 4 bytes of count and 48 bytes of ids, 64 bytes in all.
            if (this.m_VariableIdsToUpdate != null)
            {
                writer.Write(this.m_VariableIdsToUpdate.Length);
                for(Int32 i = 0; i < this.m_VariableIdsToUpdate.Length; ++i)
                {
                    writer.Write(this.m_VariableIdsToUpdate[i].ToByteArray());
                }
            }
            else
            {
                writer.Write(0);
            }
        }
    }
}
