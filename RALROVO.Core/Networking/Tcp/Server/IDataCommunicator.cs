using System;
using System.IO;
using System.Threading.Tasks;

namespace RALROVO.Core.Networking.Tcp.Server
{
	/// <summary>
	/// The asynchronous byte source and sink of one connection.
	/// </summary>
	public interface IDataCommunicator
	{
		bool							IsSsl { get; }
		string							RemoteEndPointDescription { get; }
		/// <summary>
		/// Receives what has arrived, at least one byte, and appends it to the stream; count is
		/// the number of bytes still wanted.
		/// </summary>
		Task							Read (Stream stream, int count, TimeSpan timeout);
		/// <summary>
		/// Receives until at least count bytes have been appended to the stream.
		/// </summary>
		Task							ReadExactCount (Stream stream, int count, TimeSpan timeout);
		Task							Write (byte[] buffer, int offset, int count, TimeSpan timeout);
	}
}
