// Stand-in for the alarm server's remote-access types (RALROVO.Core.Access.Client), a host library that is not rebuilt.

using System;

namespace RALROVO.Core.Access.Client
{
    /// <summary>
    /// Reports the progress of an asynchronous transfer and asks whether to cancel it.
    /// </summary>
    /// <param name="sender">the transfer</param>
    /// <param name="percentDone">0 to 100</param>
    /// <param name="cancelTransfer">set to true to cancel the transfer</param>
    public delegate void AsyncActionProgressCallback(IAsyncResult sender, double percentDone, out bool cancelTransfer);
}
