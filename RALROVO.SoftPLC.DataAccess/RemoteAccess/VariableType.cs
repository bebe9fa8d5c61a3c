/*
 * Value types a variable can hold; VT_None is zero, the default for an uninitialized field.
 */
namespace RALROVO.SoftPLC.DataAccess.RemoteAccess
{
	public enum VariableType
	{
		VT_None							= 0,
		VT_Double						= 1,
		VT_Bool							= 2,
		VT_Int64						= 3,
		VT_String						= 4,
		VT_DateTime						= 5,
		VT_TPG							= 6,
		VT_ByteArray					= 7,
	}
}
