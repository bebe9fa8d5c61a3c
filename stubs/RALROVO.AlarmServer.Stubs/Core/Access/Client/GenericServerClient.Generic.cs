// Stand-in for the alarm server's remote-access types (RALROVO.Core.Access.Client), a host library that is not rebuilt.

using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using RALROVO.Core.Persistence.Storage;

namespace RALROVO.Core.Access.Client
{
    /// <summary>
    /// A client of a server with the contract TServer, with the persistent data every server keeps: uploaded and
    /// downloaded by id in the asynchronous Begin / End pattern, cancelled through the progress callback or
    /// CancelAsyncOperation.
    /// </summary>
    public class GenericServerClient<TServer> : GenericServerClient where TServer : class
    {
        private readonly ConcurrentDictionary<IAsyncResult, bool> m_CancelRequested = new ConcurrentDictionary<IAsyncResult, bool>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="remoteAddress">the server's address</param>
        protected GenericServerClient(Uri remoteAddress)
            : base(remoteAddress)
        {
        }

        /// <summary>
        /// Starts downloading the data kept under an id; EndDownloadPersistentData gives it.
        /// </summary>
        /// <param name="id">the data's id</param>
        /// <param name="progress">reports progress and asks for a cancel, or null</param>
        /// <param name="callback">called when the download ends, or null</param>
        /// <param name="state">the result's AsyncState</param>
        public IAsyncResult BeginDownloadPersistentData(DataId id, AsyncActionProgressCallback progress, AsyncCallback callback, object state)
        {
            return Begin(progress, callback, state, () =>
            {
                Metadata metadata;
                byte[] content = LoadData(id, out metadata);
                return Tuple.Create(metadata, new Content(content));
            }, null);
        }

        /// <summary>
        /// Waits for a download to end and gives its data.
        /// </summary>
        /// <exception cref="OperationCanceledException">the download was cancelled</exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">the server keeps nothing under the id</exception>
        public void EndDownloadPersistentData(IAsyncResult result, out Metadata metadata, out Content content)
        {
            Tuple<Metadata, Content> data = ((Task<Tuple<Metadata, Content>>)result).GetAwaiter().GetResult();
            metadata = data.Item1;
            content = data.Item2;
        }

        /// <summary>
        /// Starts uploading data to be kept under an id, replacing what the id held.
        /// </summary>
        /// <param name="id">the data's id</param>
        /// <param name="metadata">kept beside the data, or null</param>
        /// <param name="content">the data</param>
        /// <param name="progress">reports progress and asks for a cancel, or null</param>
        /// <param name="callback">called when the upload ends, or null</param>
        /// <param name="state">the result's AsyncState</param>
        public IAsyncResult BeginUploadPersistentData(DataId id, Metadata metadata, Content content, AsyncActionProgressCallback progress, AsyncCallback callback, object state)
        {
            return Begin(progress, callback, state, () => content.Data, data => StoreData(id, metadata, data));
        }

        /// <summary>
        /// Waits for an upload to end.
        /// </summary>
        /// <exception cref="OperationCanceledException">the upload was cancelled before the data was kept</exception>
        public void EndUploadPersistentData(IAsyncResult result)
        {
            ((Task)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Cancels a transfer that has not yet kept or read its data.
        /// </summary>
        public void CancelAsyncOperation(IAsyncResult result)
        {
            m_CancelRequested[result] = true;
        }

        private IAsyncResult Begin<T>(AsyncActionProgressCallback progress, AsyncCallback callback, object state, Func<T> read, Action<T> write)
        {
            Task<T> transfer = StartTransfer(state, (operation, done) =>
            {
                bool cancel = false;
                if (progress != null)
                {
                    progress(operation, done * 100, out cancel);
                }
                return cancel || m_CancelRequested.ContainsKey(operation);
            }, read, write);
            transfer.ContinueWith(ended =>
            {
                bool cancelRequested;
                m_CancelRequested.TryRemove(ended, out cancelRequested);
                if (callback != null)
                {
                    callback(ended);
                }
            });
            return transfer;
        }
    }
}
