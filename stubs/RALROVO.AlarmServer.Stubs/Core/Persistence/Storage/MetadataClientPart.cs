// Stand-in for the servers' persistent data storage types (RALROVO.Core.Persistence.Storage), a host library that is not rebuilt.

using System;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Persistence.Storage
{
    /// <summary>
    /// What a client states about a piece of data it uploads. The callers state nothing, so it holds no value.
    /// </summary>
    public class MetadataClientPart : IRalrovoSerializable
    {
        public string DefaultName
        {
            get { return "clientPart"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
        }

        public void WriteTo(IWriter writer)
        {
        }
    }
}
