/*
 * Response listing errors that occurred when starting a run. Send writes the message type, a count
 * and one string per error, writing a null array as count 0. Read rebuilds the array from the
 * count and strings once the type has been consumed. The async path is not supported.
 */
using System;
using System.IO;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;
using System.Threading.Tasks;

namespace RALROVO.SoftPLC.DataAccess.Server
{
	[Serializable]
	public class RunStartErrorResult : IMessageObject
	{
		private RunStartError[]	m_start_errors;

		public RunStartError[] Errors
		{
			get { return m_start_errors; }
		}

		/// <summary>
		/// A null error array is allowed; Send writes it as an empty list.
		/// </summary>
		public RunStartErrorResult() : this(null)
		{	
		}

		public RunStartErrorResult(RunStartError[] start_errors)
		{
			m_start_errors = start_errors;
		}

		#region IMessageObject Members

		public MessageType MessageType
		{
			get { return MessageType.Res_RunStartErrors; }
		}

		public IMessageObject LastReceivedMessage { set {} }

		public void Read(BinaryReader reader)
		{
			// A count of 0 gives an empty array, not null, so a null sent arrives as an empty
			// array.
			int c = reader.ReadInt32();
			m_start_errors = new RunStartError[c];
			for (int i = 0; i < c; i++)
			{
				// rse is a value-type local; assigning Error fully initializes it, so the compiler
				// accepts storing it.
				RunStartError rse;
				rse.Error = reader.ReadString();
				m_start_errors[i] = rse;
			}
		}

        /// <summary>
        /// Throws NotSupportedException; only the blocking Read works.
        /// </summary>
        public Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            throw new NotSupportedException();
        }

        public void Send(BinaryWriter writer, RALROVO.EvaluationEngine.FBD.Platforms.IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((int)MessageType.Res_RunStartErrors);
			if (m_start_errors == null)
				writer.Write(0);
			else
				writer.Write(m_start_errors.Length);
			// The null check in the loop condition lets a null array write no strings after the
			// count of 0.
			for (int i = 0; m_start_errors != null && i < m_start_errors.Length; i++)
			{
				writer.Write(m_start_errors[i].Error);
			}
		}

		#endregion
	}
}
