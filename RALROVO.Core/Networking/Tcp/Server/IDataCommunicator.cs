using System;
using System.IO;
using System.Threading.Tasks;

namespace RALROVO.Core.Networking.Tcp.Server
{
	/// <summary>
	/// The asynchronous byte source of one connection.
	/// </summary>
	public interface IDataCommunicator
	{
		/// <summary>
		/// Receives what has arrived, at least one byte, and appends it to the stream; count is
		/// the number of bytes still wanted.
		/// </summary>
		Task							Read (Stream stream, int count, TimeSpan timeout);
	}
}
