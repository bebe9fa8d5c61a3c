using System;
using System.Reflection;

namespace RALROVO.Core.Persistence.Serialization
{
    /// <summary>
    /// Gives a serializable class its type id, by which readers find the class again.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class SerializationGuidAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="guid">the type id in any format Guid parses</param>
        public SerializationGuidAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        /// <summary>
        /// The type id.
        /// </summary>
        public Guid Guid { get; private set; }

        /// <summary>
        /// Type id declared on the type itself (not inherited).
        /// </summary>
        /// <returns>the id, or Guid.Empty when the type has no attribute</returns>
        public static Guid GetTypeGuid(Type type)
        {
            SerializationGuidAttribute attribute = type.GetCustomAttribute<SerializationGuidAttribute>(false);
            return attribute == null ? Guid.Empty : attribute.Guid;
        }
    }
}
