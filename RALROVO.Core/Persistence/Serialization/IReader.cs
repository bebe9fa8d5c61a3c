using System.Collections.Generic;

namespace RALROVO.Core.Persistence.Serialization
{
    /// <summary>
    /// Reads the parts of one serialized object: its values, its child objects and its lists.
    /// Names are qualified by the namespace the caller passes.
    /// </summary>
    public interface IReader
    {
        /// <summary>
        /// Reads a value kept as an attribute, converted with the type's invariant converter.
        /// </summary>
        /// <returns>the value, or defaultValue when the attribute is absent</returns>
        T ReadValueAsAttribute<T>(string ns, string name, T defaultValue);

        /// <summary>
        /// Reads a value kept as an attribute that must be present.
        /// </summary>
        /// <exception cref="System.Xml.XmlException">the attribute is absent</exception>
        T ReadValueAsAttribute<T>(string ns, string name);

        /// <summary>
        /// Reads a child object. When its type id names a known subtype of T, that subtype is created.
        /// </summary>
        /// <returns>the object, or null when the element is absent</returns>
        T ReadObject<T>(string ns, string name) where T : IRalrovoSerializable;

        /// <summary>
        /// Reads a child object whose type is found by the type id it was written with: the types
        /// registered on the serializer first, then the types marked with SerializationGuidAttribute.
        /// </summary>
        /// <returns>the object, or null when the element is absent</returns>
        IRalrovoSerializable ReadAbstractObject(string ns, string name);

        /// <summary>
        /// Reads the item elements of a list element.
        /// </summary>
        /// <returns>the items, or null when the list element is absent</returns>
        IList<T> ReadListOfObjects<T>(string ns, string listName, string itemName) where T : IRalrovoSerializable;

        /// <summary>
        /// Reads the item elements of a list element.
        /// </summary>
        /// <returns>the items, or defaultValue when the list element is absent</returns>
        IList<T> ReadListOfObjects<T>(string ns, string listName, string itemName, IList<T> defaultValue) where T : IRalrovoSerializable;
    }
}
