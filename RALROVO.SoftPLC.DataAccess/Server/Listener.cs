/*
 * Accepts TCP connections on a port on a background thread and creates a SocketServer for each
 * accepted socket, keeping them in a synchronized list. RemoveServer takes a server out of that
 * list. Close stops listening and keeps force-stopping the servers until the list is empty or the
 * retries run out. ListenerStoppedEvent is set when the accept thread ends.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    public class Listener : IListener
    {
        private Int32 m_port;
        private TcpListener m_tcp_listener;
        private ISoftPLCDevice m_soft_plc_device;
        private AutoResetEvent m_listener_stopped;
        private ArrayList m_running_servers;

        public AutoResetEvent ListenerStoppedEvent
        {
            get { return m_listener_stopped; }
        }

        public Listener(Int32 port, ISoftPLCDevice soft_plc_device)
        {
            // The accept thread adds servers while Close and RemoveServer may run on other
            // threads, so the list is wrapped for synchronized access.
            m_running_servers = ArrayList.Synchronized(new ArrayList());
            m_listener_stopped = new AutoResetEvent(false);

            m_port = port;
            m_soft_plc_device = soft_plc_device;
            // The thread starts in the constructor, so listening begins as soon as the object
            // exists.
            var thrd = new Thread(WaitForConnection)
            {
                IsBackground = true,
                Name = "Socket server listener thread.",
            };
            thrd.Start();
        }

        public void Close()
        {
            // Stopping the listener makes a blocked AcceptSocket throw, which ends
            // WaitForConnection.
            m_tcp_listener.Stop();
            // Because local_isDone takes the value before the decrement, it runs from 30 down to
            // 0. That gives at most 31 passes of about one second each.
            Int32 isDone = 30;
            Int32 local_isDone;
            do
            {
                lock (m_running_servers.SyncRoot)
                {
                    for (var i = 0; i < m_running_servers.Count; i++)
                    {
                        (m_running_servers[i] as SocketServer).ForceStop();    //prerusime nam servry
                    }
                }
                System.Threading.Thread.Sleep(1000);
                // The servers are checked only after the one-second pause, which gives them time
                // to leave the list.
                if (m_running_servers.Count == 0)
                {
                    break;
                }
                local_isDone = isDone--;
            } while (local_isDone > 0);
        }

        public void WaitForConnection()
        {
            // Any exception, including the one caused by Close stopping the listener, ends the
            // loop silently, and finally then signals the stopped event.
            try
            {
                m_tcp_listener = new TcpListener(IPAddress.Any, m_port);
                while (true)
                {
                    m_tcp_listener.Start();

                    // Blocks until a client connects.
                    var newSocket = m_tcp_listener.AcceptSocket();  //cakame na pripojenie
                    var server = new SocketServer(this, newSocket, m_soft_plc_device);
                    m_running_servers.Add(server);   //pridame socket k aktivnym socketom
                }
            }
            catch
            {
            }
            finally
            {
                // An AutoResetEvent releases a single waiter and then resets.
                m_listener_stopped.Set();
            }
        }

        public void RemoveServer(SocketServer server)
        {
            // Removing a server that is not in the list does nothing.
            m_running_servers.Remove(server);
        }
    }
}
