/*
 * Rebuilds objects from the XElement tree that RalrovoXmlSerializer loads, one reader per object
 * element. Child objects and list items are found by namespace-qualified name, and ReadElement
 * creates each instance, picking the subtype named by its typeId attribute through the
 * serializer's ResolveType. It then hands the instance a new reader over its own element, so the
 * recursion follows the document's nesting. Values come from attributes, turned from text by the
 * same rules XmlObjectWriter uses to write them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Persistence.Xml
{
    /// <summary>
    /// IReader over one object element of a document read by RalrovoXmlSerializer.
    /// </summary>
    internal class XmlObjectReader : IReader
    {
        private readonly RalrovoXmlSerializer m_Serializer;
        private readonly XElement m_Element;

        public XmlObjectReader(RalrovoXmlSerializer serializer, XElement element)
        {
            m_Serializer = serializer;
            m_Element = element;
        }

        public T ReadValueAsAttribute<T>(string ns, string name, T defaultValue)
        {
            // The namespace is dropped when it equals the element's, as the writer does; e.g. ns
            // "urn:a" on an element in "urn:a" looks up the plain name.
            XAttribute attribute = m_Element.Attribute(GetAttributeName(m_Element, ns, name));
            return (attribute == null) ? defaultValue : ConvertFrom<T>(attribute.Value);
        }

        public T ReadValueAsAttribute<T>(string ns, string name)
        {
            XAttribute attribute = m_Element.Attribute(GetAttributeName(m_Element, ns, name));
            if (attribute == null)
            {
                throw new XmlException(string.Format("Attribute {0} is missing on element {1}.", name, m_Element.Name));
            }
            return ConvertFrom<T>(attribute.Value);
        }

        public T ReadObject<T>(string ns, string name) where T : IRalrovoSerializable
        {
            // Only the first child with this name is read; an absent child gives default(T), which
            // is null for class types.
            XElement element = m_Element.Element(XName.Get(name, ns));
            return (element == null) ? default(T) : ReadElement<T>(element);
        }

        public IRalrovoSerializable ReadAbstractObject(string ns, string name)
        {
            // With T as the interface, which counts as abstract, an element whose typeId resolves
            // to no type throws in ReadElement.
            return ReadObject<IRalrovoSerializable>(ns, name);
        }

        public IList<T> ReadListOfObjects<T>(string ns, string listName, string itemName) where T : IRalrovoSerializable
        {
            return ReadListOfObjects<T>(ns, listName, itemName, null);
        }

        public IList<T> ReadListOfObjects<T>(string ns, string listName, string itemName, IList<T> defaultValue) where T : IRalrovoSerializable
        {
            XElement list = m_Element.Element(XName.Get(listName, ns));
            if (list == null)
            {
                return defaultValue;
            }
            List<T> items = new List<T>();
            // Only direct children named itemName in ns become items. An empty list element gives
            // an empty list, not defaultValue.
            foreach (XElement element in list.Elements(XName.Get(itemName, ns)))
            {
                items.Add(ReadElement<T>(element));
            }
            return items;
        }

        /// <summary>
        /// Creates the object of an element and lets it read itself. The element's type id picks
        /// the type when it names T or a subtype of T.
        /// </summary>
        /// <exception cref="SerializationException">no concrete type is known for the element</exception>
        internal T ReadElement<T>(XElement element) where T : IRalrovoSerializable
        {
            Type type = typeof(T);
            XAttribute typeId = element.Attribute(RalrovoXmlSerializer.TypeIdAttribute);
            if (typeId != null)
            {
                // Malformed id text makes the Guid constructor throw FormatException.
                Type written = m_Serializer.ResolveType(new Guid(typeId.Value));
                // A resolved type that is not assignable to T is ignored and T itself is used, so
                // the cast below cannot fail on a foreign id.
                if (written != null && type.IsAssignableFrom(written))
                {
                    type = written;
                }
            }
            if (type.IsAbstract)
            {
                throw new SerializationException(string.Format("No type is known for element {0} with type id {1}.", element.Name, (typeId == null) ? "(none)" : typeId.Value));
            }
            // Passing true allows the non-public parameterless constructor that
            // IRalrovoSerializable permits.
            T obj = (T)Activator.CreateInstance(type, true);
            obj.ReadFrom(new XmlObjectReader(m_Serializer, element));
            return obj;
        }

        /// <summary>
        /// An attribute in the namespace of its element is written unqualified.
        /// </summary>
        internal static XName GetAttributeName(XElement element, string ns, string name)
        {
            return (ns == element.Name.NamespaceName) ? XName.Get(name) : XName.Get(name, ns);
        }

        private static T ConvertFrom<T>(string text)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)text;
            }
            // Round-trip parsing keeps the kind and fractional seconds that the writer stores.
            if (typeof(T) == typeof(DateTime))
            {
                return (T)(object)XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            }
            // Text the converter cannot parse, such as "abc" for an int, makes it throw.
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
        }
    }
}
