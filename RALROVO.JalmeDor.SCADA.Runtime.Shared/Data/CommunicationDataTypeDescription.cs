/*
 * Value type describing a communication data type: its kind, whether it is signed or floating
 * point, and its width in bits, all set together by the constructor.
 */
using System;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	/// <summary>
	/// Summary description for DataTypeDescription.
	/// </summary>
	public struct CommunicationDataTypeDescription
	{
		public CommunicationDataTypeDescription(CommunicationDataTypeType type, bool signed, bool floatingPoint, int sizeInBits)
		{
			Type			= type;
			Signed			= signed;
			FloatingPoint	= floatingPoint;
			SizeInBits		= sizeInBits;
		}

		public CommunicationDataTypeType	Type;
		public bool							Signed;
		public bool							FloatingPoint;
		public int							SizeInBits;
	}
}
