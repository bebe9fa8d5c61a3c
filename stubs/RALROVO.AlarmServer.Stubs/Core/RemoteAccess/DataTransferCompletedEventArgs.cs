// Stand-in for the servers' remote-access types (RALROVO.Core.RemoteAccess), a host library that is not rebuilt.

using System;
using System.ComponentModel;

namespace RALROVO.Core.RemoteAccess
{
    /// <summary>
    /// Ends an asynchronous transfer: its error, whether it was cancelled, and the state it was started with.
    /// </summary>
    public class DataTransferCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="error">what failed, or null</param>
        /// <param name="cancelled">whether the transfer was cancelled</param>
        /// <param name="userState">the state the transfer was started with</param>
        public DataTransferCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Ends a download of client data, with the data its reader made of the stream.
    /// </summary>
    public class ClientDataDownloadCompletedEventArgs : DataTransferCompletedEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">the data read, or null after an error or a cancel</param>
        /// <param name="error">what failed, or null</param>
        /// <param name="cancelled">whether the download was cancelled</param>
        /// <param name="userState">the state the download was started with</param>
        public ClientDataDownloadCompletedEventArgs(object data, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Data = data;
        }

        /// <summary>
        /// The data read, or null after an error or a cancel.
        /// </summary>
        public object Data { get; private set; }
    }
}
