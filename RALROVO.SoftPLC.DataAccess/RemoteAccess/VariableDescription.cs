/*
 * Describes process variables exchanged with a remote runtime (GUID, name, prefix, unit, type) and
 * turns them to and from a binary layout. The list type gathers descriptions from a variable
 * storage through a selection filter, sorts them by complete name, finds them by GUID and writes
 * or reads them as a count followed by each entry. Each description holds the remote version,
 * which decides whether a unit string follows the type on read. The blocking Read and the async
 * ReadNonBlock must consume exactly the layout that Send writes.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.Core.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.EvaluationEngine.FBD;
using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.RemoteAccess
{
	[Serializable]
	public class VariableDescription : IComparable
	{
		/// <summary>
		/// Decides whether Read and ReadNonBlock expect the trailing unit string. Send does not
		/// consult it.
		/// </summary>
		private RemoteVersion		m_remote_runtime_version;

		private Guid				m_guid;
		private string				m_name;
		private string				m_name_prefix;
		private string				m_unit;
		private VariableType		m_variable_type;

        public Guid GUID
        {
            get { return m_guid; }
        }

		public string Name
		{
			get { return this.m_name; }
			set	{ this.m_name = value; }
		}

		public string NamePrefix
		{
			get { return this.m_name_prefix; }
			set	{ this.m_name_prefix = value; }
		}

		public string Unit
		{
			get { return this.m_unit; }
			set	{ this.m_unit = value; }
		}

		public VariableType VariableType
		{
			get { return this.m_variable_type; }
			set	{ this.m_variable_type = value; }
		}

		/// <summary>
		/// Joins prefix and name with a dot only when the prefix is non-empty, e.g. prefix "Tank1"
		/// and name "Level" give "Tank1.Level". A null or empty prefix gives the bare name.
		/// CompareTo sorts by this value.
		/// </summary>
		public string CompleteName
		{
			get 
			{
				string result;

				if (m_name_prefix != null && m_name_prefix != "")
					result = m_name_prefix + "." + m_name;
				else
					result = m_name;

				return result;
			}
		}

		/// <summary>
		/// Starts with an empty GUID, empty strings and VT_None, so Read can fill the fields
		/// afterwards.
		/// </summary>
		public VariableDescription(RemoteVersion remote_version) : this(remote_version, Guid.Empty, string.Empty, string.Empty, string.Empty, VariableType.VT_None)
		{
		}
		
		public VariableDescription(RemoteVersion remote_version, Guid guid, string name, string name_prefix, string unit, VariableType variable_type)
		{
			m_remote_runtime_version = remote_version;

			m_guid = guid;
			m_name = name;
			m_name_prefix = name_prefix;
			m_unit = unit;
			m_variable_type = variable_type;
		}

		public void Read(BinaryReader reader)
		{
			m_guid = new Guid(reader.ReadBytes(16));
			m_name = reader.ReadString();
			m_name_prefix = reader.ReadString();
			m_variable_type = (VariableType)reader.ReadInt32();
			if (m_remote_runtime_version > new RemoteVersion(0, 2, 0, 0))
				m_unit = reader.ReadString();
		}

		/// <summary>
		/// Asynchronous twin of Read.
		/// </summary>
		public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
		{
			// Each fixed-size field is preceded by EnsureByteCount for its size (16 for the GUID,
			// 4 for the type). Strings go through Helpers.ReadStringFromStream. The field order
			// must match Read.
			await Helpers.EnsureByteCount(dataCommunicator, stream, 16);
			m_guid = new Guid(GenericBitConverter.ReadBytes(stream, 16));
			m_name = await Helpers.ReadStringFromStream(dataCommunicator, stream);
			m_name_prefix = await Helpers.ReadStringFromStream(dataCommunicator, stream);
			await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
			m_variable_type = (VariableType)GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
			if (m_remote_runtime_version > new RemoteVersion(0, 2, 0, 0))
				m_unit = await Helpers.ReadStringFromStream(dataCommunicator, stream);
		}

		/// <summary>
		/// Always writes the unit, whatever the version. Name, prefix and unit must be non-null,
		/// because BinaryWriter.Write(string) throws on null.
		/// </summary>
		public void Send(BinaryWriter writer)
		{
			writer.Write(m_guid.ToByteArray()); // GUID.
			writer.Write(m_name);
			writer.Write(m_name_prefix);
			writer.Write((int)m_variable_type); // VariableType
			writer.Write(m_unit);
		}

        /// <summary>
        /// Orders by CompleteName string comparison. A null argument or one of another type
        /// compares as equal (0).
        /// </summary>
        public int CompareTo(object obj)
        {
            VariableDescription var_desc = obj as VariableDescription;
            return var_desc != null ? CompleteName.CompareTo(var_desc.CompleteName) : 0;
        }
    }

	[Serializable]
	public class VariableDescriptionList : IEnumerable
	{
        /// <summary>
        /// Passed to each description that Read and ReadNonBlock create, so it governs whether the
        /// unit is expected.
        /// </summary>
        private RemoteVersion      m_remote_runtime_version;
		private ArrayList		   m_descriptions;

		public int Count
		{
			get { return m_descriptions.Count; }
		}
	
		public VariableDescription this[int index]
		{
			get { return m_descriptions[index] as VariableDescription; }
		}

        public VariableDescriptionList(RemoteVersion remote_runtime_version)
        {
            m_remote_runtime_version = remote_runtime_version;
			m_descriptions = new ArrayList();
        }

		/// <summary>
		/// Skips storage values that are not VariableItem. For Used, an output origin is added only
		/// when its engine variable has a parent node and its extracted output terminal is Enabled;
		/// every other origin is added. OPC keeps OPC-visible items, and Alarms keeps alarm state
		/// variables. Items without an engine variable are never added.
		/// </summary>
		public void AddAllDescriptions(VariableSelection selection, VariablesStorage storage)
		{
			foreach (DictionaryEntry entry in storage)
			{
				VariableItem item = entry.Value as VariableItem;
				IVariable engine_variable = null;
				if (item != null)
				{
					bool add = false;
					switch(selection)
					{
						case VariableSelection.Used:
							if (item.VariableOrigin == VariableOrigin.OutputAutomaticValue 
								|| item.VariableOrigin == VariableOrigin.OutputManualValue 
								|| item.VariableOrigin == VariableOrigin.OutputMode)
							{
								if (item.EngineVariable.ParentNode != null)
								{
									Terminal t = VariableItem.ExtractOutputTerminal(item.EngineVariable, item.VariableOrigin);
									if (t != null)
										add = t.Status == TerminalStatus.Enabled;
								}
							} 
							else 
							{	
								add = true;
							}
							break;

						case VariableSelection.OPC:
							add = item.OPCVisible;
							break;
						
						case VariableSelection.Alarms:
							add = item.EngineVariable is AlarmStateVariable;
							break;

                        default:
							add = true;
							break;
					}

					if (add)
					{
						if ((engine_variable = item.EngineVariable) != null)
						{
							AddDescription(new VariableDescription(new RemoteVersion(0,3,0,0), engine_variable.GUID, engine_variable.Name, item.VariableNamePrefix, item.EngineVariable.Unit, VariableImage.GetVariableType(engine_variable)));
						}
					}
				}
			}

			// Re-sorts the whole list, including entries that were already present, because
			// additions are appended.
			AlphabeticallySort();
		}

		public void AddDescription(VariableDescription description)
		{
			m_descriptions.Add(description);
		}

		public void AlphabeticallySort()
		{
			m_descriptions.Sort();
		}

		/// <summary>
		/// Linear search that returns the first description with that GUID, or null.
		/// </summary>
		public VariableDescription this[Guid variable_guid]
		{
			get
			{
                foreach (VariableDescription vd in m_descriptions)
                {
                    if (vd.GUID == variable_guid)
                    {
                        return vd;
                    }
                }

                return null;
			}
		}

		/// <summary>
		/// Reads a 32-bit count and then that many descriptions. They are appended to the existing
		/// contents rather than replacing them.
		/// </summary>
		public void Read(BinaryReader reader)
		{
			int c = reader.ReadInt32();
			for (int i = 0; i < c; i++)
			{
				VariableDescription vd = new VariableDescription(m_remote_runtime_version);
				vd.Read(reader);
				m_descriptions.Add(vd);
			}
		}

		/// <summary>
		/// Asynchronous twin of Read.
		/// </summary>
		public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
		{
			// The count is little-endian, matching BinaryWriter's int layout used by Send.
			await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
			int c = GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
			for (int i = 0; i < c; i++)
			{
				VariableDescription vd = new VariableDescription(m_remote_runtime_version);
				await vd.ReadNonBlock(dataCommunicator, stream);
				m_descriptions.Add(vd);
			}
		}

		/// <summary>
		/// Count first, then each description in the current (possibly sorted) order, mirroring
		/// Read.
		/// </summary>
		public void Send(BinaryWriter writer)
		{
			writer.Write(m_descriptions.Count);
			foreach (VariableDescription vd in m_descriptions)
			{
				vd.Send(writer);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_descriptions.GetEnumerator();
		}
	}
}
