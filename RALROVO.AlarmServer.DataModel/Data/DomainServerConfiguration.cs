/*
 * Editable model of the domain server's users and groups, built from a
 * Core.DomainServerConfiguration and convertible back to one. Loading adds users before groups,
 * because each Group resolves its member ids against this object's Users. Export rebuilds UserInfo
 * and GroupInfo lists and carries the stored server identity over unchanged. GetEntity searches
 * users first, then groups.
 */
namespace RALROVO.AlarmServer.DataModel.Data {
    using System;

    using RALROVO.AlarmServer.DataModel.Core;
    using RALROVO.Core.Access.Server;
    using RALROVO.DataModel.Collections;
    using RALROVO.JalmeDor.Domain.Shared.RemoteAccess;
    using RALROVO.DataModel;

    public class DomainServerConfiguration : DataModelBase {

        /// <summary>
        /// Kept only so that GetDomainServerConfiguration can copy it back on export.
        /// </summary>
        private ServerIdentity m_ServerIdentity;

        private BindableCollectionWithDictionary<Guid, User> m_Users = new BindableCollectionWithDictionary<Guid, User>();
        public BindableCollectionWithDictionary<Guid, User> Users {
            get { return m_Users; }
        }

        private BindableCollectionWithDictionary<Guid, Group> m_Groups = new BindableCollectionWithDictionary<Guid, Group>();
        public BindableCollectionWithDictionary<Guid, Group> Groups {
            get { return m_Groups; }
        }

        /// <summary>
        /// If a Guid exists in both collections, the user is returned. Returns null if the Guid is
        /// in neither.
        /// </summary>
        public AuthenticationEntity GetEntity(Guid id) {
            User user;
            if (this.Users.TryGetValue(id, out user)) {
                return user;
            }
            Group group;
            if (this.Groups.TryGetValue(id, out group)) {
                return group;
            }
            return null;
        }

        public DomainServerConfiguration() {
        }

        public DomainServerConfiguration(Core.DomainServerConfiguration domainServerConfiguration) {
            this.Update(domainServerConfiguration);
        }

        private void ClearUsers() {
            this.Users.Clear();
        }

        private void ClearGroups() {
            this.Groups.Clear();
        }

        private void AddUser(UserInfo userInfo) {
            User user = new User(userInfo);
            this.Users.Add(user.Id, user);
        }

        private void AddGroup(GroupInfo groupInfo) {
            Group group = new Group(groupInfo, this);
            this.Groups.Add(group.Id, group);
        }

        /// <summary>
        /// Existing users and groups are not cleared first, so entries are added to whatever the
        /// collections already hold.
        /// </summary>
        private void Update(RALROVO.AlarmServer.DataModel.Core.DomainServerConfiguration domainServerConfiguration) {
            m_ServerIdentity = domainServerConfiguration.ServerIdentity;
            foreach (var userInfo in domainServerConfiguration.Users) {
                this.AddUser(userInfo);
            }
            // Groups are added only after every user is present. Each Group constructor looks
            // members up in Users, and a member id not yet loaded would be dropped.
            foreach (var groupInfo in domainServerConfiguration.Groups) {
                this.AddGroup(groupInfo);
            }
        }

        public Core.DomainServerConfiguration GetDomainServerConfiguration() {
            Core.DomainServerConfiguration domainServerConfiguration = new Core.DomainServerConfiguration();
            domainServerConfiguration.ServerIdentity = m_ServerIdentity;

            foreach (User user in this.Users) {
                domainServerConfiguration.Users.Add(user.GetUserInfo());
            }
            foreach (Group group in this.Groups) {
                domainServerConfiguration.Groups.Add(group.GetGroupInfo());
            }

            return domainServerConfiguration;
        }
    }
}
