// Stand-in for the alarm server's remote-access types (RALROVO.Core.Access.Client), a host library that is not rebuilt.

using System;
using RALROVO.Core.Access.Server;

namespace RALROVO.Core.Access.Client
{
    /// <summary>
    /// A client of any server, for its persistent data, signed in with the identity's user.
    /// </summary>
    public class ServerClient : GenericServerClient<IServer>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serverIdentity">the server's address and the user who signs in</param>
        public ServerClient(ServerIdentity serverIdentity)
            : base(new Uri(serverIdentity.Uri))
        {
            Credentials = new ServerCredentials()
            {
                Name = serverIdentity.Name,
                Password = serverIdentity.Password.Text,
                PasswordEncoding = serverIdentity.Password.Encoding,
            };
        }
    }
}
