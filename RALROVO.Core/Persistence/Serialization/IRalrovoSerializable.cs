using System;

namespace RALROVO.Core.Persistence.Serialization
{
    /// <summary>
    /// An object that writes its state to an IWriter and reads it back from an IReader.
    /// Implementers need a parameterless constructor (public or not), so a reader can create them.
    /// </summary>
    public interface IRalrovoSerializable
    {
        /// <summary>
        /// Element name used when the caller gives none, e.g. for the items of a list.
        /// </summary>
        string DefaultName { get; }

        /// <summary>
        /// Identifies the concrete type, so an abstract object or a list item can be created again
        /// as the type it was written as. Guid.Empty means no identifier.
        /// </summary>
        Guid TypeId { get; }

        /// <summary>
        /// Restores this object from the element the reader stands on.
        /// </summary>
        /// <param name="reader">reader positioned on this object's element</param>
        void ReadFrom(IReader reader);

        /// <summary>
        /// Writes this object into the element the writer stands on.
        /// </summary>
        /// <param name="writer">writer positioned on this object's element</param>
        void WriteTo(IWriter writer);
    }
}
