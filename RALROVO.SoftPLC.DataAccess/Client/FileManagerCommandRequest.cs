/*
 * Carries one file-manager command between the client and the SoftPLC runtime. Send writes the
 * message type, the command type and the fields for that command, and for SendFile it streams the
 * local file right after them. Read parses the same fields in the same order once the message type
 * has been consumed, and for an incoming SendFile it hands the reader on so the file content is
 * saved. GenerateResponse runs the parsed command against the device configuration and wraps the
 * result in a FileManagerCommandResponse that keeps the reader, the interrupt sender and the
 * cancel delegate. SendFile is the shared chunked transfer routine, framing each chunk as an Int16
 * length followed by that many bytes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    public class FileManagerCommandRequest : IServerMessageObject
    {
        /// <summary>
        /// Chunk size for SendFile. It fits in an Int16, and a chunk of exactly this length tells
        /// the loop that more data may follow.
        /// </summary>
        internal const short FILE_TRANSFER_BUFFER_SIZE = 16384;
        /// <summary>
        /// Written in place of a chunk length to mark an aborted transfer, and compared against
        /// Int16 values read back from the peer.
        /// </summary>
        internal const short FILE_TRANSFER_INTERRUPTED = -1;
        /// <summary>
        /// Number of bytes SendFile copies from the reader to the writer after the peer sends the
        /// interrupt marker.
        /// </summary>
        internal const short RANDOM_BUFFER_LEN = 50;

        private BinaryReader m_reader;
        private Stream m_InputStream;

        private SendDataDelegate m_interrupt_sender;
        private CancelFileTransferDelegate m_cancel_file_transfer;

        private ISoftPLCDeviceConfiguration m_soft_plc_device_configuration;
        private FileManagerCommand m_file_manager_command;

        public FileManagerCommandRequest(BinaryReader reader, SendDataDelegate interrupt_sender, CancelFileTransferDelegate cancel_file_transfer, ISoftPLCDeviceConfiguration device_configuration)
            : this(reader, interrupt_sender, cancel_file_transfer, device_configuration, null) { }

        /// <summary>
        /// Used with a command to send from the client side, or without one before Read fills it
        /// in. The reader, delegates and configuration are passed on to the response.
        /// </summary>
        public FileManagerCommandRequest(BinaryReader reader, SendDataDelegate interrupt_sender, CancelFileTransferDelegate cancel_file_transfer, ISoftPLCDeviceConfiguration device_configuration, FileManagerCommand file_manager_command)
        {
            this.m_InputStream = null;
            this.m_reader = reader;
            this.m_interrupt_sender = interrupt_sender;
            this.m_cancel_file_transfer = cancel_file_transfer;
            this.m_soft_plc_device_configuration = device_configuration;
            this.m_file_manager_command = file_manager_command;
        }
        /// <summary>
        /// Takes a stream in place of a reader and leaves the reader null, so a response generated
        /// from this instance gets no reader.
        /// </summary>
        public FileManagerCommandRequest(Boolean disamig, System.IO.Stream stream, SendDataDelegate interrupt_sender, CancelFileTransferDelegate cancel_file_transfer, ISoftPLCDeviceConfiguration device_configuration)
            : this( null,  interrupt_sender,  cancel_file_transfer,  device_configuration, null)
        {
            this.m_InputStream = stream;
        }

        public CancelFileTransferDelegate CancelFileTransfer
        {
            get { return m_cancel_file_transfer; }
        }

        public IMessageObject GenerateResponse()
        {
            // With a configuration, the command is executed here through ExecuteFileManagerCommand
            // with the cancel delegate. Without one, nothing is executed and the response carries
            // a None result with no reader, sender, cancel delegate or configuration.
            if (m_soft_plc_device_configuration != null)
            {
                return new FileManagerCommandResponse(m_reader, m_interrupt_sender,
                    m_soft_plc_device_configuration.ExecuteFileManagerCommand(m_file_manager_command, m_cancel_file_transfer),
                    m_cancel_file_transfer, m_soft_plc_device_configuration);
            }
            else
            {
                return new FileManagerCommandResponse(null, null, new FileManagerCommandResult(FileManagerCommandType.None), null, null);
            }
        }

        public MessageType MessageType
        {
            get { return MessageType.Req_FileManagerCommand; }
        }

        public IMessageObject LastReceivedMessage
        {
            // Assigned values are discarded, so this request keeps no reference to the previous
            // message.
            set { return; }
        }

        /// <summary>
        /// The field order for each command must match Send exactly, because the stream carries no
        /// field tags. The message type itself is expected to have been consumed already.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            FileManagerCommandType type = (FileManagerCommandType)reader.ReadInt32();
            m_file_manager_command = new FileManagerCommand(type);

            switch (m_file_manager_command.Command)
            {
                case FileManagerCommandType.None:
                    break;
                case FileManagerCommandType.GetDirectory:
                    m_file_manager_command.CommandPath = reader.ReadString();
                    break;
                // For SendFile the file content follows the metadata on the same reader, so
                // SaveFile is called during parsing to consume it. Whatever it returns is kept in
                // LastException, and LocalDirectory is left empty.
                case FileManagerCommandType.SendFile:
                    FileOperationInfo info;
                    info.LastException = null;
                    info.LocalDirectory = string.Empty;
                    info.FileName = reader.ReadString();
                    info.FileSize = reader.ReadInt64();
                    info.RemoteDirectory = reader.ReadString();
                    // The timestamp travels as the DateTime tick count that Send writes from
                    // LastWriteTime.Ticks.
                    info.LastWriteTime = new DateTime(reader.ReadInt64());
                    info.LastException = FileManagerCommand.SaveFile(info, reader, null, true, null);
                    m_file_manager_command.FileOperation = info;
                    break;
                // GetFile carries both directories and the timestamp, in the order name, size,
                // ticks, local directory, remote directory.
                case FileManagerCommandType.GetFile:
                    FileOperationInfo info2;
                    info2.LastException = null;
                    info2.FileName = reader.ReadString();
                    info2.FileSize = reader.ReadInt64();
                    info2.LastWriteTime = new DateTime(reader.ReadInt64());
                    info2.LocalDirectory = reader.ReadString();
                    info2.RemoteDirectory = reader.ReadString();
                    m_file_manager_command.FileOperation = info2;
                    break;
                case FileManagerCommandType.DeleteFile:
                    FileOperationInfo info3;
                    info3.LastException = null;
                    // DeleteFile carries no timestamp, so MinValue fills the field.
                    info3.LastWriteTime = DateTime.MinValue;
                    info3.LocalDirectory = string.Empty;
                    info3.FileName = reader.ReadString();
                    info3.FileSize = reader.ReadInt64();
                    info3.RemoteDirectory = reader.ReadString();
                    m_file_manager_command.FileOperation = info3;
                    break;
                case FileManagerCommandType.DirectoryOperation:
                    DirectoryOperationInfo info4;
                    info4.CreateDirectory = reader.ReadBoolean();
                    info4.DirectoryName = reader.ReadString();
                    info4.RemoteDirectory = reader.ReadString();
                    m_file_manager_command.DirectoryOperation = info4;
                    break;
            }
        }

        /// <summary>
        /// The non-blocking path accepts only GetEnvironment, which carries no further fields. Any
        /// other command type throws NotSupportedException after its 4-byte type has been consumed.
        /// </summary>
        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
            // Four bytes are awaited first so the little-endian read runs only on data already
            // received.
            FileManagerCommandType type = (FileManagerCommandType)RALROVO.Core.Platforms.GenericBitConverter.ReadInt32(RALROVO.Core.Platforms.Endianness.LittleEndian, stream);
            m_file_manager_command = new FileManagerCommand(type);

            switch (m_file_manager_command.Command)
            {
                case FileManagerCommandType.GetEnvironment:
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Streams one file as a sequence of [Int16 length][bytes] chunks. It returns the exception
        /// that stopped the transfer, or null when the transfer finished or was cancelled.
        /// executed_on_runtime picks RemoteDirectory (runtime side) or LocalDirectory (client side)
        /// as the path prefix.
        /// </summary>
        internal static Exception SendFile(BinaryWriter writer, BinaryReader reader, FileOperationInfo file_info, Boolean executed_on_runtime, CancelFileTransferDelegate cancel_file_transfer)
        {
            byte[] file_buffer = new byte[FILE_TRANSFER_BUFFER_SIZE];

            // Directory and file name are joined by plain string concatenation, so the directory
            // string has to supply any separator.
            String sourceFilename = (executed_on_runtime ? file_info.RemoteDirectory : file_info.LocalDirectory) + file_info.FileName;

            NetworkStream network_stream = null;
            // Peer interrupts can only be detected when the reader sits on a NetworkStream. With a
            // null reader or another stream type, only the cancel delegate can stop the transfer.
            if (reader != null)
            {
                network_stream = reader.BaseStream as NetworkStream;
            }

            try
            {
                using (FileStream source_file = new FileStream(sourceFilename, FileMode.Open, FileAccess.Read))
                {
                    double file_length = source_file.Length;
                    // An empty file would divide by zero in the progress ratio. With a length of
                    // 1, its single empty chunk reports 0 percent.
                    if (source_file.Length == 0)
                    {
                        file_length = 1;
                    }

                    Int16 bytes_read;
                    // The loop runs while each read fills the whole buffer, and a shorter chunk is
                    // the last. A file that is an exact multiple of 16384 bytes therefore ends
                    // with a zero-length chunk.
                    do
                    {
                        // A read returns at most 16384 bytes here, so the cast to Int16 cannot
                        // overflow.
                        bytes_read = (Int16)source_file.Read(file_buffer, 0, FILE_TRANSFER_BUFFER_SIZE);
                        writer.Write(bytes_read);
                        writer.Write(file_buffer, 0, (int)bytes_read);

                        // Progress is the percentage of the file sent so far. For example, a
                        // 40000-byte file goes out as chunks of 16384, 16384 and 7232 bytes,
                        // reporting about 41, 82 and 100. A true return writes the interrupt
                        // marker after the chunk and ends the transfer with null.
                        if (cancel_file_transfer != null && cancel_file_transfer(100.0 * ((double)source_file.Position) / ((double)file_length)))
                        {
                            bytes_read = FILE_TRANSFER_INTERRUPTED;
                            writer.Write(bytes_read);

                            return null;
                        }

                        // A value read from the peer replaces bytes_read, so the loop condition
                        // then tests that value. On the interrupt marker, the next 50 bytes from
                        // the reader are written back to the writer, and the loop ends because -1
                        // differs from the chunk size.
                        if (network_stream != null && network_stream.DataAvailable)
                        {
                            bytes_read = reader.ReadInt16();
                            if (bytes_read == FILE_TRANSFER_INTERRUPTED)
                            {
                                for (int i = 0; i < RANDOM_BUFFER_LEN; i++)
                                {
                                    writer.Write(reader.ReadByte());
                                }
                            }
                        }

                    } while (bytes_read == FILE_TRANSFER_BUFFER_SIZE);

                }
            }
            catch (Exception e)
            {
                // Any failure, including failing to open the file, writes the interrupt marker so
                // the receiver sees the transfer end, then hands the exception back to the caller.
                writer.Write(FILE_TRANSFER_INTERRUPTED);
                return e;
            }

            return null;
        }

        /// <summary>
        /// Writes the message type ahead of the payload, which the receiving Read does not read
        /// itself. Each case must mirror the matching case in Read.
        /// </summary>
        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((Int32)MessageType.Req_FileManagerCommand);
            writer.Write((Int32)m_file_manager_command.Command);

            switch (m_file_manager_command.Command)
            {
                case FileManagerCommandType.None:
                    break;
                case FileManagerCommandType.GetDirectory:
                    writer.Write(m_file_manager_command.CommandPath);
                    break;
                case FileManagerCommandType.SendFile:
                    writer.Write(m_file_manager_command.FileOperation.FileName);
                    writer.Write(m_file_manager_command.FileOperation.FileSize);
                    writer.Write(m_file_manager_command.FileOperation.RemoteDirectory);
                    writer.Write(m_file_manager_command.FileOperation.LastWriteTime.Ticks);
                    // The file is read from LocalDirectory and streamed straight after the
                    // metadata. With a null reader, there is no check for a peer interrupt.
                    SendFile(writer, null, m_file_manager_command.FileOperation, false, m_cancel_file_transfer);
                    break;
                case FileManagerCommandType.GetFile:
                    writer.Write(m_file_manager_command.FileOperation.FileName);
                    writer.Write(m_file_manager_command.FileOperation.FileSize);
                    writer.Write(m_file_manager_command.FileOperation.LastWriteTime.Ticks);
                    writer.Write(m_file_manager_command.FileOperation.LocalDirectory);
                    writer.Write(m_file_manager_command.FileOperation.RemoteDirectory);
                    break;
                case FileManagerCommandType.DeleteFile:
                    writer.Write(m_file_manager_command.FileOperation.FileName);
                    writer.Write(m_file_manager_command.FileOperation.FileSize);
                    writer.Write(m_file_manager_command.FileOperation.RemoteDirectory);
                    break;
                case FileManagerCommandType.DirectoryOperation:
                    writer.Write(m_file_manager_command.DirectoryOperation.CreateDirectory);
                    writer.Write(m_file_manager_command.DirectoryOperation.DirectoryName);
                    writer.Write(m_file_manager_command.DirectoryOperation.RemoteDirectory);
                    break;
            }
        }
    }
}
