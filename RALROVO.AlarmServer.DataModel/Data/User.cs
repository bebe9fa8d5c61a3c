/*
 * Wraps a UserInfo as an AuthenticationEntity with password and contact fields that raise change
 * notifications. The constructor and Update copy the id, name, password, description and contact
 * values from a UserInfo. GetUserInfo builds a new UserInfo from the current values, so the two
 * directions carry the same set of fields. Because the setters are private, outside code changes
 * these fields only through Update.
 */
using RALROVO.JalmeDor.Domain.Shared.RemoteAccess;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class User : AuthenticationEntity
    {
        #region Properties
        private string m_Password = string.Empty;

        public string Password
        {
            get { return m_Password; }
            // Each private setter passes the property name and the previous value to
            // RaisePropertyChanged.
            private set
            {
                string oldv = m_Password;
                m_Password = value;
                RaisePropertyChanged("Password", oldv);
            }
        }

        private string m_TelephoneNumber1 = string.Empty;

        public string TelephoneNumber1
        {
            get { return m_TelephoneNumber1; }
            private set
            {
                string oldv = m_TelephoneNumber1;
                m_TelephoneNumber1 = value;
                RaisePropertyChanged("TelephoneNumber1", oldv);
            }
        }

        private string m_TelephoneNumber2 = string.Empty;

        public string TelephoneNumber2
        {
            get { return m_TelephoneNumber2; }
            private set
            {
                string oldv = m_TelephoneNumber2;
                m_TelephoneNumber2 = value;
                RaisePropertyChanged("TelephoneNumber2", oldv);
            }
        }

        private string m_Email1 = string.Empty;

        public string Email1
        {
            get { return m_Email1; }
            private set
            {
                string oldv = m_Email1;
                m_Email1 = value;
                RaisePropertyChanged("Email1", oldv);
            }
        }

        private string m_Email2 = string.Empty;

        public string Email2
        {
            get { return m_Email2; }
            private set
            {
                string oldv = m_Email2;
                m_Email2 = value;
                RaisePropertyChanged("Email2", oldv);
            }
        }

        private string m_Skype = string.Empty;

        public string Skype
        {
            get { return m_Skype; }
            private set
            {
                string oldv = m_Skype;
                m_Skype = value;
                RaisePropertyChanged("Skype", oldv);
            }
        }

        private string m_Twitter = string.Empty;

        public string Twitter
        {
            get { return m_Twitter; }
            private set
            {
                string oldv = m_Twitter;
                m_Twitter = value;
                RaisePropertyChanged("Twitter", oldv);
            }
        }

        #endregion Properties
        #region Constructor

        public User(UserInfo userInfo)
        {
            Update(userInfo);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Id, Name and Description come from the base class and are set here along with the local
        /// fields; the local setters raise a notification on every call, even when the value is
        /// unchanged.
        /// </summary>
        public void Update(UserInfo userInfo)
        {
            Id = userInfo.Id;
            Name = userInfo.Name;
            Password = userInfo.Password;
            Description = userInfo.Description;

            TelephoneNumber1 = userInfo.TelephoneNumber1;
            TelephoneNumber2 = userInfo.TelephoneNumber2;
            Email1 = userInfo.Email1;
            Email2 = userInfo.Email2;
            Skype = userInfo.Skype;
            Twitter = userInfo.Twitter;
        }

        public UserInfo GetUserInfo()
        {
            // The argument order puts Description last, after Twitter, which differs from the
            // order Update reads the fields in.
            return new UserInfo(Id, Name, Password, TelephoneNumber1, TelephoneNumber2, Email1, Email2, Skype, Twitter, Description);
        }

        #endregion

    }
}
