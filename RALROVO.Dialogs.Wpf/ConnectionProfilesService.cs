using System.Collections.Generic;

namespace RALROVO.Dialogs.Wpf
{
    /// <summary>
    /// Keeps the connection profiles that the ConnectionDialog offers and edits.
    /// </summary>
    public abstract class ConnectionProfilesService
    {
        /// <summary>
        /// The profiles kept.
        /// </summary>
        /// <returns>the profiles, an empty list when none are kept yet</returns>
        public abstract IList<ConnectionProfile> LoadConnectionProfiles();

        /// <summary>
        /// Keeps the given profiles in place of those kept so far.
        /// </summary>
        public abstract void SaveConnectionProfiles(IEnumerable<ConnectionProfile> connectionProfiles);
    }
}
