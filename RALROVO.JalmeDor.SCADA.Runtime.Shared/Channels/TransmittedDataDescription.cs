namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels
{
	/// <summary>
	/// Description of the transmitted data
	/// </summary>
	public struct TransmittedDataDescription
	{
		/// <summary>
		/// Direction of the transferred data
		/// </summary>
		public TransmittedDataDirection Direction;
	
		/// <summary>
		/// Raw byte array containing the transferred data
		/// </summary>
		public byte[] RawData;

		/// <summary>
		/// Offset to the RawData array from where the data block starts
		/// </summary>
		public int RawDataOffset;

		/// <summary>
		/// Length of the transfered data block
		/// </summary>
		public int RawDataLength;

		/// <summary>
		/// If not the RawData member is filled with the transfered byte array, the formatted data is provided by the FormattedData string
		/// </summary>
		public string FormattedData;

		/// <summary>
		/// Optional comment describing the transmitted data
		/// </summary>
		public string Comment;

		/// <summary>
		/// Constructor 1
		/// </summary>
		/// <param name="direction"></param>
		/// <param name="rawData"></param>
		/// <param name="rawDataOffset"></param>
		/// <param name="rawDataLength"></param>
		/// <param name="comment"></param>
		public TransmittedDataDescription(TransmittedDataDirection direction, byte[] rawData, int rawDataOffset, int rawDataLength, string comment)
		{
			// Intended for a block of RawDataLength bytes starting at RawDataOffset.
			Direction = direction;
			RawData = rawData;
			RawDataOffset = rawDataOffset;
			RawDataLength = rawDataLength;
			FormattedData = null;
			Comment = comment;
		}

		/// <summary>
		/// Constructor 2
		/// </summary>
		/// <param name="direction"></param>
		/// <param name="formattedData"></param>
		/// <param name="comment"></param>
		public TransmittedDataDescription(TransmittedDataDirection direction, string formattedData, string comment)
		{
			Direction = direction;
			RawData = null;
			RawDataOffset = 0;
			RawDataLength = 0;
			FormattedData = formattedData;
			Comment = comment;
		}

		///<summary>
		/// Consttuctor for generic comment
		/// </summary>
		/// <param name="comment"></param>
		public TransmittedDataDescription(string comment)
		{
			// Carries only a comment, with no raw or formatted data.
			Direction = TransmittedDataDirection.JustComment;
			RawData = null;
			RawDataOffset = 0;
			RawDataLength = 0;
			FormattedData = null;
			Comment = comment;
		}
	}	
}
