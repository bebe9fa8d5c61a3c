namespace RALROVO.DataModel.Base
{
    /// <summary>
    /// A named set of server connections that the user picks from.
    /// </summary>
    public class ConnectionProfile
    {
        /// <summary>
        /// The name the user knows the profile by.
        /// </summary>
        public string Name { get; set; }
    }
}
