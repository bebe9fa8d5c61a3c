using System;
using System.Collections;


namespace RALROVO.EvaluationEngine.FBD
{
	//
	// Holds mapping of two GUIDs. First GUID is the original GUID in the imported variable/node, while
	// the second GUID is the new GUID, i.e., one that is replacing the original one.
	//
	public class ImportMappings : System.Collections.IEnumerable
	{
		private Hashtable m_old_new_guid;



		public ImportMappings()
		{
			m_old_new_guid = new Hashtable();
		}



		/// <summary>
		/// The same old GUID always maps to the same new GUID. That keeps references between
		/// imported items consistent. The empty GUID is never remapped.
		/// </summary>
		public Guid CreateAndAddNewGUID(Guid old_guid)
		{
			// special case of empty input
			if (old_guid == System.Guid.Empty)
			{
				return System.Guid.Empty;
			}

			// the already mapped 
			if (m_old_new_guid.Contains(old_guid))
			{
				return (Guid)m_old_new_guid[old_guid];
			}

			Guid new_guid = System.Guid.NewGuid();
			m_old_new_guid.Add(old_guid, new_guid);
			return new_guid;
		}



		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_old_new_guid.GetEnumerator();
		}
	}
}
