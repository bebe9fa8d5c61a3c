// Stand-in for the alarm server's remote-access types (RALROVO.Core.Access.Client), a host library that is not rebuilt.

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Persistence.Storage;
using RALROVO.Core.RemoteAccess;

namespace RALROVO.Core.Access.Client
{
    /// <summary>
    /// A client of a server, signed in with its credentials. The stand-in reaches the server's folder
    /// (StandInServers) instead of the network, and keeps the server's persistent data there by id.
    /// </summary>
    public abstract class GenericServerClient
    {
        private const string DATA_FOLDER = "data";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="remoteAddress">the server's address</param>
        protected GenericServerClient(Uri remoteAddress)
        {
            ServerFolder = StandInServers.GetServerFolder(remoteAddress);
        }

        /// <summary>
        /// The user the client signs in as, taken as given.
        /// </summary>
        public ServerCredentials Credentials { get; set; }

        /// <summary>
        /// The folder that holds the server's state.
        /// </summary>
        protected string ServerFolder { get; private set; }

        /// <summary>
        /// Runs a transfer on the thread pool: reads what is transferred, then writes it where it goes. The
        /// transfer asks for a cancel before the read and before the write.
        /// </summary>
        /// <param name="state">the state the transfer's result carries</param>
        /// <param name="isCancelRequested">asked with the transfer and the share done (0 to 1)</param>
        /// <param name="read">gets what is transferred</param>
        /// <param name="write">puts it where it goes, or null</param>
        /// <returns>the transfer, cancelled when a cancel was asked for, faulted when read or write threw</returns>
        protected Task<T> StartTransfer<T>(object state, Func<IAsyncResult, double, bool> isCancelRequested, Func<T> read, Action<T> write)
        {
            TaskCompletionSource<T> completion = new TaskCompletionSource<T>(state);
            Task.Run(() =>
            {
                try
                {
                    if (isCancelRequested(completion.Task, 0.0))
                    {
                        completion.SetCanceled();
                        return;
                    }
                    T result = read();
                    if (isCancelRequested(completion.Task, 0.5))
                    {
                        completion.SetCanceled();
                        return;
                    }
                    if (write != null)
                    {
                        write(result);
                    }
                    completion.SetResult(result);
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
            });
            return completion.Task;
        }

        /// <summary>
        /// Keeps data and its metadata on the server under an id, replacing what the id held.
        /// </summary>
        protected void StoreData(DataId id, Metadata metadata, byte[] content)
        {
            using (StandInServers.Lock(ServerFolder))
            {
                string file = GetDataFile(id);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, content);
                File.Delete(file + ".metadata");
                if (metadata != null)
                {
                    StandInServers.Write(file + ".metadata", metadata.DefaultName, metadata);
                }
            }
        }

        /// <summary>
        /// Reads the data and metadata kept on the server under an id.
        /// </summary>
        /// <exception cref="KeyNotFoundException">the server keeps nothing under the id</exception>
        protected byte[] LoadData(DataId id, out Metadata metadata)
        {
            using (StandInServers.Lock(ServerFolder))
            {
                string file = GetDataFile(id);
                if (!File.Exists(file))
                {
                    throw new KeyNotFoundException(string.Format("The server keeps no data with the id {0}.", id));
                }
                metadata = StandInServers.Read<Metadata>(file + ".metadata", "metadata");
                return File.ReadAllBytes(file);
            }
        }

        private string GetDataFile(DataId id)
        {
            return Path.Combine(ServerFolder, DATA_FOLDER, Uri.EscapeDataString(id.Name));
        }
    }
}
