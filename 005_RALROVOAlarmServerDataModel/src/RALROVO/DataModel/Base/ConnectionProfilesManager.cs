using System.Collections.ObjectModel;
using System.Linq;
using RALROVO.Dialogs.Wpf;

namespace RALROVO.DataModel.Base
{
    /// <summary>
    /// The connection profiles a user keeps, each under its own name; the profiles are those of the connection
    /// dialog.
    /// </summary>
    public class ConnectionProfilesManager
    {
        private readonly ObservableCollection<ConnectionProfile> m_ConnectionProfiles = new ObservableCollection<ConnectionProfile>();

        /// <summary>
        /// The profiles, in the order they were added.
        /// </summary>
        public ObservableCollection<ConnectionProfile> ConnectionProfiles
        {
            get { return m_ConnectionProfiles; }
        }

        /// <summary>
        /// Whether a profile already has the name.
        /// </summary>
        public bool CheckIfNameExist(string name)
        {
            return m_ConnectionProfiles.Any(connectionProfile => connectionProfile.Name == name);
        }
    }
}
