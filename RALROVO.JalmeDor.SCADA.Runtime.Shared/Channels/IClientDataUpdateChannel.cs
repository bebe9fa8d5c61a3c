using System;
using System.IO;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels
{
	/// <summary>
	/// Communication data channel interface used by the drivers to access the selected physical communication channel.
	/// </summary>
	public interface IClientDataUpdateChannel : IDataUpdateChannel
	{
		/// <summary>
		/// Base streamer.
		/// </summary>
		Stream BaseStream
		{
			get;
		}

		/// <summary>
		/// Writes the specified range of array elements to the communication channel.
		/// </summary>
		/// <param name="buffer">Array of bytes to be written.</param>
		/// <param name="offset">Offset of the first byte to be written.</param>
		/// <param name="length">Number of bytes to be written.</param>
		void Write( byte[]buffer, int offset, int length );

		/// <summary>
		/// Reads max_length bytes from the communication channel into the buffer, starting at offset. When timeout (communication channel parameter) runs out - it reads as many bytes as it can until the timeout occurs.
		/// </summary>
		/// <param name="buffer">Buffer to be filled with the incomming data.</param>
		/// <param name="offset">Offset of the first read byte to be placed into buffer.</param>
		/// <param name="max_length">Maximum bytes to be read.</param>
		/// <returns>Optained data length.</returns>
		int Read( byte[] buffer, int offset, int max_length );

		/// <summary>
		/// Reads max_length bytes from the communication channel into the buffer, starting at offset. Waits until the request for max_length byte is optained or timeout (specified within the <paramref name="tm_out"/> parameters of the function) runs out.
		/// </summary>
		/// <param name="buffer">Buffer to be filled with the incomming data.</param>
		/// <param name="offset">Offset of the first read byte to be placed into buffer.</param>
		/// <param name="max_length">Maximum bytes to be read.</param>
		/// <param name="tm_out">Time out of the waiting action in mileseconds.</param>
		/// <returns>Optained data length.</returns>
		int ReadBlock( byte[] buffer, int offset, int max_length, TimeSpan tm_out );

		/// <summary>
		/// Waits for data to be incomming. Returns after the time out runs out or any data are present.
		/// </summary>
		/// <param name="tm_out">Time out of the waiting action in mileseconds.</param>
		/// <returns>True if any data is present, false if time out ran out.</returns>
		bool WaitForData( TimeSpan tm_out );

		/// <summary>
		/// Waits for data to be incomming. Returns after the time out runs out or length of data (specified within the <paramref name="length"/> parameter of this function) is present.
		/// </summary>
		/// <param name="tm_out">Time out of the waiting action in mileseconds.</param>
		/// <param name="length">Length of data to be present.</param>
		/// <returns>True if <paramref name="length"/> bytes are present, false if time out ran out.</returns>
		bool WaitForData( TimeSpan tm_out, int length );
	}
}
