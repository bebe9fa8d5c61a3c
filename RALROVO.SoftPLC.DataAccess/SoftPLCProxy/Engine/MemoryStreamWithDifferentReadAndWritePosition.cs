using System.IO;

namespace RALROVO.SoftPLCProxy.Engine
{
	/// <summary>
	/// Receive buffer of the asynchronous path: Write appends at the end, Read takes from a read
	/// position of its own, and SetLength(0) clears both.
	/// </summary>
	public class MemoryStreamWithDifferentReadAndWritePosition : MemoryStream
	{
		private long m_read_position;

		/// <summary>
		/// Bytes written and not read yet.
		/// </summary>
		public long UnreadCount
		{
			get { return Length - m_read_position; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			Position = m_read_position;
			int read = base.Read(buffer, offset, count);
			m_read_position += read;
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			Position = Length;
			base.Write(buffer, offset, count);
		}

		public override void SetLength(long value)
		{
			base.SetLength(value);
			if (m_read_position > value)
			{
				m_read_position = value;
			}
		}
	}
}
