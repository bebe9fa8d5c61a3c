/*
 * Reply to a file-manager command. Send writes the type tag and the command, then a body that
 * depends on the command: drive names, the device environment, a directory listing, an operation
 * result, or, for GetFile, a file header, the file content and the transfer's result. Read parses
 * each body into the FileManagerCommandResult held by this object. ReadNonBlock parses every body
 * except GetFile's. The reader, the two delegates and the device configuration are kept only for
 * moving file content.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;
using RALROVO.SoftPLCProxy;
using System.Text;
using System.Threading.Tasks;
using RALROVO.Core.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    [Serializable()]
    public class FileManagerCommandResponse : IMessageObject
    {
        /// <summary>
        /// Send uses it with GetFile to tell whether the requested file is the configured Location,
        /// which must be sent under its lock.
        /// </summary>
        private ISoftPLCDeviceConfiguration m_device_configuration;
        /// <summary>
        /// Handed to FileManagerCommandRequest.SendFile while Send streams a file; Read uses its
        /// own reader argument instead.
        /// </summary>
        private BinaryReader m_reader;
        /// <summary>
        /// Passed to SaveFile so a GetFile download on the blocking path can be cancelled.
        /// </summary>
        private Client.CancelFileTransferDelegate m_cancel_file_transfer;
        /// <summary>
        /// Passed to SaveFile while Read receives GetFile content.
        /// </summary>
        private Client.SendDataDelegate m_interrupt_sender;
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_FileManagerCommand; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { }
        }

        public void Read(BinaryReader reader)
        {
            // m_value must not be null here, because the command is stored directly into it. The
            // command read here also selects which body follows.
            m_value.Command = (Client.FileManagerCommandType)reader.ReadInt32();
            // A command without a case, such as None, has no body, and the rest of m_value is left
            // as it was.
            switch (m_value.Command)
            {
                case Client.FileManagerCommandType.GetLogicalDrives:
                    {
                        var count = reader.ReadInt32();
                        // A negative drive count is rejected. A count of zero yields an empty
                        // array.
                        if (count < 0)
                        {
                            throw new InvalidDataException();
                        }
                        var logicalDrives = new List<String>();
                        for (var i = 0; i < count; i++)
                        {
                            logicalDrives.Add(reader.ReadString());
                        }
                        m_value.LogicalDrives = logicalDrives.ToArray();
                    }
                    break;

                case Client.FileManagerCommandType.GetEnvironment:
                    {
                        // Object initializers run in written order, which matches Send: separator
                        // character, device directory, configuration file.
                        var envData = new Client.DeviceEnvironment()
                        {
                            DirectorySeparatorChar = reader.ReadChar(),
                            DeviceDirectory = reader.ReadString(),
                            ConfigurationFile = reader.ReadString(),
                        };
                        m_value.DeviceEnvironment = envData;
                    }
                    break;

                case Client.FileManagerCommandType.GetDirectory:
                    {
                        // A negative capacity makes the loop run zero times and leaves an empty
                        // list.
                        var capacity = reader.ReadInt32();
                        m_value.FileItems = new ArrayList();
                        for (var i = 0; i < capacity; i++)
                        {
                            // The field order of item type, name, size and date ticks mirrors
                            // Send.
                            var fileItem = new Client.FileItem()
                            {
                                ItemType = (Client.FileItemType)reader.ReadInt32(),
                                Name = reader.ReadString(),
                                Size = reader.ReadInt64(),
                                Date = new DateTime(reader.ReadInt64()),
                            };
                            m_value.FileItems.Add(fileItem);
                        }
                    }
                    break;

                // These three commands share one body: an error code and a message.
                case Client.FileManagerCommandType.SendFile:
                case Client.FileManagerCommandType.DeleteFile:
                case Client.FileManagerCommandType.DirectoryOperation:
                    {
                        m_value.FileOperationResult = new Client.FileOperationResult()
                        {
                            ErrorCode = (Client.FileManagerErrorCode)reader.ReadInt32(),
                            ExceptionMessage = reader.ReadString(),
                        };
                    }
                    break;

                // The result code comes after the file content, so it can be read only after
                // SaveFile has taken the content from the same reader.
                case Client.FileManagerCommandType.GetFile:
                    {
                        var opInfo = new Client.FileOperationInfo()
                        {
                            LastException = null,
                            FileName = reader.ReadString(),
                            FileSize = reader.ReadInt64(),
                            LocalDirectory = reader.ReadString(),
                            RemoteDirectory = reader.ReadString(),
                            LastWriteTime = new DateTime(reader.ReadInt64()),
                        };
                        m_value.FileOperation = opInfo;
                        // SaveFile receives the header just parsed, which tells it the file name,
                        // size and directories.
                        Client.FileManagerCommand.SaveFile(opInfo, reader, m_interrupt_sender, false, m_cancel_file_transfer);
                        m_value.FileOperationResult = new Client.FileOperationResult()
                        {
                            ErrorCode = (Client.FileManagerErrorCode)reader.ReadInt32(),
                            ExceptionMessage = reader.ReadString(),
                        };
                    }
                    break;
            }
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
            m_value.Command = (Client.FileManagerCommandType)GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
            switch (m_value.Command)
            {
                case Client.FileManagerCommandType.GetLogicalDrives:
                    {
                        // The drive count must be buffered first; each name string then waits for
                        // its own bytes inside ReadStringFromStream.
                        await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
                        var count = GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
                        if (count < 0)
                        {
                            throw new InvalidDataException();
                        }
                        var logicalDrives = new List<String>();
                        for (var i = 0; i < count; i++)
                        {
                            logicalDrives.Add(await Helpers.ReadStringFromStream(dataCommunicator, stream));
                        }
                        m_value.LogicalDrives = logicalDrives.ToArray();
                    }
                    break;

                case Client.FileManagerCommandType.GetEnvironment:
                    {
                        // BinaryWriter.Write(char) writes the character as UTF-8: the first byte tells how many follow.
                        await Helpers.EnsureByteCount(dataCommunicator, stream, 1);
                        // The lead byte sets the sequence length: below 0x80 one byte, below 0xE0
                        // two, below 0xF0 three, otherwise four. For '/' (0x2F) no further bytes
                        // are awaited, while a lead byte of 0xC3 needs one more.
                        var first = GenericBitConverter.ReadUInt8(Endianness.LittleEndian, stream);
                        var charBytes = new byte[first < 0x80 ? 1 : first < 0xE0 ? 2 : first < 0xF0 ? 3 : 4];
                        charBytes[0] = first;
                        // For a one-byte character this waits for and reads zero bytes.
                        await Helpers.EnsureByteCount(dataCommunicator, stream, charBytes.Length - 1);
                        GenericBitConverter.ReadBytes(stream, charBytes.Length - 1).CopyTo(charBytes, 1);
                        var envData = new Client.DeviceEnvironment();
                        envData.DirectorySeparatorChar = Encoding.UTF8.GetChars(charBytes)[0];
                        envData.DeviceDirectory = await Helpers.ReadStringFromStream(dataCommunicator, stream);
                        envData.ConfigurationFile = await Helpers.ReadStringFromStream(dataCommunicator, stream);
                        m_value.DeviceEnvironment = envData;
                    }
                    break;

                case Client.FileManagerCommandType.GetDirectory:
                    {
                        await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
                        var capacity = GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
                        m_value.FileItems = new ArrayList();
                        // As on the blocking path, a negative capacity simply skips the loop.
                        for (var i = 0; i < capacity; i++)
                        {
                            // Only the 4-byte item type is awaited here. The name waits for
                            // itself, and size and date are awaited together as 16 bytes.
                            await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
                            var fileItem = new Client.FileItem();
                            fileItem.ItemType = (Client.FileItemType)GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
                            fileItem.Name = await Helpers.ReadStringFromStream(dataCommunicator, stream);
                            await Helpers.EnsureByteCount(dataCommunicator, stream, 16);
                            fileItem.Size = GenericBitConverter.ReadInt64(Endianness.LittleEndian, stream);
                            fileItem.Date = new DateTime(GenericBitConverter.ReadInt64(Endianness.LittleEndian, stream));
                            m_value.FileItems.Add(fileItem);
                        }
                    }
                    break;

                case Client.FileManagerCommandType.SendFile:
                case Client.FileManagerCommandType.DeleteFile:
                case Client.FileManagerCommandType.DirectoryOperation:
                    {
                        await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
                        var fileOperationResult = new Client.FileOperationResult();
                        fileOperationResult.ErrorCode = (Client.FileManagerErrorCode)GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
                        fileOperationResult.ExceptionMessage = await Helpers.ReadStringFromStream(dataCommunicator, stream);
                        m_value.FileOperationResult = fileOperationResult;
                    }
                    break;

                case Client.FileManagerCommandType.GetFile:
                    // The file's content is saved through the blocking reader only (Read).
                    throw new NotSupportedException();
            }
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_FileManagerCommand);
            // The command goes right after the tag because Read decides the body layout from it.
            writer.Write((int)(m_value.Command));
            switch (m_value.Command)
            {
                case Client.FileManagerCommandType.GetLogicalDrives:
                    // A null drive array is sent as count 0, which the reader turns into an empty
                    // array.
                    if (m_value != null && m_value.LogicalDrives != null)
                    {
                        writer.Write(m_value.LogicalDrives.Length);
                        foreach (String logicalDrive in m_value.LogicalDrives)
                        {
                            writer.Write(logicalDrive);
                        }
                    }
                    else
                    {
                        writer.Write(0);
                    }
                    break;

                case Client.FileManagerCommandType.GetEnvironment:
                    // BinaryWriter encodes the char as UTF-8, and ReadNonBlock decodes it from its
                    // lead byte.
                    writer.Write(m_value.DeviceEnvironment.DirectorySeparatorChar);
                    writer.Write(m_value.DeviceEnvironment.DeviceDirectory);
                    writer.Write(m_value.DeviceEnvironment.ConfigurationFile);
                    break;

                case Client.FileManagerCommandType.GetDirectory:
                    // A null item list is sent as count 0.
                    if (m_value != null && m_value.FileItems != null)
                    {
                        writer.Write(m_value.FileItems.Count);
                        // Each element is cast to FileItem; an element of another type throws
                        // InvalidCastException.
                        foreach (Client.FileItem fileItem in m_value.FileItems)
                        {
                            writer.Write((int)(fileItem.ItemType));
                            writer.Write(fileItem.Name);
                            writer.Write(fileItem.Size);
                            writer.Write(  fileItem.Date.Ticks );
                        }
                    }
                    else
                    {
                        writer.Write(0);
                    }
                    break;

                case Client.FileManagerCommandType.SendFile:
                case Client.FileManagerCommandType.DeleteFile:
                case Client.FileManagerCommandType.DirectoryOperation:
                    writer.Write((int)(m_value.FileOperationResult.ErrorCode));
                    // BinaryWriter.Write(string) throws on null, so ExceptionMessage must be set
                    // before sending.
                    writer.Write(m_value.FileOperationResult.ExceptionMessage);
                    break;

                case Client.FileManagerCommandType.GetFile:
                    {
                        // The header fields go in the order Read expects them before SaveFile
                        // runs.
                        writer.Write(m_value.FileOperation.FileName);
                        writer.Write(m_value.FileOperation.FileSize);
                        writer.Write(m_value.FileOperation.LocalDirectory);
                        writer.Write(m_value.FileOperation.RemoteDirectory);
                        writer.Write((m_value.FileOperation.LastWriteTime.Ticks));
                        Client.FileOperationResult fileTransferResult;
                        Exception result;
                        // Directory and name are joined without adding a separator. The lock below
                        // applies only when this string equals Location exactly.
                        string full_path = m_value.FileOperation.RemoteDirectory + m_value.FileOperation.FileName;
                        // The lock is taken only for that one file and only when the lock object
                        // exists; every other file is sent without locking.
                        if (full_path == m_device_configuration.Properties.Location && m_device_configuration.Properties.LoadSaveLockFillJustOnRuntime != null)
                        {
                            lock (m_device_configuration.Properties.LoadSaveLockFillJustOnRuntime) //Zamykame synchronizaciu pokial nenalejem subor.
                            {
                                // The exception SendFile returns is turned into an error code and
                                // message, which are written after the content, matching what Read
                                // expects after SaveFile.
                                result = Client.FileManagerCommandRequest.SendFile(writer, m_reader, m_value.FileOperation, true, null);
                                fileTransferResult = Client.FileOperationResult.CreateFileOperationResult(result);
                            }
                        }
                        else
                        {
                            result = Client.FileManagerCommandRequest.SendFile(writer, m_reader, m_value.FileOperation, true, null);
                            fileTransferResult = Client.FileOperationResult.CreateFileOperationResult(result);
                        }
                        writer.Write((int)fileTransferResult.ErrorCode);
                        writer.Write(fileTransferResult.ExceptionMessage);
                    }
                    break;
            }
        }

        #endregion
        /// <summary>
        /// There is no setter, so Read changes this object's properties in place and callers see
        /// the parsed data through Value.
        /// </summary>
        private Client.FileManagerCommandResult m_value;

        /// <summary>
        /// Value
        /// </summary>
        public Client.FileManagerCommandResult Value
        {
            get { return m_value; }
        }

        /// <summary>
        /// FileManagerCommandResponse
        /// </summary>
        public FileManagerCommandResponse(BinaryReader reader, Client.SendDataDelegate interrupt_sender, Client.FileManagerCommandResult result, Client.CancelFileTransferDelegate cancel_file_transfer, ISoftPLCDeviceConfiguration device_configuration)
        {
            // The result must not be null, since Read and ReadNonBlock write into it directly.
            this.m_device_configuration = device_configuration;
            m_reader = reader;
            m_interrupt_sender = interrupt_sender;
            m_value = result;
            m_cancel_file_transfer = cancel_file_transfer;
        }
        /// <summary>
        /// FileManagerCommandResponse
        /// </summary>
        public FileManagerCommandResponse(BinaryReader reader, Client.SendDataDelegate interrupt_sender, Client.CancelFileTransferDelegate cancel_file_transfer, ISoftPLCDeviceConfiguration device_configuration)
            : this(reader, interrupt_sender, new Client.FileManagerCommandResult(Client.FileManagerCommandType.None), cancel_file_transfer, device_configuration)
        {
        }
    }
}
