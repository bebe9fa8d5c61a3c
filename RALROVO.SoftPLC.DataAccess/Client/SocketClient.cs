/*
 * Runs a request/response client over a single TCP connection to a remote runtime, with a blocking
 * path and an asynchronous path that use different stream setups and must not be mixed. Connect
 * pairs with SendObject and ReceiveResponseObject, which read and write the socket through a
 * buffered stream. ConnectAsync pairs with SendObjectAsync and ReceiveResponseObjectAsync, which
 * build each request in a memory buffer and parse replies through a message reader. A send lets
 * the request object ask for further round trips, and each reply is picked from a leading 32-bit
 * type code. Login replies update the shared runtime version used to parse later replies.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Collections;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.Core.Platforms;
using RALROVO.EvaluationEngine.FBD.Platforms;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    /// <summary>
    /// Holds one connection at a time; m_client being non-null is what marks a connection as open,
    /// and it is reset to null on failure cleanup or dispose.
    /// </summary>
    public class SocketClient : IDisposable
    {

        /// <summary>
        /// Both timeouts are copied onto the network stream only when a connection is made, so they
        /// must be set before Connect or ConnectAsync to take effect.
        /// </summary>
        private TimeSpan m_read_timeout;
        private TimeSpan m_write_timeout;
        private IPlatform m_connected_platform;
        /// <summary>
        /// Set on every send: it holds the request when it is a FileManagerCommandRequest and
        /// becomes null for any other request, so only the most recent file request can supply a
        /// cancel callback.
        /// </summary>
        private FileManagerCommandRequest m_last_file_manager_request;
        /// <summary>
        /// Starts as DontCareRemoteVersion and is replaced by the version carried in each login
        /// reply; the version-dependent reply types are built with whatever value it holds when
        /// their reply arrives.
        /// </summary>
        private RemoteVersion m_connected_runtime_version;



        /// <summary>
        /// Guards only m_connected through the Connected property; the other fields are read and
        /// written without this lock.
        /// </summary>
        private readonly object m_state_access_lock = new object();
        /// <summary>
        /// Wrapped with Hashtable.Synchronized, so several threads can add and read entries without
        /// their own locking.
        /// </summary>
        private Hashtable m_delegate_hash_mapping;
        private bool m_disposed;
        private TcpClient m_client;
        private Stream m_Stream;
        private BinaryWriter m_Writer;
        private BinaryReader m_Reader;
        /// <summary>
        /// Async path only: each outgoing request is serialized here first and then copied to the
        /// socket in one call.
        /// </summary>
        private MemoryStream m_MemoryWriteStream;
        /// <summary>
        /// Async path only: holds the bytes of the reply currently being parsed and is emptied at
        /// the start of each reply.
        /// </summary>
        private MemoryStreamWithDifferentReadAndWritePosition m_ReadStream;
        /// <summary>
        /// Async path only: the source from which reply bytes are pulled into m_ReadStream as
        /// parsing needs them.
        /// </summary>
        private MessageReader m_MessageReader;
        private string m_server;
        private int m_port;
        private bool m_connected;


        /// <summary>
        /// Gets or sets the flag Connected
        /// </summary>
        public bool Connected
        {
            get
            {
                lock (m_state_access_lock)
                {
                    return m_connected;
                }
            }
            set
            {
                lock (m_state_access_lock)
                {
                    m_connected = value;
                }
            }
        }

        /// <summary>
        /// Exposes the synchronized table created in the constructor; the reference itself never
        /// changes.
        /// </summary>
        public Hashtable DelegatehashMapping
        {
            get
            {
                return m_delegate_hash_mapping;
            }
        }
        /// <summary>
        /// Version-dependent replies such as data, list data, license and statistics results are
        /// constructed with this value, so setting it changes how those replies are parsed.
        /// </summary>
        public RemoteVersion ConnectedVersion
        {
            get
            {
                return m_connected_runtime_version;
            }
            set
            {
                m_connected_runtime_version = value;
            }
        }

        /// <summary>
        /// When non-null, every send first asks this platform whether it supports the message type
        /// by name and refuses unsupported requests; when null, that check is skipped.
        /// </summary>
        public IPlatform ConnectedPlatform
        {
            get
            {
                return m_connected_platform;
            }
            set
            {
                m_connected_platform = value;
            }
        }

        public TimeSpan ReadTimeout
        {
            get
            {
                return m_read_timeout;
            }
            set
            {
                m_read_timeout = value;
            }
        }

        public TimeSpan WriteTimeout
        {
            get
            {
                return m_write_timeout;
            }
            set
            {
                m_write_timeout = value;
            }
        }

        /// <summary>
        /// Only stores the settings; no socket is opened until Connect or ConnectAsync is called.
        /// The defaults are a 60-second read timeout and a 120-second write timeout.
        /// </summary>
        public SocketClient(string server, int port)
        {
            m_read_timeout = TimeSpan.FromSeconds(60);
            m_write_timeout = TimeSpan.FromSeconds(120);
            m_connected_runtime_version = RemoteVersion.DontCareRemoteVersion;
            Connected = false;
            m_disposed = false;
            m_server = server;
            m_port = port;
            m_delegate_hash_mapping = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// Passes false, which makes Dispose(bool) skip all cleanup, so streams and the socket are
        /// released only through Close or IDisposable.Dispose.
        /// </summary>
        ~SocketClient()
        {
            Dispose(false);
        }

        /// <summary>
        /// Sets up the async path: the writer targets the in-memory buffer, and the binary reader
        /// stays null because replies are read through m_MessageReader. Only SendObjectAsync can
        /// use a connection opened this way.
        /// </summary>
        public async Task ConnectAsync(bool throw_exception)
        {
            // A second call while a client exists does nothing, even if the earlier connection has
            // since failed without cleanup.
            if (m_client != null) return; // already connected
            try
            {
                m_client = new TcpClient();
                // Connect to remote host.
                await m_client.ConnectAsync(m_server, m_port);

                // Get the stream.
                m_Stream = m_client.GetStream();
                m_MessageReader = new MessageReader(m_Stream);
                m_MemoryWriteStream = new MemoryStream();
                m_ReadStream = new MemoryStreamWithDifferentReadAndWritePosition();
                m_Reader = null;
                m_Writer = new BinaryWriter(m_MemoryWriteStream);

                if (m_Stream != null)
                {
                    if (m_Stream.CanTimeout)
                    {
                        // TimeSpan values become whole milliseconds for the stream, so the
                        // defaults give 60000 and 120000.
                        m_Stream.ReadTimeout = (int)m_read_timeout.TotalMilliseconds;
                        m_Stream.WriteTimeout = (int)m_write_timeout.TotalMilliseconds;
                    }
                }
                // Reached only when the connect succeeded; on failure Connected keeps its previous
                // value and HandleException clears the half-built state.
                Connected = true;
            }
            catch (Exception e)
            {
                HandleException(throw_exception, e);
            }
        }

        /// <summary>
        /// Connects to the server
        /// </summary>
        /// <param name="throw_exception">whether an exception should be thrown in case of a connection error</param>
        public void Connect(bool throw_exception)
        {
            // Sets up the blocking path: reader and writer both wrap a BufferedStream over the
            // socket stream, so written bytes reach the network only when the writer is flushed.
            // Only SendObject can use a connection opened this way.
            if (m_client != null) return; // already connected
            try
            {
                m_client = new TcpClient();
                // Connect to remote host.
                m_client.Connect(m_server, m_port);

                // Get the stream.
                m_Stream = new BufferedStream(m_client.GetStream());
                m_Reader = new BinaryReader(m_Stream);
                m_Writer = new BinaryWriter(m_Stream);

                // The timeouts go on the underlying network stream rather than on the
                // BufferedStream, which has no timeout settings of its own.
                if (m_client.GetStream() != null)
                {
                    if (m_client.GetStream().CanTimeout)
                    {
                        m_client.GetStream().ReadTimeout = (int)m_read_timeout.TotalMilliseconds;
                        m_client.GetStream().WriteTimeout = (int)m_write_timeout.TotalMilliseconds;
                    }
                }
                Connected = true;
            }
            catch (Exception e)
            {
                HandleException(throw_exception, e);
            }
        }

        /// <summary>
        /// Cleanup for a failed connect; setting m_client back to null lets a later Connect or
        /// ConnectAsync try again instead of returning early.
        /// </summary>
        private void HandleException(bool throw_exception, Exception e)
        {
            // cleanup
            if (m_client != null)
            {
                if (m_Stream != null)
                {
                    // Each close sits in its own empty catch so that one failing close does not
                    // stop the others.
                    try
                    {
                        m_Stream.Close();
                    }
                    catch
                    {
                    }
                }
                try
                {
                    m_client.Close();
                }
                catch
                {
                }
                try
                {
                    if (m_MemoryWriteStream != null)
                    {
                        m_MemoryWriteStream.Close();
                    }
                    if (m_ReadStream != null)
                    {
                        m_ReadStream.Close();
                    }
                }
                catch
                {
                }
                m_client = null;
            }
            
            // throw an exception if it is requested
            if (throw_exception)
            {
                // The original exception is wrapped as the inner exception; when throw_exception
                // is false, the failure is only visible through Connected staying false.
                throw new SocketClientException(e);
            }
        }

        /// <summary>
        /// closes the client
        /// </summary>
        public void Close()
        {
            ((IDisposable)this).Dispose();
        }

        /// <summary>
        /// Reads a 4-byte type code from the socket, creates the matching reply object, and lets
        /// that object read the rest of its own payload from the same reader. An unknown code
        /// throws, and because the caller's catch tears down the connection, any bytes left from
        /// that reply are never read.
        /// </summary>
        private IMessageObject ReceiveResponseObject(IMessageObject last_received_message)
        {
            IMessageObject receivedMessageObject = null;
            MessageType
            ret_code = (MessageType)m_Reader.ReadInt32();

            switch (ret_code)
            {
                case MessageType.Res_RequestData:
                    receivedMessageObject = new DataResponse(m_connected_runtime_version);
                    break;
                case MessageType.Res_ListData:
                    receivedMessageObject = new ListDataResponse(m_connected_runtime_version);
                    break;
                case MessageType.Res_SubscribedData:
                    receivedMessageObject = new SubscribedDataResponse();
                    break;
                case MessageType.Res_Boolean:
                    receivedMessageObject = new BoolResult();
                    break;
                case MessageType.Res_Int32:
                    receivedMessageObject = new Int32Result();
                    break;
                case MessageType.Res_Double:
                    receivedMessageObject = new DoubleResult();
                    break;
                case MessageType.Res_String:
                    receivedMessageObject = new StringResult();
                    break;
                case MessageType.Res_Guid:
                    receivedMessageObject = new GUIDResult();
                    break;
                case MessageType.Res_ByteArray:
                    receivedMessageObject = new ByteArrayResult();
                    break;
                case MessageType.Res_Login:
                    receivedMessageObject = new LoginResult(false, RemoteVersion.DontCareRemoteVersion);
                    break;
                case MessageType.Res_DateTime:
                    receivedMessageObject = new DateTimeResult();
                    break;
                case MessageType.Res_FileManagerCommand:

                    // The cancel callback comes from the request sent just before, so a file reply
                    // can cancel a transfer only when that request was a
                    // FileManagerCommandRequest.
                    CancelFileTransferDelegate cancel_delegate = null;
                    if (m_last_file_manager_request != null)
                    {
                        cancel_delegate = m_last_file_manager_request.CancelFileTransfer;
                    }

                    // SendData is handed to the file reply so it can write shorts or bytes back
                    // over the same writer while it is being read.
                    receivedMessageObject = new FileManagerCommandResponse((BinaryReader)null, new SendDataDelegate(SendData), cancel_delegate, (ISoftPLCDeviceConfiguration)null);
                    break;

                case MessageType.Res_ProjectProperties:
                    receivedMessageObject = new ProjectPropertiesResult();
                    break;

                case MessageType.Res_LicenseInfo:
                    receivedMessageObject = new LicenseInfoResult(m_connected_runtime_version);
                    break;

                case MessageType.Res_BasicDeviceStatistics:
                    receivedMessageObject = new BasicDeviceStatisticsResult(m_connected_runtime_version);
                    break;

                case MessageType.Res_RunStartErrors:
                    receivedMessageObject = new RunStartErrorResult();
                    break;

                default:
                    throw new ApplicationException("Unknown return code");
            }

            if (receivedMessageObject != null)
            {
                // Passes the previous reply of a multi-round-trip exchange, or null for the first,
                // so the reply can use earlier results when parsing.
                receivedMessageObject.LastReceivedMessage = last_received_message;
                receivedMessageObject.Read(m_Reader);

                // A login reply updates the stored runtime version immediately, so every reply
                // parsed after it uses the new version.
                if (receivedMessageObject is LoginResult)
                {
                    m_connected_runtime_version = ((LoginResult)receivedMessageObject).Version;
                } 
            }
            return receivedMessageObject;
        }

        
        /// <summary>
        /// Async counterpart of ReceiveResponseObject: the same type-code dispatch, but bytes are
        /// pulled from m_MessageReader into m_ReadStream before they are decoded, and file manager
        /// replies are refused.
        /// </summary>
        private async Task<IMessageObject> ReceiveResponseObjectAsync(IMessageObject last_received_message)
        {
            // Clears any bytes left from the previous reply so the type code is read from the
            // start of this one.
            m_ReadStream.SetLength(0);
            // Waits until at least the four bytes of the type code are buffered, so the decode on
            // the next line cannot run short.
            await Helpers.EnsureByteCount(m_MessageReader, m_ReadStream, 4);
            // The type code is decoded as little-endian regardless of the machine's byte order.
            MessageType ret_code = (MessageType)GenericBitConverter.ReadInt32(Endianness.LittleEndian, m_ReadStream);

            IMessageObject receivedMessageObject = null;

            switch (ret_code)
            {
                case MessageType.Res_RequestData:
                    receivedMessageObject = new DataResponse(m_connected_runtime_version);
                    break;
                case MessageType.Res_ListData:
                    receivedMessageObject = new ListDataResponse(m_connected_runtime_version);
                    break;
                case MessageType.Res_SubscribedData:
                    receivedMessageObject = new SubscribedDataResponse();
                    break;
                case MessageType.Res_Boolean:
                    receivedMessageObject = new BoolResult();
                    break;
                case MessageType.Res_Int32:
                    receivedMessageObject = new Int32Result();
                    break;
                case MessageType.Res_Double:
                    receivedMessageObject = new DoubleResult();
                    break;
                case MessageType.Res_String:
                    receivedMessageObject = new StringResult();
                    break;
                case MessageType.Res_Guid:
                    receivedMessageObject = new GUIDResult();
                    break;
                case MessageType.Res_ByteArray:
                    receivedMessageObject = new ByteArrayResult();
                    break;
                case MessageType.Res_Login:
                    receivedMessageObject = new LoginResult(false, RemoteVersion.DontCareRemoteVersion);
                    break;
                case MessageType.Res_DateTime:
                    receivedMessageObject = new DateTimeResult();
                    break;
                case MessageType.Res_FileManagerCommand:
                    // Thrown inside the send's try block, so it goes through HandleException and
                    // closes the connection.
                    throw new NotImplementedException("It is not needed anymore");

                case MessageType.Res_ProjectProperties:
                    receivedMessageObject = new ProjectPropertiesResult();
                    break;

                case MessageType.Res_LicenseInfo:
                    receivedMessageObject = new LicenseInfoResult(m_connected_runtime_version);
                    break;

                case MessageType.Res_BasicDeviceStatistics:
                    receivedMessageObject = new BasicDeviceStatisticsResult(m_connected_runtime_version);
                    break;

                case MessageType.Res_RunStartErrors:
                    receivedMessageObject = new RunStartErrorResult();
                    break;

                default:
                    throw new ApplicationException("Unknown return code");
            }

            if (receivedMessageObject != null)
            {
                receivedMessageObject.LastReceivedMessage = last_received_message;
                // The reply object pulls any further bytes it needs through the message reader
                // into m_ReadStream.
                await receivedMessageObject.ReadNonBlock(m_MessageReader, m_ReadStream);

                if (receivedMessageObject is LoginResult)
                {
                    m_connected_runtime_version = ((LoginResult)receivedMessageObject).Version;
                } 
            }
            return receivedMessageObject;
        }

        /// <summary>
        /// Sends an object and returns the return message received
        /// </summary>
        /// <param name="message_object">message object to be sent</param>
        /// <param name="one_way">whether to wait for return message</param>
        /// <exception cref="RALROVO.SoftPLC.DataAccess.Client.SocketClientException">if any exception occurs</exception>
        public async Task<IMessageObject> SendObjectAsync(IMessageObject message_object, bool one_way)
        {
            try
            {
                // The capability check runs before anything is written, and its exception is
                // passed on wrapped without closing the connection.
                if (m_connected_platform != null)
                {
                    if (!m_connected_platform.Capabilities.SupportsTCPCommunicationMessage(message_object.MessageType.ToString()))
                    {
                        throw new UnsupportedOnConnectedPlatformException(string.Format("Connected platform does NOT support the command '{0}'", message_object.MessageType));
                    }
                }

                m_last_file_manager_request = message_object as FileManagerCommandRequest;

                ActionAfterSend action_after_send = ActionAfterSend.ReceiveResponseAndReturn;
                IMessageObject received_message = null;

                // The request can set action_after_send during Send to ask for another round trip;
                // the loop resends it, passing each reply to the next receive, until Send leaves
                // the value at ReceiveResponseAndReturn. For a two-step request: Send sets
                // CallMeOnceMore, reply R1 is read; the second Send leaves the default, and reply
                // R2 is read with R1 as its previous message and returned.
                do
                {
                    // Reset on every pass, so a request that does not touch the value ends the
                    // exchange after this round.
                    action_after_send = ActionAfterSend.ReceiveResponseAndReturn;

                    // The same buffer is reused for every request; writing starts again at offset
                    // zero.
                    m_MemoryWriteStream.Position = 0;
                    message_object.Send(m_Writer, m_connected_platform, ref action_after_send);
                    m_Writer.Flush();
                    // Cuts off leftovers from a longer earlier request. If the last request took
                    // 100 bytes and this one 40, without this step all 100 bytes would be copied
                    // to the socket.
                    m_MemoryWriteStream.SetLength(m_MemoryWriteStream.Position);
                    m_MemoryWriteStream.Position = 0;

                    // The whole request is sent with a single copy after serialization is
                    // finished, so partial requests never reach the socket.
                    await m_MemoryWriteStream.CopyToAsync(m_Stream);

                    switch (action_after_send)
                    {
                        case ActionAfterSend.ReceiveResponseAndReturn:
                            if (one_way == false)
                            {
                                IMessageObject received_message_return = await ReceiveResponseObjectAsync(received_message);
                                return received_message_return;
                            }
                            else
                            {
                                // With one_way set, no reply is read and null is returned, leaving
                                // any reply the server sends unread on the connection.
                                return null;
                            }

                        // In one-way mode the loop still resends for each further step but reads
                        // nothing, so received_message stays null.
                        case ActionAfterSend.ReceiveResponseAndCallMeOnceMore:

                            if (one_way == false)
                            {
                                received_message = await ReceiveResponseObjectAsync(received_message);
                            }
                            continue;

                    } // switch


                } while (action_after_send != ActionAfterSend.ReceiveResponseAndReturn);

                return null;
            }
            catch (Exception x)
            {
                // Version and platform rejections are rethrown from inside HandleException with
                // the cause attached, so the line after it is reached only for other errors, once
                // the connection has been torn down.
                HandleException(x);
                throw new SocketClientException();
            }
        }


        /// <summary>
        /// Blocking counterpart of SendObjectAsync with the same round-trip loop, writing straight
        /// through the buffered socket writer.
        /// </summary>
        public IMessageObject SendObject(IMessageObject message_object, bool one_way)
        {
            try
            {
                if (m_connected_platform != null)
                {
                    if (!m_connected_platform.Capabilities.SupportsTCPCommunicationMessage(message_object.MessageType.ToString()))
                    {
                        throw new UnsupportedOnConnectedPlatformException(string.Format("Connected platform does NOT support the command '{0}'", message_object.MessageType));
                    }
                }

                m_last_file_manager_request = message_object as FileManagerCommandRequest;

                ActionAfterSend action_after_send;
                IMessageObject received_message = null;

                do
                {
                    action_after_send = ActionAfterSend.ReceiveResponseAndReturn;

                    message_object.Send(m_Writer, m_connected_platform, ref action_after_send);
                    // Flushing pushes the buffered request onto the socket before any reply is
                    // awaited; without it the read below could wait on data that was never sent.
                    m_Writer.Flush();

                    switch (action_after_send)
                    {
                        case ActionAfterSend.ReceiveResponseAndReturn:
                            if (one_way == false)
                            {
                                IMessageObject received_message_return = ReceiveResponseObject(received_message);
                                return received_message_return;
                            }
                            else
                            {
                                return null;
                            }

                        case ActionAfterSend.ReceiveResponseAndCallMeOnceMore:

                            if (one_way == false)
                            {
                                received_message = ReceiveResponseObject(received_message);
                            }
                            continue;

                    } // switch


                } while (action_after_send != ActionAfterSend.ReceiveResponseAndReturn);

                return null;
            }
            catch (Exception x)
            {
                HandleException(x);
                throw new SocketClientException();
            }
        }

        /// <summary>
        /// Failures tied to the request itself leave the connection open; every other error marks
        /// it disconnected and closes it, and clearing m_client lets a later Connect reconnect.
        /// </summary>
        private void HandleException(Exception e)
        {
            if (e is UnsupportedVersionException || e is UnsupportedOnConnectedPlatformException)
            {
                throw new SocketClientException(e);
            }
            Connected = false;
            // cleanup
            if (m_client != null)
            {
                if (m_Stream != null)
                {
                    try
                    {
                        m_Stream.Close();
                    }
                    catch
                    {
                    }
                }
                try
                {
                    m_client.Close();
                }
                catch
                {
                }
                try
                {
                    if (m_MemoryWriteStream != null)
                    {
                        m_MemoryWriteStream.Close();
                    }
                    if (m_ReadStream != null)
                    {
                        m_ReadStream.Close();
                    }
                }
                catch
                {
                }
                m_client = null;
            }
        }


        /// <summary>
        /// Called by a file manager reply during parsing; it writes only values whose exact runtime
        /// type is short or byte, ignores all others, and does not flush.
        /// </summary>
        private void SendData(object val)
        {
            // Does nothing when the client is disconnected or the writer has already been
            // released.
            if (Connected == true && m_Writer != null)
            {
                if (val.GetType() == typeof(short))
                {
                    m_Writer.Write((short)val);
                }

                if (val.GetType() == typeof(byte))
                {
                    m_Writer.Write((byte)val);
                }
            }
        }

        #region Dispose
        /// <summary>
        /// Releases everything at most once, and only when called with disposing true; any
        /// exception during cleanup is swallowed, which also leaves m_disposed false so a later
        /// call retries.
        /// </summary>
        private void Dispose(bool disposing)
        {
            try
            {
                if (m_disposed == false && disposing)
                {
                    if (m_Reader != null)
                    {
                        m_Reader.Close();
                        m_Reader = null;
                    }
                    if (m_Writer != null)
                    {
                        // Closing a BinaryWriter also closes the stream it wraps, which on the
                        // blocking path flushes the BufferedStream over the socket before the
                        // socket is closed.
                        m_Writer.Close();
                        m_Writer = null;
                    }
                    if (m_client != null)
                    {
                        if (m_Stream != null)
                        {
                            m_Stream.Close();
                        }
                        m_client.Close();
                        m_client = null;
                    }

                    if (m_MemoryWriteStream != null)
                    {
                        m_MemoryWriteStream.Close();
                        m_MemoryWriteStream = null;
                    }

                    if (m_ReadStream != null)
                    {
                        m_ReadStream.Close();
                        m_ReadStream = null;
                    }
                    m_disposed = true;
                    // Written directly rather than through Connected, so the state lock is not
                    // taken here.
                    m_connected = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Close calls this same method, so closing and disposing release the same resources.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            // The finalizer would do no cleanup anyway, so after an explicit dispose the finalizer
            // is skipped.
            GC.SuppressFinalize(this);
        }
        #endregion

    } // SocketClient
} // Namespace
