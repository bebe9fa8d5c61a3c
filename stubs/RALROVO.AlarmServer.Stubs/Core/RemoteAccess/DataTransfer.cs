// Stand-in for the servers' remote-access types (RALROVO.Core.RemoteAccess), a host library that is not rebuilt.

using System.IO;

namespace RALROVO.Core.RemoteAccess
{
    /// <summary>
    /// Writes the data of an upload into the stream the transfer sends.
    /// </summary>
    /// <param name="stream">the stream to write</param>
    /// <param name="userState">the state the upload was started with</param>
    public delegate void AsyncWriteToStreamDelegate(Stream stream, object userState);

    /// <summary>
    /// Reads the data of a download from the stream the transfer received.
    /// </summary>
    /// <param name="stream">the stream to read</param>
    /// <param name="userState">the state the download was started with</param>
    /// <returns>the data read, handed to the completed event</returns>
    public delegate object AsyncReadFromStreamDelegate(Stream stream, object userState);

    /// <summary>
    /// Reports the progress of a transfer and asks whether to cancel it.
    /// </summary>
    /// <returns>true to cancel the transfer</returns>
    public delegate bool DataTransferProgressAndCancellationDelegate(DataTransferProgress progress);

    /// <summary>
    /// How far a transfer has come.
    /// </summary>
    public class DataTransferProgress
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="transferredPercentage">share transferred, 0 to 1, or null when unknown</param>
        public DataTransferProgress(double? transferredPercentage)
        {
            TransferredPercentage = transferredPercentage;
        }

        /// <summary>
        /// Share transferred, 0 to 1 (the scale of a work item's progress), or null when unknown.
        /// </summary>
        public double? TransferredPercentage { get; private set; }
    }

    /// <summary>
    /// Whether a transfer is compressed on the wire. The stand-ins have no wire, so it changes nothing they keep.
    /// </summary>
    public enum TransferCompression
    {
        /// <summary>
        /// Compress the transferred data.
        /// </summary>
        Compress
    }
}
