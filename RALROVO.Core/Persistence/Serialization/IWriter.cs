using System.Collections.Generic;

namespace RALROVO.Core.Persistence.Serialization
{
    /// <summary>
    /// Writes the parts of one serialized object: its values, its child objects and its lists.
    /// A null value, object or list is not written, so it reads back as the reader's default.
    /// </summary>
    public interface IWriter
    {
        /// <summary>
        /// Writes a value as an attribute, converted with the type's invariant converter.
        /// </summary>
        void WriteValueAsAttribute<T>(string ns, string name, T value);

        /// <summary>
        /// Writes a child object, with its type id.
        /// </summary>
        void WriteObject(string ns, string name, IRalrovoSerializable obj);

        /// <summary>
        /// Writes a child object that is read back with IReader.ReadAbstractObject.
        /// </summary>
        void WriteAbstractObject(string ns, string name, IRalrovoSerializable obj);

        /// <summary>
        /// Writes a list element holding one element per item, each named by the item's DefaultName.
        /// </summary>
        void WriteListOfObjects<T>(string ns, string listName, IEnumerable<T> items) where T : IRalrovoSerializable;

        /// <summary>
        /// Writes a list element holding one element named itemName per item.
        /// </summary>
        void WriteListOfObjects<T>(string ns, string listName, string itemName, IEnumerable<T> items) where T : IRalrovoSerializable;
    }
}
