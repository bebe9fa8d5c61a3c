/*
 * Group identity whose members are resolved to the User objects of the owning
 * DomainServerConfiguration. A group therefore shares user instances with the configuration
 * instead of holding its own copies. Update copies id, name and description from a GroupInfo and
 * rebuilds the member list. GetGroupInfo converts the current members back.
 */
namespace RALROVO.AlarmServer.DataModel.Data {
    using System.Windows;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using RALROVO.JalmeDor.Domain.Shared.RemoteAccess;

    public class Group : AuthenticationEntity {

        /// <summary>
        /// Supplies the user lookup; its Users must already be filled when Update runs.
        /// </summary>
        private DomainServerConfiguration m_DomainServerConfiguration;

        private ObservableCollection<User> m_Users = new ObservableCollection<User>();
        public ObservableCollection<User> Users {
            get { return m_Users; }
            private set { 
                ObservableCollection<User> users = m_Users;
                m_Users = value;
                this.RaisePropertyChanged("Users", m_Users);
            }
        }

        public Group(GroupInfo groupInfo, DomainServerConfiguration domainServerConfiguration) {
            m_DomainServerConfiguration = domainServerConfiguration;
            this.Update(groupInfo);
        }

        public void Update(GroupInfo groupInfo) {
            this.Id = groupInfo.Id;
            this.Name = groupInfo.Name;
            this.Description = groupInfo.Description;
            // The list is rebuilt from scratch on each Update. Members whose ids are not in the
            // configuration's Users are dropped without error. Example: a GroupInfo with members
            // u1 and u2, where only u1 is loaded, gives Users [u1], and a later GetGroupInfo then
            // exports only u1.
            this.Users.Clear();
            if (groupInfo.Members != null) {
                foreach (UserInfo userInfo in groupInfo.Members) {
                    if (m_DomainServerConfiguration.Users != null) {
                        if (m_DomainServerConfiguration.Users.ContainsKey(userInfo.Id)) {
                            this.Users.Add(m_DomainServerConfiguration.Users.GetValue(userInfo.Id));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports the current member list, so members dropped during Update are not carried back.
        /// </summary>
        public GroupInfo GetGroupInfo() {
            List<UserInfo> userInfoList = new List<UserInfo>();
            foreach (User user in Users) {
                userInfoList.Add(user.GetUserInfo());
            }
            return new GroupInfo(this.Id, this.Name, this.Description, userInfoList);
        }
    }
}
