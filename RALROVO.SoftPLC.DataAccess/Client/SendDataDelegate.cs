/*
 * Callback that takes one value of any type and returns nothing.
 */
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public delegate void SendDataDelegate (object val);
}
