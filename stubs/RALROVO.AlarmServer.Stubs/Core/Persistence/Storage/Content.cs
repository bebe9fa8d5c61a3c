// Stand-in for the servers' persistent data storage types (RALROVO.Core.Persistence.Storage), a host library that is not rebuilt.

namespace RALROVO.Core.Persistence.Storage
{
    /// <summary>
    /// The bytes of a piece of data a server keeps.
    /// </summary>
    public class Content
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">the bytes</param>
        public Content(byte[] data)
        {
            Data = data;
        }

        /// <summary>
        /// The bytes.
        /// </summary>
        public byte[] Data { get; private set; }
    }
}
