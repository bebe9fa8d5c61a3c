/*
 * Serves one accepted TCP connection on its own background thread. Execute loops: it reads a
 * 32-bit message type, builds a request object bound to the device's storage, configuration or
 * statistics, reads the request body, generates a response and sends it. Only login messages are
 * accepted until a login result reports success, and a challenge generated in login phase 0 is
 * kept for the next phase. Any exception ends the loop, after which the socket is shut down,
 * closed and set to null under m_CloseLock, and the server removes itself from the listener.
 * ForceStop performs the same close from another thread.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.SoftPLC.DataAccess.Client;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;

namespace RALROVO.SoftPLC.DataAccess.Server
{
	public class SocketServer
	{
		IListener m_listener;
		ISoftPLCDevice		m_soft_plc_device;
				
		/// <summary>
		/// Set to null once closed; Execute and ForceStop both check it under m_CloseLock, so only
		/// one of them closes it.
		/// </summary>
		Socket m_socket;	
		object m_send_lock = new object();
		object m_CloseLock = new object();

		public SocketServer(IListener listener, Socket socket, ISoftPLCDevice soft_plc_device)
		{
			m_listener = listener;
			m_socket = socket;
			m_soft_plc_device = soft_plc_device;

			// A client silent for more than 120 seconds makes the blocking read throw, which ends
			// the session.
			m_socket.ReceiveTimeout = 120000; // 120 seconds.
			m_socket.SendTimeout = 120000; // 120 seconds.

			// The thread starts inside the constructor, so Execute runs as soon as the object
			// exists. As a background thread it does not keep the process alive.
			ThreadStart ts = new ThreadStart(this.Execute);
			Thread t = new Thread(ts);
			t.IsBackground = true;
			t.Name = "Socket server thread.";
			t.Priority = System.Threading.ThreadPriority.BelowNormal;
			t.Start();
		}

		public void Execute()
		{
			// Both locals persist across loop iterations. challenge carries phase 0's value into
			// the next login phase, and login_ok changes only on a phase-1 login response.
			byte[] challenge = null;
			bool login_ok = false;

			try
			{
				using (Stream tcp_stream = new NetworkStream(m_socket))
				using (Stream buf_stream = new BufferedStream(tcp_stream))
				{
					BinaryReader rCmd = new BinaryReader(buf_stream);
					BinaryWriter wCmd = new BinaryWriter(buf_stream);

					try
					{
						while (true)
						{
							// A disconnect or timeout makes this read throw, which is the normal
							// way the loop ends.
							MessageType mt = (MessageType)rCmd.ReadInt32();
							IServerMessageObject soo = null;

							switch (mt)
							{
								case MessageType.Req_Login:
									soo = new LoginRequest(m_soft_plc_device.SoftPLCDeviceConfiguration, LoginAlgorithm.Normal);
									break;
								case MessageType.Req_Simplified_Login:
									soo = new LoginRequest(m_soft_plc_device.SoftPLCDeviceConfiguration, LoginAlgorithm.Simplified);
									break;
								case MessageType.Req_RequestData:
									soo = new DataRequest(m_soft_plc_device.SoftPLCDataStorage);
									break;
								case MessageType.Req_ListData:
									soo = new ListDataRequest(m_soft_plc_device.SoftPLCDataStorage);
									break;
								case MessageType.Req_SetValues:
									soo = new SetValuesRequest(m_soft_plc_device.SoftPLCDataStorage, new RemoteVersion(0, 6, 0, 0));
									break;
								case MessageType.Req_SetHwPriorityUpdate:
									soo = new HwPriorityUpdateRequest(m_soft_plc_device.SoftPLCDeviceConfiguration);
									break;
								case MessageType.Req_ProgramRun:
									soo = new ProgramRunRequest(m_soft_plc_device.SoftPLCDeviceConfiguration);
									break;
								case MessageType.Req_RunMode:
									soo = new RunModeRequest(m_soft_plc_device.SoftPLCDeviceConfiguration);
									break;
								case MessageType.Req_GetBasicDeviceStatistics:
									soo = new GetBasicDeviceStatisticsRequest(m_soft_plc_device.SoftPLCStatistics);
									break;
								case MessageType.Req_SetEverythingToAutomat:
									soo = new SetEverythingToAutomatRequest(m_soft_plc_device.SoftPLCDataStorage, RemoteVersion.DontCareRemoteVersion);
									break;
								case MessageType.Req_RTCCommand:
									soo = new RTCRequest(m_soft_plc_device.SoftPLCDeviceConfiguration);
									break;
								case MessageType.Req_GetLicenseInfo:
									soo = new GetLicenseInfoRequest(m_soft_plc_device.SoftPLCDeviceConfiguration);
									break;
								case MessageType.Req_ProgramStop:
									soo = new ProgramStopRequest(m_soft_plc_device.SoftPLCDeviceConfiguration);
									break;
								case MessageType.Req_GetProjectProperties:
									soo = new ProjectPropertiesRequest(m_soft_plc_device.SoftPLCDeviceConfiguration);
									break;
								case MessageType.Req_GetDescriptionsByNames:
									soo = new GetDescriptionsByVariableNamesRequest(m_soft_plc_device.SoftPLCDataStorage);
									break;
								case MessageType.Req_FileManagerCommand:
									// This request is given the reader when it is constructed, as
									// well as through Read below.
									soo = new FileManagerCommandRequest(rCmd, null, null, m_soft_plc_device.SoftPLCDeviceConfiguration);
									break;
								default:
									// An unknown type ends the session, because its body length is
									// unknown and the stream cannot be resynchronized.
									throw new ApplicationException("Unknown message for the server");
							}

							// The check runs after the request object is built but before its body
							// is read. Any non-login message before a successful login throws and
							// closes the connection.
							if (login_ok == false && mt != MessageType.Req_Login && mt != MessageType.Req_Simplified_Login)
								throw new ApplicationException("User not authenticated");

							if (soo != null)
							{
								soo.Read(rCmd);
								IMessageObject mo;
								
								// Only the normal login uses a challenge. Phase 0 generates and
								// stores a new one; later phases reuse it, so a later phase that
								// arrives without a phase 0 gets null.
								if (mt == MessageType.Req_Login)
								{
									LoginRequest lr = soo as LoginRequest;
									if (lr != null)
									{
										if (lr.Phase == 0)
										{
											challenge = lr.Challenge = Authentication.GenerateChallenge();
										}
										else
										{
											lr.Challenge = challenge;
										}
									}
								}

								mo = soo.GenerateResponse();

								if (mo != null)
								{
									// A phase-1 response of either login kind sets login_ok, so a
									// failed second login clears an earlier success.
									if (mt == MessageType.Req_Login || mt == MessageType.Req_Simplified_Login)
									{
										LoginRequest lr = soo as LoginRequest;
										if (lr != null && lr.Phase == 1)
										{
											LoginResult ls = mo as LoginResult;
											if (ls != null)
											{
												login_ok = ls.Success;
											}
										}
									}

									// action_after_send is initialized for the call, but its value
									// after Send is not used here. The platform argument is null.
									lock(m_send_lock)
									{
										ActionAfterSend action_after_send = ActionAfterSend.ReceiveResponseAndReturn;
										mo.Send(wCmd, null, ref action_after_send);
										// Without Flush the BufferedStream could hold the
										// response, and the client would wait forever.
										wCmd.Flush();
									}
								}
							}
						}
					}
					catch(Exception e)
					{
						// Read errors and disconnects land here and end the session without being
						// reported.
						e.ToString();
					}

					// Closing the reader also closes the shared stream; the using blocks dispose
					// again afterward, and failures are ignored.
					try { rCmd.Close(); } catch {}
					try { wCmd.Close(); } catch {}
					try { buf_stream.Close(); } catch {}
				}
			}
			catch(Exception e)
			{
				// Only failures while creating or disposing the streams reach here; they are
				// written to standard error.
				Console.Error.WriteLine(e.Message); // do not report to the user.
			}

			// Under the same lock as ForceStop, so the socket is shut down and closed only once,
			// whichever side reaches it first.
			lock(m_CloseLock)
			{
				if (m_socket != null)
				{
					try { m_socket.Shutdown(SocketShutdown.Both); } catch {}
					try 
					{ 
						m_socket.Close(); 
						m_socket = null;
					} catch {}
				}
			}

			// Runs on every exit path, after the socket is closed, so the listener stops tracking
			// this server.
			m_listener.RemoveServer(this);
		}

		/// <summary>
		/// Closing the socket from another thread makes the pending read in Execute fail, which
		/// then runs its own cleanup and removal. Unlike in Execute, an exception from Close here
		/// reaches the caller.
		/// </summary>
		public void ForceStop()
		{
			lock(m_CloseLock)
			{
				if (m_socket != null)
				{
					try { m_socket.Shutdown(SocketShutdown.Both); } catch {}
					m_socket.Close();
					m_socket = null;
				}
			}
		}
	}
}
