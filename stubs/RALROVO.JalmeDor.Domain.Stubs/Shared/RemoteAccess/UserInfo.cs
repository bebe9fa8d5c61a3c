// Stand-in for the domain server's shared contracts (RALROVO.JalmeDor.Domain.Shared.RemoteAccess), a host library that is not rebuilt.

using System;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.JalmeDor.Domain.Shared.RemoteAccess
{
    /// <summary>
    /// A user of the domain server.
    /// </summary>
    public class UserInfo : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";

        /// <summary>
        /// Empty user, filled by ReadFrom.
        /// </summary>
        private UserInfo()
        {
        }

        /// <summary>
        /// Constructor, one argument per property.
        /// </summary>
        public UserInfo(Guid id, string name, string password, string telephoneNumber1, string telephoneNumber2, string email1, string email2,
            string skype, string twitter, string description)
        {
            Id = id;
            Name = name;
            Password = password;
            TelephoneNumber1 = telephoneNumber1;
            TelephoneNumber2 = telephoneNumber2;
            Email1 = email1;
            Email2 = email2;
            Skype = skype;
            Twitter = twitter;
            Description = description;
        }

        /// <summary>
        /// The user's id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// The user's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The user's password.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// First telephone number.
        /// </summary>
        public string TelephoneNumber1 { get; private set; }

        /// <summary>
        /// Second telephone number.
        /// </summary>
        public string TelephoneNumber2 { get; private set; }

        /// <summary>
        /// First e-mail address.
        /// </summary>
        public string Email1 { get; private set; }

        /// <summary>
        /// Second e-mail address.
        /// </summary>
        public string Email2 { get; private set; }

        /// <summary>
        /// Skype name.
        /// </summary>
        public string Skype { get; private set; }

        /// <summary>
        /// Twitter name.
        /// </summary>
        public string Twitter { get; private set; }

        /// <summary>
        /// What the user is.
        /// </summary>
        public string Description { get; private set; }

        public string DefaultName
        {
            get { return "user"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            Id = reader.ReadValueAsAttribute(XML_NAMESPACE, "id", Guid.Empty);
            Name = reader.ReadValueAsAttribute(XML_NAMESPACE, "name", string.Empty);
            Password = reader.ReadValueAsAttribute(XML_NAMESPACE, "password", string.Empty);
            TelephoneNumber1 = reader.ReadValueAsAttribute(XML_NAMESPACE, "telephoneNumber1", string.Empty);
            TelephoneNumber2 = reader.ReadValueAsAttribute(XML_NAMESPACE, "telephoneNumber2", string.Empty);
            Email1 = reader.ReadValueAsAttribute(XML_NAMESPACE, "email1", string.Empty);
            Email2 = reader.ReadValueAsAttribute(XML_NAMESPACE, "email2", string.Empty);
            Skype = reader.ReadValueAsAttribute(XML_NAMESPACE, "skype", string.Empty);
            Twitter = reader.ReadValueAsAttribute(XML_NAMESPACE, "twitter", string.Empty);
            Description = reader.ReadValueAsAttribute(XML_NAMESPACE, "description", string.Empty);
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, "id", Id);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "name", Name);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "password", Password);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "telephoneNumber1", TelephoneNumber1);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "telephoneNumber2", TelephoneNumber2);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "email1", Email1);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "email2", Email2);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "skype", Skype);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "twitter", Twitter);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "description", Description);
        }
    }
}
