using System.Collections.Generic;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Contract defining behaviour of objects, which can expose executable commands.
    /// WPF framework can generate executable UI-interactive for executable commands.
    /// </summary>
    public interface ICommandable
    {
        /// <summary>
        /// Command models this object offers the UI, in the order the implementer lists them.
        /// </summary>
        IEnumerable<CommandModel> Commands { get; }
    }
}
