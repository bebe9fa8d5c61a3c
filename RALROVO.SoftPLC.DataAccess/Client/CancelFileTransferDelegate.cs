/*
 * Callback that receives the transferred percentage during a file transfer and returns a bool.
 */
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public delegate bool CancelFileTransferDelegate (double percent_transmitted);
}
