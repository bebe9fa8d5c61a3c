// Stand-in for the alarm server's client library (RALROVO.AlarmServer.ServerAccess), a host library that is not rebuilt.

using System;
using System.ComponentModel;
using RALROVO.AlarmServer.Shared.Configuration;
using RALROVO.Core.RemoteAccess;

namespace RALROVO.AlarmServer.ServerAccess
{
    /// <summary>
    /// Ends an asynchronous request for items, such as the records of a history.
    /// </summary>
    public class CompleteGetChangedItemsCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="result">the items, or null after an error</param>
        /// <param name="error">what failed, or null</param>
        /// <param name="cancelled">whether the request was cancelled</param>
        /// <param name="userState">the state the request was started with</param>
        public CompleteGetChangedItemsCompletedEventArgs(T[] result, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Result = result;
        }

        /// <summary>
        /// The items, or null after an error.
        /// </summary>
        public T[] Result { get; private set; }
    }

    /// <summary>
    /// Ends a download of the server's configuration.
    /// </summary>
    public class ConfigurationDownloadCompletedEventArgs : DataTransferCompletedEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="configuration">the configuration, or null after an error or a cancel</param>
        /// <param name="error">what failed, or null</param>
        /// <param name="cancelled">whether the download was cancelled</param>
        /// <param name="userState">the state the download was started with</param>
        public ConfigurationDownloadCompletedEventArgs(ServerConfiguration configuration, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// The configuration, or null after an error or a cancel.
        /// </summary>
        public ServerConfiguration Configuration { get; private set; }
    }
}
