namespace RALROVO.Core.Platforms
{
	/// <summary>
	/// Byte order of the multi-byte values read from a stream.
	/// </summary>
	public enum Endianness
	{
		LittleEndian					= 0,
		BigEndian						= 1,
	}
}
