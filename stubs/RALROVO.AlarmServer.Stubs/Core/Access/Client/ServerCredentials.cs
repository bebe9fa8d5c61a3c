// Stand-in for the alarm server's remote-access types (RALROVO.Core.Access.Client), a host library that is not rebuilt.

using RALROVO.Core.Access.Server;

namespace RALROVO.Core.Access.Client
{
    /// <summary>
    /// The user a client signs in as. The stand-ins take it as given and stamp the name on what the user changes.
    /// </summary>
    public class ServerCredentials
    {
        /// <summary>
        /// The user name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// How Password is encoded.
        /// </summary>
        public PasswordEncoding PasswordEncoding { get; set; }
    }
}
