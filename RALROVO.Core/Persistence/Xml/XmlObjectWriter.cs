using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Persistence.Xml
{
    /// <summary>
    /// IWriter that fills one object element of a document written by RalrovoXmlSerializer.
    /// </summary>
    internal class XmlObjectWriter : IWriter
    {
        private readonly XElement m_Element;

        private XmlObjectWriter(XElement element)
        {
            m_Element = element;
        }

        public void WriteValueAsAttribute<T>(string ns, string name, T value)
        {
            if (value != null)
            {
                // Times keep their milliseconds and kind: the converter's invariant text would drop both.
                string text = (value is string) ? (string)(object)value
                    : (value is DateTime) ? XmlConvert.ToString((DateTime)(object)value, XmlDateTimeSerializationMode.RoundtripKind)
                    : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
                m_Element.SetAttributeValue(XmlObjectReader.GetAttributeName(m_Element, ns, name), text);
            }
        }

        public void WriteObject(string ns, string name, IRalrovoSerializable obj)
        {
            if (obj != null)
            {
                m_Element.Add(CreateElement(ns, name, obj));
            }
        }

        public void WriteAbstractObject(string ns, string name, IRalrovoSerializable obj)
        {
            // Every object element carries its type id, which is all an abstract object needs.
            WriteObject(ns, name, obj);
        }

        public void WriteListOfObjects<T>(string ns, string listName, IEnumerable<T> items) where T : IRalrovoSerializable
        {
            WriteListOfObjects(ns, listName, null, items);
        }

        public void WriteListOfObjects<T>(string ns, string listName, string itemName, IEnumerable<T> items) where T : IRalrovoSerializable
        {
            if (items != null)
            {
                XElement list = new XElement(XName.Get(listName, ns));
                foreach (T item in items)
                {
                    list.Add(CreateElement(ns, itemName ?? item.DefaultName, item));
                }
                m_Element.Add(list);
            }
        }

        /// <summary>
        /// Creates the element of an object, with its type id, and lets the object write itself into it.
        /// </summary>
        internal static XElement CreateElement(string ns, string name, IRalrovoSerializable obj)
        {
            XElement element = new XElement(XName.Get(name, ns));
            if (obj.TypeId != Guid.Empty)
            {
                element.SetAttributeValue(RalrovoXmlSerializer.TypeIdAttribute, obj.TypeId.ToString());
            }
            obj.WriteTo(new XmlObjectWriter(element));
            return element;
        }
    }
}
