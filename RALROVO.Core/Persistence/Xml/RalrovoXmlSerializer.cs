using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Persistence.Xml
{
    /// <summary>
    /// Reads and writes one root IRalrovoSerializable object as an XML document in a file or a stream.
    /// Objects are elements, values are attributes, and every object element carries its type id in
    /// the attribute "typeId", so abstract objects and list items are created again as their own type.
    /// </summary>
    public class RalrovoXmlSerializer
    {
        /// <summary>
        /// Attribute that holds an object's type id.
        /// </summary>
        internal const string TypeIdAttribute = "typeId";

        /// <summary>
        /// Types marked with SerializationGuidAttribute in the loaded assemblies, by type id.
        /// </summary>
        private static readonly Dictionary<Guid, Type> s_MarkedTypes = new Dictionary<Guid, Type>();

        /// <summary>
        /// Number of loaded assemblies when s_MarkedTypes was last filled.
        /// </summary>
        private static int s_ScannedAssemblyCount;

        private readonly string m_FileName;
        private readonly Stream m_Stream;
        private readonly Dictionary<Guid, Type> m_AbstractTypes = new Dictionary<Guid, Type>();

        /// <summary>
        /// Serializer over a file.
        /// </summary>
        public RalrovoXmlSerializer(string fileName)
            : this(fileName, null)
        {
        }

        /// <summary>
        /// Serializer over a file.
        /// </summary>
        /// <param name="fileName">file read by ReadRoot and replaced by WriteRoot</param>
        /// <param name="abstractTypes">types of abstract objects by type id, or null</param>
        public RalrovoXmlSerializer(string fileName, IDictionary<Guid, Type> abstractTypes)
        {
            m_FileName = fileName;
            AddAbstractTypes(abstractTypes);
        }

        /// <summary>
        /// Serializer over a stream, which it reads or writes from its current position and leaves open.
        /// </summary>
        /// <param name="stream">stream to read or write</param>
        /// <param name="abstractTypes">types of abstract objects by type id, or null</param>
        public RalrovoXmlSerializer(Stream stream, IDictionary<Guid, Type> abstractTypes)
        {
            m_Stream = stream;
            AddAbstractTypes(abstractTypes);
        }

        /// <summary>
        /// Registers the type created for objects written with the given type id. Registered types
        /// take precedence over types marked with SerializationGuidAttribute.
        /// </summary>
        public void AddAbstractType(Guid typeId, Type type)
        {
            m_AbstractTypes[typeId] = type;
        }

        /// <summary>
        /// Reads the document and creates the root object from it.
        /// </summary>
        /// <param name="ns">namespace of the root element</param>
        /// <param name="name">name of the root element</param>
        /// <exception cref="XmlException">the document is not well formed, or its root has another name</exception>
        public T ReadRoot<T>(string ns, string name) where T : IRalrovoSerializable
        {
            XDocument document = (m_Stream != null) ? XDocument.Load(m_Stream) : XDocument.Load(m_FileName);
            if (document.Root.Name != XName.Get(name, ns))
            {
                throw new XmlException(string.Format("Root element {0} found where {1} was expected.", document.Root.Name, XName.Get(name, ns)));
            }
            return new XmlObjectReader(this, document.Root).ReadElement<T>(document.Root);
        }

        /// <summary>
        /// Writes the root object as a whole document, replacing the file's content.
        /// </summary>
        /// <param name="ns">namespace of the root element</param>
        /// <param name="name">name of the root element</param>
        /// <param name="obj">the object to write</param>
        public void WriteRoot(string ns, string name, IRalrovoSerializable obj)
        {
            XDocument document = new XDocument(XmlObjectWriter.CreateElement(ns, name, obj));
            if (m_Stream != null)
            {
                document.Save(m_Stream);
            }
            else
            {
                document.Save(m_FileName);
            }
        }

        private void AddAbstractTypes(IDictionary<Guid, Type> abstractTypes)
        {
            if (abstractTypes != null)
            {
                foreach (KeyValuePair<Guid, Type> pair in abstractTypes)
                {
                    AddAbstractType(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Finds the type written with the given type id: a registered type, else a loaded type
        /// marked with SerializationGuidAttribute.
        /// </summary>
        /// <returns>the type, or null when none is known</returns>
        internal Type ResolveType(Guid typeId)
        {
            Type type;
            if (m_AbstractTypes.TryGetValue(typeId, out type))
            {
                return type;
            }
            lock (s_MarkedTypes)
            {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (!s_MarkedTypes.TryGetValue(typeId, out type) && assemblies.Length != s_ScannedAssemblyCount)
                {
                    // The assemblies are searched again only once more have been loaded, and only
                    // those that can use the attribute. Of two types with one id, the first found stays.
                    string coreName = typeof(SerializationGuidAttribute).Assembly.GetName().Name;
                    foreach (Type marked in assemblies
                        .Where(a => a.GetName().Name == coreName || a.GetReferencedAssemblies().Any(r => r.Name == coreName))
                        .SelectMany(GetLoadableTypes))
                    {
                        Guid markedId = SerializationGuidAttribute.GetTypeGuid(marked);
                        if (markedId != Guid.Empty)
                        {
                            s_MarkedTypes.TryAdd(markedId, marked);
                        }
                    }
                    s_ScannedAssemblyCount = assemblies.Length;
                    s_MarkedTypes.TryGetValue(typeId, out type);
                }
            }
            return type;
        }

        /// <summary>
        /// Types of an assembly, leaving out those whose base types cannot be loaded here.
        /// </summary>
        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
