/*
 * Holds where and as whom a ConnectionProfile reaches one kind of server, as a serializable
 * element. ConnectionProfile reads and writes its identities as a list under its serverIdentities
 * node, one element per identity named by XML_NODE_serverIdentity. All five values travel as
 * attributes in ConnectionProfile's namespace, so the whole profiles file uses one namespace.
 * GetOrAddServerIdentity creates new identities with empty strings and IsChecked true, while
 * ReadFrom falls back to empty strings and false.
 */
using System;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Dialogs.Wpf
{
    /// <summary>
    /// Where and as whom a connection profile connects to one kind of server.
    /// </summary>
    [SerializationGuid("3D2F7A61-9C4B-4E58-B1A7-6E0D5C8F2B93")]
    public class ServerIdentity : IRalrovoSerializable
    {
        #region Constants

        /// <summary>
        /// ConnectionProfile passes this as the element name of each item in its serverIdentities
        /// list.
        /// </summary>
        public const string XML_NODE_serverIdentity = "serverIdentity";
        public const string XML_ATTRIBUTE_serverKind = "serverKind";
        public const string XML_ATTRIBUTE_address = "address";
        public const string XML_ATTRIBUTE_userName = "userName";
        public const string XML_ATTRIBUTE_password = "password";
        public const string XML_ATTRIBUTE_isChecked = "isChecked";

        #endregion

        #region Properties

        /// <summary>
        /// The kind of server, as the dialog's callers name it ("AlarmServer", "DomainServer").
        /// </summary>
        public string ServerKind { get; set; }

        /// <summary>
        /// The server's address, an absolute URI.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Empty, not null, after GetOrAddServerIdentity or after reading a file that lacks the
        /// attribute.
        /// </summary>
        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Whether the profile connects to this server.
        /// </summary>
        public bool IsChecked { get; set; }

        #endregion

        #region IRalrovoSerializable

        public string DefaultName
        {
            get { return XML_NODE_serverIdentity; }
        }

        /// <summary>
        /// Taken from the SerializationGuid attribute of the runtime type.
        /// </summary>
        public Guid TypeId
        {
            get { return SerializationGuidAttribute.GetTypeGuid(GetType()); }
        }

        public void ReadFrom(IReader reader)
        {
            // A missing serverKind reads as empty, and GetServerIdentity compares kinds with
            // case-sensitive string equality, so such an entry is found only by a request for the
            // empty kind.
            ServerKind = reader.ReadValueAsAttribute<string>(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_serverKind, string.Empty);
            Address = reader.ReadValueAsAttribute<string>(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_address, string.Empty);
            UserName = reader.ReadValueAsAttribute<string>(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_userName, string.Empty);
            Password = reader.ReadValueAsAttribute<string>(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_password, string.Empty);
            // A missing isChecked reads as false, so the profile does not connect to that server.
            IsChecked = reader.ReadValueAsAttribute<bool>(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_isChecked, false);
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_serverKind, ServerKind);
            writer.WriteValueAsAttribute(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_address, Address);
            writer.WriteValueAsAttribute(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_userName, UserName);
            writer.WriteValueAsAttribute(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_password, Password);
            writer.WriteValueAsAttribute(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_isChecked, IsChecked);
        }

        #endregion
    }
}
