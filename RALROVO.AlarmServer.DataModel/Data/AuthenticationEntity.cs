/*
 * Base data model for a user or group identity with a Guid id, a name and a description. Each
 * setter passes the previous value to RaisePropertyChanged. Id has a protected setter, so it is
 * assigned only by derived types or the three-argument constructor.
 */
namespace RALROVO.AlarmServer.DataModel.Data {
    using System;
    using System.Windows;

    using RALROVO.DataModel;

    public class AuthenticationEntity : DataModelBase {

        private Guid m_Id;
        public Guid Id {
            get { return m_Id; }
            protected set {
                Guid guid = m_Id;
                m_Id = value;
                this.RaisePropertyChanged("Id", guid);
            }
        }

        /// <summary>
        /// Name and Description start as empty strings rather than null when the parameterless
        /// constructor is used.
        /// </summary>
        private string m_Name = string.Empty;
        public string Name {
            get { return m_Name; }
            set {
                string name = m_Name;
                m_Name = value;
                this.RaisePropertyChanged("Name", name);
            }
        }

        private string m_Description = string.Empty;
        public string Description {
            get { return m_Description; }
            set {
                string description = m_Description;
                m_Description = value;
                this.RaisePropertyChanged("Description", description);
            }
        }

        public AuthenticationEntity() {
        }

        public AuthenticationEntity(Guid id, string name, string description) {
            this.Id = id;
            this.Name = name;
            this.Description = description;
        }
    }
}
