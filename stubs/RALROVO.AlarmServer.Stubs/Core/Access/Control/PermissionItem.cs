// Stand-in for the alarm server's access-control types (RALROVO.Core.Access.Control), a host library that is not rebuilt.

using System;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Access.Control
{
    /// <summary>
    /// One permission, by name, and whether it is granted.
    /// </summary>
    public class PermissionItem : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_ATTRIBUTE_name = "name";
        private const string XML_ATTRIBUTE_isGranted = "isGranted";

        /// <summary>
        /// Empty permission, filled by ReadFrom.
        /// </summary>
        protected PermissionItem()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">the permission's name</param>
        /// <param name="isGranted">whether it is granted</param>
        public PermissionItem(string name, bool isGranted)
        {
            Name = name;
            IsGranted = isGranted;
        }

        /// <summary>
        /// The permission's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Whether the permission is granted.
        /// </summary>
        public bool IsGranted { get; set; }

        /// <summary>
        /// A copy that changes independently of this one.
        /// </summary>
        public PermissionItem DeepClone()
        {
            return (PermissionItem)MemberwiseClone();
        }

        public override string ToString()
        {
            return Name;
        }

        public string DefaultName
        {
            get { return "permission"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            Name = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, string.Empty);
            IsGranted = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_isGranted, false);
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, Name);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_isGranted, IsGranted);
        }
    }
}
