// Stand-in for the alarm server's remote-access types (RALROVO.Core.Access.Server), a host library that is not rebuilt.

namespace RALROVO.Core.Access.Server
{
    /// <summary>
    /// How a password is given to a server. The stand-ins take credentials as given, so plain text is the only form.
    /// </summary>
    public enum PasswordEncoding
    {
        /// <summary>
        /// The password as the user typed it.
        /// </summary>
        PlainText
    }
}
