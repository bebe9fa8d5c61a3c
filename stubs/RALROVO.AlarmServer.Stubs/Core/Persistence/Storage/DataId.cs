// Stand-in for the servers' persistent data storage types (RALROVO.Core.Persistence.Storage), a host library that is not rebuilt.

namespace RALROVO.Core.Persistence.Storage
{
    /// <summary>
    /// Names a piece of data a server keeps for its clients.
    /// </summary>
    public class DataId
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">the name the data is kept under</param>
        public DataId(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The name the data is kept under.
        /// </summary>
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
