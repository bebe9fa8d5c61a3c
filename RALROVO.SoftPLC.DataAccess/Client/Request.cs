/*
 * Defines the request messages of a SoftPLC data-access protocol, each usable on both ends: a
 * client fills one and calls Send, which writes a leading integer code and then the body. A server
 * instance holds a device configuration or data storage, fills its fields with Read or
 * ReadNonBlock, and then calls GenerateResponse to act on the device and return a result message,
 * or null when no reply is produced. Read does not consume the leading code that Send writes, so
 * the caller must strip it first, and the body must be read in the same order and widths as it is
 * written. LoginRequest keeps a challenge exchange in Phase, Challenge and Response. MessageReader
 * lets the non-blocking readers pull bytes from a plain Stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.Core.Platforms;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;

namespace RALROVO.SoftPLC.DataAccess.Client
{
	/// <summary>
	/// Login message. The algorithm chosen at construction decides both the message type and how
	/// the body is parsed: Normal runs a challenge and response keyed by Phase, and any other
	/// algorithm sends a user name and password in one step.
	/// </summary>
	public class LoginRequest : IServerMessageObject
	{
		/// <summary>
		/// 0 means the challenge is requested. 1 means the response to the challenge is being
		/// checked. Read sets it from the wire, or forces it to 1 on the user-name path.
		/// </summary>
		private int m_phase;
		private byte[] m_challenge;
		private byte[] m_response;
		private ISoftPLCDeviceConfiguration m_soft_plc_device_configuration;
		private LoginAlgorithm m_login_algorithm;
		private string m_user_name;
		private string m_password;

		#region C'Tor

		/// <summary>
		/// Phase starts at 0 and both byte arrays start null. The user name and password stay null
		/// until Read fills them on the non-Normal path.
		/// </summary>
		public LoginRequest( ISoftPLCDeviceConfiguration device_configuration, LoginAlgorithm login_algorithm )
		{
			m_phase = 0;
			m_soft_plc_device_configuration = device_configuration;
			m_challenge = null;
			m_response = null;
			m_login_algorithm = login_algorithm;
		}

		#endregion C'Tor

		#region Properties

		public int Phase
		{
			get
			{
				return m_phase;
			}
			set
			{
				m_phase = value;
			}
		}

		public byte[] Challenge
		{
			get
			{
				return m_challenge;
			}
			set
			{
				m_challenge = value;
			}
		}

		public byte[] Response
		{
			get
			{
				return m_response;
			}
			set
			{
				m_response = value;
			}
		}

		#endregion Properties

		#region IServerMessageObject Implementation

		/// <summary>
		/// Normal with phase 0 returns the stored challenge. Normal with phase 1 checks the
		/// response against that challenge. Any other phase, or a null configuration, falls through
		/// to a failed LoginResult. Any non-Normal algorithm logs in with the name and password
		/// that Read received.
		/// </summary>
		public IMessageObject GenerateResponse()
		{
			if (m_soft_plc_device_configuration != null)
			{
				switch (m_login_algorithm)
				{
					case LoginAlgorithm.Normal:
						if (m_phase == 0)
						{
							return new ByteArrayResult(m_challenge);
						}
						else if (m_phase == 1)
						{
							// Challenge must have been set on this object before this call,
							// because the configuration gets the pair from this instance only.
							return m_soft_plc_device_configuration.Login(m_login_algorithm, m_response, m_challenge);
						}
						break;
					default:
						return m_soft_plc_device_configuration.Login(m_login_algorithm, m_user_name, m_password);                        
				}
			}
		    return new LoginResult(false, RemoteVersion.DontCareRemoteVersion);   
		}

		#endregion IServerMessageObject Implementation

		#region IMessageObject Implementation

		public MessageType MessageType
		{
			get
			{
                // Any algorithm other than Normal is sent under the simplified login type, so the
                // two kinds share this class.
                if (LoginAlgorithm.Normal != m_login_algorithm)
                    return MessageType.Req_Simplified_Login;
				return MessageType.Req_Login;
			}
		}

		/// <summary>
		/// Ignores the assigned message. Login keeps its state only in Phase, Challenge and
		/// Response.
		/// </summary>
		public IMessageObject LastReceivedMessage
		{
			set
			{}
		}

		/// <summary>
		/// Branches on the algorithm set at construction, not the one on the wire. In the Normal
		/// branch the first int32 then overwrites m_login_algorithm, so later calls to
		/// GenerateResponse and MessageType follow the received value.
		/// </summary>
		public void Read( BinaryReader reader )
		{
            switch (m_login_algorithm)
            {
                case LoginAlgorithm.Normal:
			        m_login_algorithm = (LoginAlgorithm) reader.ReadInt32();
			        m_phase = reader.ReadInt32();
			        // Phase 0 carries no payload, which matches Send leaving out the length and
			        // bytes in that case.
			        if (m_phase != 0)
			        {
				        int count = reader.ReadInt32();
				        m_response = ReadResponseBytes(reader, count);
			        }            
			        break;
                default:
                    // The user-name path has no phase on the wire, so it is set to 1 here. Each
                    // string uses BinaryReader's length-prefixed format.
                    m_phase = 1;
                    m_user_name = reader.ReadString();
                    m_password = reader.ReadString();
                    break;
            }

		}

		/// <summary>
		/// Reads up to count bytes in blocks of at most 4096, so memory grows only with the bytes
		/// that actually arrive, not with the count claimed in the message. If the stream ends
		/// early, the loop stops and the shorter array is returned. Example: count 10000 gives
		/// reads of 4096, 4096 and 1808. Count 0 gives an empty array without reading.
		/// </summary>
		private static byte[] ReadResponseBytes(BinaryReader reader, int count)
		{
			// A negative length can only come from a malformed message, so it is rejected before
			// anything is allocated.
			if (count < 0)
			{
				throw new InvalidDataException();
			}
			using (MemoryStream buffer = new MemoryStream())
			{
				byte[] chunk = new byte[Math.Min(count, 4096)];
				while (buffer.Length < count)
				{
					// Asks for no more than the bytes still missing, so data that belongs to the
					// next message is not taken from the reader.
					int read = reader.Read(chunk, 0, (int) Math.Min(chunk.Length, count - buffer.Length));
					if (read == 0)
					{
						break;
					}
					buffer.Write(chunk, 0, read);
				}
				return buffer.ToArray();
			}
		}

        /// <summary>
        /// Async counterpart of Read, with the same layout and the same branch on the constructed
        /// algorithm. Each field is decoded little-endian only after EnsureByteCount has made sure
        /// its bytes are in the stream.
        /// </summary>
        public async System.Threading.Tasks.Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            switch (m_login_algorithm)
            {
                case LoginAlgorithm.Normal:
                    // Awaits 8 bytes together because the algorithm and the phase are both int32
                    // and are always present on the Normal path.
                    await Helpers.EnsureByteCount(dataCommunicator, stream, 2 * sizeof(int)); //Login algorithm and login phase
                    m_login_algorithm = (LoginAlgorithm)GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
                    m_phase = GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
                    if (m_phase != 0)
                    {
                        await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
                        int count = GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
                        // The length is checked before waiting for that many bytes, so a negative
                        // value fails at once instead of being passed to EnsureByteCount.
                        if (count < 0)
                        {
                            throw new InvalidDataException();
                        }
                        await Helpers.EnsureByteCount(dataCommunicator, stream, count);
                        m_response = GenericBitConverter.ReadBytes(stream, count);
                    }
                    break;
                default:
                    m_phase = 1;
                    m_user_name = await Helpers.ReadStringFromStream(dataCommunicator, stream);
                    m_password = await Helpers.ReadStringFromStream(dataCommunicator, stream);
                    break;
            }
        }

		/// <summary>
		/// Always writes the Normal layout: type, algorithm, phase, then the response length and
		/// bytes when the phase is not 0. A null response goes out as length 0 with no bytes, which
		/// Read turns into an empty array.
		/// </summary>
		public void Send( BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((int) MessageType);
			writer.Write((int) m_login_algorithm);
			writer.Write(m_phase);
			if (m_phase != 0)
			{
				if (m_response == null)
				{
					writer.Write((int) 0);
				}
				else
				{
					writer.Write(m_response.Length);
					writer.Write(m_response);
				}
			}
		}

		#endregion IMessageObject Implementation
	}

	/// <summary>
	/// Asks the device to start running, optionally after loading settings from disk, in the given
	/// run mode.
	/// </summary>
	public class ProgramRunRequest : IServerMessageObject
	{
		private ISoftPLCDeviceConfiguration m_device_configuration;
		private bool m_load_settings_from_disk;
		private DeviceRunMode m_run_mode;

		/// <summary>
		/// By default settings are not loaded from disk and the run mode is Stopped.
		/// </summary>
		public ProgramRunRequest(ISoftPLCDeviceConfiguration device_configuration) : this(device_configuration, false, DeviceRunMode.Stopped)
		{ }

		public ProgramRunRequest(ISoftPLCDeviceConfiguration device_configuration, bool load_settings_from_disk, DeviceRunMode run_mode)
		{
			m_device_configuration = device_configuration;
			m_load_settings_from_disk = load_settings_from_disk;
			m_run_mode = run_mode;
		}

		#region IServerMessageObject Implementation

		/// <summary>
		/// Wraps the result of Run in a RunStartErrorResult. A null configuration produces the
		/// parameterless result instead.
		/// </summary>
		public IMessageObject GenerateResponse()
		{
			if (m_device_configuration != null)
			{
				return new RunStartErrorResult(m_device_configuration.Run(m_load_settings_from_disk, m_run_mode));
			}
			return new RunStartErrorResult();
		}

		#endregion IServerMessageObject Implementation

		#region IMessageObject Implementation

		public MessageType MessageType
		{
			get
			{
				return MessageType.Req_ProgramRun;
			}
		}

		public IMessageObject LastReceivedMessage
		{
			set
			{}
		}

		public void Read( BinaryReader reader )
		{
			// Reads in the same order as Send writes: a one-byte boolean, then an int32 run mode.
			m_load_settings_from_disk = reader.ReadBoolean();
			m_run_mode = (DeviceRunMode) reader.ReadInt32();
		}
        /// <summary>
        /// Only the blocking Read is supported for this message, so the async path throws.
        /// </summary>
        public Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            throw new NotSupportedException();
        }

		public void Send( BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
		{
			// The leading int32 code is a fixed literal here, not the int value of MessageType as
			// in LoginRequest.
			writer.Write((Int32) 6);
          
           
			writer.Write(m_load_settings_from_disk);
			writer.Write((Int32) m_run_mode);
		}
		#endregion IMessageObject Implementation
	}

	/// <summary>
	/// Asks the device to stop. The body is empty, so only the leading code goes on the wire.
	/// </summary>
	public class ProgramStopRequest : IServerMessageObject
	{
		private ISoftPLCDeviceConfiguration m_device_configuration;

		public ProgramStopRequest(ISoftPLCDeviceConfiguration device_configuration)
		{
			m_device_configuration = device_configuration;
		}

		#region IServerMessageObject Implementation

		/// <summary>
		/// Completion callback passed to Stop. The reply is built as soon as Stop returns and does
		/// not wait for this callback.
		/// </summary>
		private void DeviceStopped(ISoftPLCDeviceConfiguration configuration)
		{
			//dummy
		}

		/// <summary>
		/// Reports true whenever a configuration is present, whatever Stop does afterwards. Only a
		/// null configuration yields false.
		/// </summary>
		public IMessageObject GenerateResponse()
		{
			if (m_device_configuration != null)
			{
				m_device_configuration.Stop(DeviceStopped, true);
				return new BoolResult(true);
			}
			return new BoolResult(false);
		}

		#endregion IServerMessageObject Implementation

		#region IMessageObject Implementation

		public MessageType MessageType
		{
			get
			{
				return MessageType.Req_ProgramStop;
			}
		}

		public IMessageObject LastReceivedMessage
		{
			set
			{}
		}

		public void Read( BinaryReader reader )
		{
		}
       /// <summary>
       /// Completes after one yield and takes nothing from the stream.
       /// </summary>
       public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Task.Yield(); // No message body.
        }

		public void Send( BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((Int32) 7);
		}

		#endregion IMessageObject Implementation
	}

	/// <summary>
	/// Requests the project properties. Without a configuration the server answers with a freshly
	/// constructed ProjectProperties.
	/// </summary>
	public class ProjectPropertiesRequest : IServerMessageObject
	{
		private ISoftPLCDeviceConfiguration m_soft_plc_device_configuration;

		public ProjectPropertiesRequest(ISoftPLCDeviceConfiguration device_configuration)
		{
			m_soft_plc_device_configuration = device_configuration;
		}

		#region IServerMessageObject Implementation

		public IMessageObject GenerateResponse()
		{
			if (m_soft_plc_device_configuration != null)
			{
				return new ProjectPropertiesResult(m_soft_plc_device_configuration.Properties);
			}
			return new ProjectPropertiesResult(new ProjectProperties());
		}

		#endregion IServerMessageObject Implementation

		#region IMessageObject Implementation

		public MessageType MessageType
		{
			get
			{
				return MessageType.Req_GetProjectProperties;
			}
		}

		public IMessageObject LastReceivedMessage
		{
			set
			{}
		}

		public void Read( BinaryReader reader )
		{
		}

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Task.Yield(); // No message body.
        }

		public void Send( BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((Int32) 5);
		}

		#endregion IMessageObject Implementation
	}

	/// <summary>
	/// Reads or sets the device's real-time clock. The one-argument constructor is for the server
	/// side, and the three-argument constructor is for the client side that sends.
	/// </summary>
	public class RTCRequest : IServerMessageObject
	{
		private ISoftPLCDeviceConfiguration m_soft_plc_configuration;
		/// <summary>
		/// Only the client constructor sets this. On a server instance it keeps its default value,
		/// and Send is not used there.
		/// </summary>
		private RemoteVersion m_remote_version;
		private RTCCommand m_command;
		private DateTime m_set_time;

		/// <summary>
		/// The command and time stay at their defaults until Read or ReadNonBlock fills them.
		/// </summary>
		public RTCRequest(ISoftPLCDeviceConfiguration soft_plc_configuration)
		{
			m_soft_plc_configuration = soft_plc_configuration;
		}

		public RTCRequest(RTCCommand command, DateTime set_time, RemoteVersion remote_version)
		{
			m_soft_plc_configuration = null;
			m_remote_version = remote_version;
			m_command = command;
			m_set_time = set_time;
		}

		#region IServerMessageObject Implementation

		/// <summary>
		/// SetTime writes the clock and returns null, so that command gets no reply. Any other
		/// command reports the current clock. Without a configuration the reply is
		/// DateTime.MinValue.
		/// </summary>
		public IMessageObject GenerateResponse()
		{
			if (m_soft_plc_configuration != null)
			{
				if (m_command == RTCCommand.SetTime)
				{
					m_soft_plc_configuration.RTC = m_set_time;
					return null;
				}
				else
				{
					return new DateTimeResult(m_soft_plc_configuration.RTC);
				}
			}
			return new DateTimeResult(DateTime.MinValue);
		}

		#endregion IServerMessageObject Implementation

		#region IMessageObject Implementation

		public MessageType MessageType
		{
			get
			{
				return MessageType.Req_RTCCommand;
			}
		}

		public IMessageObject LastReceivedMessage
		{
			set
			{}
		}

		public void Read( BinaryReader reader )
		{
			m_command = (RTCCommand) reader.ReadInt32();
			if (m_command == RTCCommand.SetTime)
			{
				// The time travels as raw DateTime ticks, so DateTimeKind is not carried and comes
				// back Unspecified. A tick count outside DateTime's range makes the constructor
				// throw ArgumentOutOfRangeException.
				m_set_time = new DateTime(reader.ReadInt64());
			}
		}
        /// <summary>
        /// Async form of Read. It awaits 4 bytes for the command and, only for SetTime, 8 more for
        /// the ticks, both little-endian.
        /// </summary>
        public async System.Threading.Tasks.Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
            m_command = (RTCCommand)GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
            if (m_command == RTCCommand.SetTime)
            {
                await Helpers.EnsureByteCount(dataCommunicator, stream, 8);
                m_set_time = new DateTime(GenericBitConverter.ReadInt64(Endianness.LittleEndian, stream));
            }
        }

		public void Send( BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
		{
			if (m_remote_version < new RemoteVersion(0, 2, 0, 0))
			{
				throw new UnsupportedVersionException();
			}

			writer.Write((Int32) 14);
			writer.Write((Int32) m_command);
			if (m_command == RTCCommand.SetTime)
			{
				writer.Write(m_set_time.Ticks);
			}
		}

		#endregion IMessageObject Implementation
	}

	/// <summary>
	/// Queries the device's run mode. The reply is the mode cast to int32, or 0 when there is no
	/// configuration.
	/// </summary>
	public class RunModeRequest : IServerMessageObject
	{
		private ISoftPLCDeviceConfiguration m_device_configuration;

		public RunModeRequest(ISoftPLCDeviceConfiguration device_configuration)
		{
			m_device_configuration = device_configuration;
		}

		#region IServerMessageObject Implementation

		public IMessageObject GenerateResponse()
		{
			if (m_device_configuration != null)
			{
				return new Int32Result((Int32) m_device_configuration.RunMode);
			}
			return new Int32Result((Int32) 0);
		}

		#endregion IServerMessageObject Implementation

		#region IMessageObject Implementation

		public MessageType MessageType
		{
			get
			{
				return MessageType.Req_RunMode;
			}
		}

		public IMessageObject LastReceivedMessage
		{
			set
			{}
		}

		public void Read( BinaryReader reader )
		{
		}

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Task.Yield(); // No message body.
        }
      
		public void Send( BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((Int32) 8);
		}

		#endregion IMessageObject Implementation
	}

	/// <summary>
	/// Tells the data storage to switch everything to automatic. The request has no body and never
	/// produces a reply.
	/// </summary>
	public class SetEverythingToAutomatRequest : IServerMessageObject
	{
		private RemoteVersion m_remote_version;
		private ISoftPLCDataStorage m_soft_plc_data_storage;

		public SetEverythingToAutomatRequest(ISoftPLCDataStorage soft_plc_data_storage, RemoteVersion remote_version)
		{
			m_remote_version = remote_version;
			m_soft_plc_data_storage = soft_plc_data_storage;
		}

		#region IServerMessageObject Implementation

		/// <summary>
		/// Returns null even when the storage call runs, so the sender receives no result message.
		/// </summary>
		public IMessageObject GenerateResponse()
		{
			if (m_soft_plc_data_storage != null)
			{
				m_soft_plc_data_storage.SetEverythingToAutomat();
			}
			return null;
		}

		#endregion IServerMessageObject Implementation

		#region IMessageObject Implementation

		public MessageType MessageType
		{
			get
			{
				return MessageType.Req_SetEverythingToAutomat;
			}
		}

		public IMessageObject LastReceivedMessage
		{
			set
			{}
		}

		public void Read( BinaryReader reader )
		{
		}

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Task.Yield(); // No message body.
        }
      
		public void Send( BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
		{
			// Same version gate as RTCRequest. It throws before the code is written to older
			// remotes.
			if (m_remote_version < new RemoteVersion(0, 2, 0, 0))
			{
				throw new UnsupportedVersionException();
			}

			writer.Write((Int32) 13);
		}

		#endregion IMessageObject Implementation
	}

	/// <summary>
	/// Writes variable values into the data storage. The list of variables is the whole body.
	/// </summary>
	public class SetValuesRequest : IServerMessageObject
	{
		/// <summary>
		/// The same IsVersionData flag is derived from this version in Read, ReadNonBlock and Send,
		/// so the list is always encoded and decoded with the same flag.
		/// </summary>
		private RemoteVersion m_RemoteRuntimeVersion;
		private VariableImageList m_variables_to_write;
		private ISoftPLCDataStorage m_soft_plc_data_storage;

		/// <summary>
		/// The server side starts with an empty list, which Read or ReadNonBlock then fills in
		/// place.
		/// </summary>
		public SetValuesRequest(ISoftPLCDataStorage data_storage, RemoteVersion remoteVersion)
			: this( data_storage, new VariableImageList(), remoteVersion)
		{}

		public SetValuesRequest(ISoftPLCDataStorage data_storage, VariableImageList varibales_to_write, RemoteVersion remoteVersion)
		{
			m_soft_plc_data_storage = data_storage;
			m_variables_to_write = varibales_to_write;
			m_RemoteRuntimeVersion = remoteVersion;
		}

		#region IServerMessageObject Implementation

		/// <summary>
		/// Applies the values when storage is present, passing the remote version along. It always
		/// returns null, so writes are not acknowledged.
		/// </summary>
		public IMessageObject GenerateResponse()
		{
			if (m_soft_plc_data_storage != null)
			{
			    m_soft_plc_data_storage.SetVariables(m_variables_to_write, m_RemoteRuntimeVersion);
			}
			return null;
		}

		#endregion IServerMessageObject Implementation

		#region IMessageObject Implementation

		public MessageType MessageType
		{
			get
			{
				return MessageType.Req_SetValues;
			}
		}

		public IMessageObject LastReceivedMessage
		{
			set
			{}
		}

		public void Read( BinaryReader reader )
		{
			// Fills the existing list instance instead of creating a new one. A list passed to the
			// constructor therefore receives the decoded values.
			m_variables_to_write.Read(reader, DataRequest.IsVersionData(m_RemoteRuntimeVersion));
		    
		}
	    public async System.Threading.Tasks.Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
		{
		    await m_variables_to_write.ReadNonBlock(dataCommunicator, stream, DataRequest.IsVersionData(m_RemoteRuntimeVersion));
		}
      
		public void Send( BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((Int32) 2);
			m_variables_to_write.Send(writer, DataRequest.IsVersionData(m_RemoteRuntimeVersion));
		}

		#endregion IMessageObject Implementation
	}

    /// <summary>
    /// Login by name and password for the sending side only. Every method that a receiver would
    /// call throws ApplicationException.
    /// </summary>
    public class SimplifiedLoginRequest : IServerMessageObject
    {
        private string m_name;
        private string m_password;
        private ISoftPLCDeviceConfiguration m_soft_plc_device_configuration;

        public SimplifiedLoginRequest(ISoftPLCDeviceConfiguration device_configuration, string name, string password)
        {
            m_soft_plc_device_configuration = device_configuration;
            m_name = name;
            m_password = password;
        }

        #region IServerMessageObject Implementation

        public IMessageObject GenerateResponse()
        {
            throw new System.ApplicationException("Not supported on this HW.");
        }

        #endregion IServerMessageObject Implementation

        #region IMessageObject Implementation

        public MessageType MessageType
        {
            get
            {
                return MessageType.Req_Simplified_Login;
            }
        }

        public IMessageObject LastReceivedMessage
        {
            set
            { }
        }

        public void Read(BinaryReader reader)
        {
            throw new System.ApplicationException("Not supported on this HW.");
        }

        public System.Threading.Tasks.Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            throw new System.ApplicationException("Not supported on this HW.");
        }
        
        /// <summary>
        /// Each string is written by BinaryWriter as a length prefix followed by UTF-8 bytes. A
        /// null name or password makes Write throw ArgumentNullException.
        /// </summary>
        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((Int32)12);
            writer.Write(m_name);
            writer.Write(m_password);
        }
        #endregion IMessageObject Implementation
    }

    /// <summary>
    /// Read-only IDataCommunicator over a Stream. Every read goes through the single 8192-byte
    /// m_Buffer, so calls must not overlap.
    /// </summary>
    internal class MessageReader : IDataCommunicator
    {
        private const int MaxBufferSize = 8192;
        private byte[] m_Buffer;
        private Stream m_NetworkStream;

        public MessageReader(Stream networkStream)
        {
            m_Buffer = new byte[MaxBufferSize];
            m_NetworkStream = networkStream;
        }

        public bool IsSsl { 
            get {
                return false; 
            }
        }
        
        public string RemoteEndPointDescription { get {return "N/A";} }

        /// <summary>
        /// Makes one ReadAsync of up to 8192 bytes and appends whatever arrives to stream,
        /// regardless of count. The timeout is checked only after the read has completed, so a read
        /// that is already blocked is not cut short by it. Zero bytes means the stream has ended
        /// and raises SocketException.
        /// </summary>
        public async System.Threading.Tasks.Task Read(Stream stream, int count, System.TimeSpan timeout)
        {
           
            DateTime opStart = DateTime.UtcNow;
            int bytesReceived = await m_NetworkStream.ReadAsync(m_Buffer, 0, MaxBufferSize);
            if (DateTime.UtcNow - opStart >= timeout)
            {
                throw new TimeoutException();
            }
            if (bytesReceived == 0)
            {
                throw new System.Net.Sockets.SocketException(10053);
            }
            stream.Write(m_Buffer, 0, bytesReceived);
        }

        /// <summary>
        /// Loops until at least count bytes have been appended. Each pass asks for a full buffer,
        /// so the final pass can append bytes beyond count as well. Example: count 10000 with reads
        /// of 8192 and then 1808 leaves count at 0 after two passes. The timeout covers the total
        /// time since the first read began.
        /// </summary>
        public async System.Threading.Tasks.Task ReadExactCount(Stream stream, int count, System.TimeSpan timeout)
        {
            DateTime opStart = DateTime.UtcNow;
            while (count > 0)
            {
                int bytes_received = await m_NetworkStream.ReadAsync(m_Buffer, 0, MaxBufferSize);
                if (DateTime.UtcNow - opStart >= timeout)
                {
                    throw new TimeoutException();
                }

                if (bytes_received == 0)
                {
                    throw new System.Net.Sockets.SocketException(10053);
                }
                count -= bytes_received;
                stream.Write(m_Buffer, 0, bytes_received);
            }
        }

        /// <summary>
        /// This adapter only reads, so any write attempt throws.
        /// </summary>
        public Task Write(byte[] buffer, int offset, int count, TimeSpan timeout)
        {
            throw new NotSupportedException();
        }
    }
}
