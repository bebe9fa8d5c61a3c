/*
 * Ordered list of VariableImage objects that travel together with an integer tag named as a
 * data-changed delegate hash. The wire form is the tag, the count, then each image in list order.
 * Both readers append to the existing entries rather than clearing them, so a reused list grows.
 */
using System.Collections;
using System.IO;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

using RALROVO.SoftPLCProxy.Engine;

using RALROVO.Core.Networking.Tcp.Server;
using System.Threading.Tasks;
using System;

namespace RALROVO.SoftPLC.DataAccess.RemoteAccess
{
	/// <summary>
	/// Summary description for VariableImageList.
	/// </summary>
	[System.Serializable]
	public class VariableImageList : IEnumerable
	{
		#region Fields

		private int m_data_changed_delegate_hash;
		private ArrayList m_variables;

		#endregion Fields

		#region Constructors
		public VariableImageList()
			:this(0)
		{
		}
		public VariableImageList(int data_changed_delegate_hash)
		{
			m_variables = new ArrayList();
			// The parameterless constructor passes 0, so a list built that way sends 0 as its tag.
			m_data_changed_delegate_hash = data_changed_delegate_hash;
		}
		#endregion Constructors

		#region Methods
		public void AddVariable(VariableImage variable)
		{
			m_variables.Add(variable);
		}

		#region Indexer

		public int Count
		{
			get
			{
				return m_variables.Count;
			}
		}
		/// <summary>
		/// Unlike the ClientConfig indexers, an out-of-range index here throws from the ArrayList
		/// instead of returning null.
		/// </summary>
		public VariableImage this[int index]
		{
			get
			{
				return m_variables[index] as VariableImage;
			}
		}
		#endregion Indexer
		
		#region Serialization

		/// <summary>
		/// Reads the 4-byte tag and the 4-byte count, then that many images; a zero or negative
		/// count adds none.
		/// </summary>
		public void Read(BinaryReader reader, bool versionedTpg)
		{
			m_data_changed_delegate_hash = reader.ReadInt32();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; ++i)
			{
				VariableImage vi = new VariableImage();
				vi.Read(reader, versionedTpg);
				m_variables.Add(vi);
			}
		}

		internal async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream, bool versionedTpg)
		{
			// The 8 bytes cover the tag and the count; each image then ensures its own bytes.
			await Helpers.EnsureByteCount(dataCommunicator, stream, 8);

			m_data_changed_delegate_hash = Core.Platforms.GenericBitConverter.ReadInt32(Core.Platforms.Endianness.LittleEndian, stream);
	
			int count = Core.Platforms.GenericBitConverter.ReadInt32(Core.Platforms.Endianness.LittleEndian, stream);

			for (int i = 0; i < count; ++i)
			{
				VariableImage vi = await VariableImage.ReadNonBlock(dataCommunicator, stream, versionedTpg);
				m_variables.Add(vi);
			}
		}


		public void Send(BinaryWriter writer, bool versionedTpg)
		{
			writer.Write(m_data_changed_delegate_hash);
			writer.Write(m_variables.Count);

			foreach(VariableImage vi in m_variables)
				vi.Send(writer, versionedTpg);
		}
		#endregion Serialization
		#endregion Methods
		#region Implementation of IEnumerable
		/// <summary>
		/// ArrayList's enumerator throws if the list is changed during enumeration.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_variables.GetEnumerator();
		}

		#endregion Implementation of IEnumerable
	}
}
