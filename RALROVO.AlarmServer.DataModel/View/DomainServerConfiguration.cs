/*
 * Exposes the users and groups of a Data.DomainServerConfiguration that may be attached, replaced
 * or detached at any time. While no configuration is attached, both collections read as null, so
 * binders must tolerate null. The class implements no change notification, so swapping the
 * configuration does not tell bound views to re-read Users or Groups.
 */
using RALROVO.AlarmServer.DataModel.Data;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace RALROVO.AlarmServer.DataModel.View
{
    public class DomainServerConfiguration
    {
        private Data.DomainServerConfiguration m_DomainServerConfiguration;

        public ObservableCollection<User> Users
        {
            // Returns the data object's own collection rather than a copy, so edits made through
            // it change the configuration itself.
            get { return (m_DomainServerConfiguration == null) ? null : m_DomainServerConfiguration.Users; }
        }

        public ObservableCollection<Group> Groups
        {
            get { return (m_DomainServerConfiguration == null) ? null : m_DomainServerConfiguration.Groups; }
        }

        /// <summary>
        /// Starts detached; Users and Groups stay null until SetDomainServerConfiguration is
        /// called.
        /// </summary>
        public DomainServerConfiguration()
            : this(null)
        {
        }

        public DomainServerConfiguration(Data.DomainServerConfiguration domainServerConfiguration)
        {
            this.m_DomainServerConfiguration = domainServerConfiguration;
        }

        /// <summary>
        /// Replaces the attached configuration and raises no event.
        /// </summary>
        public void SetDomainServerConfiguration(Data.DomainServerConfiguration domainServerConfiguration)
        {
            this.m_DomainServerConfiguration = domainServerConfiguration;
        }

        public void UnsetDomainServerConfiguration()
        {
            this.m_DomainServerConfiguration = null;
        }



    }




}
