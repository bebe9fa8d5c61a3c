// Stand-in for the alarm server's remote-access types (RALROVO.Core.Access.Client), a host library that is not rebuilt.

namespace RALROVO.Core.Access.Client
{
    /// <summary>
    /// The contract every server offers: persistent data kept by id. The stand-in has no wire, so it names no operation.
    /// </summary>
    public interface IServer
    {
    }
}
