// Stand-in for the alarm server's remote-access types (RALROVO.Core.Access.Server), a host library that is not rebuilt.

using System;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Access.Server
{
    /// <summary>
    /// Where a server is and who signs in to it. Serialized with the configurations that name a server.
    /// </summary>
    public class ServerIdentity : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_ATTRIBUTE_uri = "uri";
        private const string XML_ATTRIBUTE_name = "name";
        private const string XML_ATTRIBUTE_password = "password";
        private const string XML_ATTRIBUTE_passwordEncoding = "passwordEncoding";

        /// <summary>
        /// Empty identity, filled by ReadFrom.
        /// </summary>
        private ServerIdentity()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uri">the server's address</param>
        /// <param name="name">the user name</param>
        /// <param name="password">the user's password</param>
        public ServerIdentity(string uri, string name, PasswordEntry password)
        {
            Uri = uri;
            Name = name;
            Password = password;
        }

        /// <summary>
        /// The server's address.
        /// </summary>
        public string Uri { get; private set; }

        /// <summary>
        /// The user name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The user's password.
        /// </summary>
        public PasswordEntry Password { get; private set; }

        public string DefaultName
        {
            get { return "serverIdentity"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            Uri = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_uri, string.Empty);
            Name = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, string.Empty);
            Password = new PasswordEntry(reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_passwordEncoding, PasswordEncoding.PlainText),
                reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_password, string.Empty));
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_uri, Uri);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, Name);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_password, Password.Text);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_passwordEncoding, Password.Encoding);
        }
    }
}
