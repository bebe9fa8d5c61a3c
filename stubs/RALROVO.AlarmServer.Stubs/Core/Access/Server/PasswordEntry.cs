// Stand-in for the alarm server's remote-access types (RALROVO.Core.Access.Server), a host library that is not rebuilt.

namespace RALROVO.Core.Access.Server
{
    /// <summary>
    /// A password with the encoding it is given in.
    /// </summary>
    public class PasswordEntry
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="encoding">how text is encoded</param>
        /// <param name="text">the password</param>
        public PasswordEntry(PasswordEncoding encoding, string text)
        {
            Encoding = encoding;
            Text = text;
        }

        /// <summary>
        /// How Text is encoded.
        /// </summary>
        public PasswordEncoding Encoding { get; private set; }

        /// <summary>
        /// The password.
        /// </summary>
        public string Text { get; private set; }
    }
}
