/*
 * Holds a byte-array value for a function-block variable in two fields. Setters write only
 * m_temp_value, while readers and storage use m_value, and CommitValue moves the staged value
 * across under the shared lock. Scalar reads, scalar writes and every exchange with a
 * CommunicationVariable throw ApplicationException. As a result, values move only between
 * ByteArrayVariable instances, through CopyTo and SetByteArrayValue. Text output is a readable
 * dump of the identification and bytes, while persistence goes through ByteArrayValue's XML
 * methods inside a wrapping root element.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Text;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	#region ByteArrayVariable
	public class ByteArrayVariable: IVariable
	{
		#region Fields

		/// <summary>
		/// Staged value written by SetValue and SetByteArrayValue; readers see it only after
		/// CommitValue.
		/// </summary>
		private ByteArrayValue m_temp_value;
		/// <summary>
		/// Committed value returned by GetValue, GetByteArrayValue and the string methods.
		/// </summary>
		private ByteArrayValue m_value;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// If init_value cannot be cast to ByteArrayValue, the catch falls back to a new empty
		/// ByteArrayValue rather than failing construction.
		/// </summary>
		public ByteArrayVariable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node) : base(parent_node, variable_name, unit, guid)
		{
			try
			{
				m_value = (ByteArrayValue)init_value;
			}
			catch
			{
				m_value = new ByteArrayValue();
			}
		}

		public ByteArrayVariable(string variable_name, string unit, object init_value, FunctionNode parent_node) : this(variable_name, unit, Guid.Empty, init_value, parent_node)
		{
		}

		public ByteArrayVariable(string variable_name, string unit, object init_value) : this(variable_name, unit, Guid.Empty, init_value, null)
		{
		}

		public ByteArrayVariable(string variable_name, string unit, Guid guid, object init_value) : this(variable_name, unit, guid, init_value, null)
		{
		}

		#endregion Constructors

		#region Properties

		public override Type UnderlyingType
		{
			get
			{
				return typeof(ByteArrayValue);
			}
		}

		#endregion Properties

		#region Interface implementation
		public override bool GetBoolValue()
		{
			throw new ApplicationException("Byte array doesn't have a bool value.");
		}

		public override bool GetBoolValue(out ValueAttributes value_attribs)
		{
			throw new ApplicationException("Byte array doesn't have a bool value.");
		}

		public override double GetDoubleValue()
		{
			throw new ApplicationException("Byte array doesn't have a double value.");
		}

		public override double GetDoubleValue(out ValueAttributes value_attribs)
		{
			throw new ApplicationException("Byte array doesn't have a double value.");
		}

		public override long GetInt64Value()
		{
			throw new ApplicationException("Byte array doesn't have a int64 value.");
		}

		public override long GetInt64Value(out ValueAttributes value_attribs)
		{
			throw new ApplicationException("Byte array doesn't have a int64 value.");
		}

		/// <summary>
		/// Appends the identification and a colon, then, when DataArray is set, its length and
		/// every byte in decimal, each followed by ', '. Bytes 1 and 2 give a tail of ':[2]-{1, 2,
		/// }', an empty array gives ':[0]-{}', and a null array stops after the colon. Callers hold
		/// the lock.
		/// </summary>
		private string CreateStringValue()
		{
			StringBuilder ret_str = new StringBuilder();
			ret_str.Append(string.Format("{0}:", m_value.ArrayIdentification));
			if(m_value.DataArray != null)
			{
				// The doubled brace is a format escape that emits one literal '{'.
				ret_str.Append(string.Format("[{0}]-{{", m_value.DataArray.Length));
				for(int i=0; i<m_value.DataArray.Length; i++)
				{
					ret_str.Append(string.Format("{0}, ", m_value.DataArray[i]));
				}
				ret_str.Append("}");
			}
			return ret_str.ToString();
		}

		/// <summary>
		/// The formatting string is ignored; output always comes from CreateStringValue.
		/// </summary>
		public override string GetStringValue(string formatting_string)
		{
			lock(m_value_access_lock)
			{
				return CreateStringValue();
			}
		}

		public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return CreateStringValue();
			}
		}

		/// <summary>
		/// Only a ByteArrayVariable destination receives anything; any other type is skipped
		/// silently. This lock stays held while the destination's setter takes its own lock.
		/// </summary>
		public override void CopyTo(IVariable destination)
		{
			if(destination is ByteArrayVariable)
			{
				lock(m_value_access_lock)
				{
					(destination as ByteArrayVariable).SetByteArrayValue(m_value, m_value_attributes);
				}
			}
		}

		public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		public override void CopyFrom(CommunicationVariable source)
		{
			lock(m_value_access_lock)
			{
				throw new ApplicationException("not implemented for byte array");
			}
		}

		public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		public override void SetBoolValue(bool val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		public override void SetDoubleValue(double val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		public override void SetInt64Value(long val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		public override void SetStringValue(string val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		public override object GetValue()
		{
			lock(m_value_access_lock)
			{
				return m_value;
			}
		}

		public override object GetValue(out ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				value_data = m_value_attributes;
				return m_value;
			}
		}

		/// <summary>
		/// Stages a copy of val into m_temp_value. The bytes go into a freshly allocated array, so
		/// later edits to val.DataArray do not change the staged data, and a null DataArray stays
		/// null. Nothing is visible until CommitValue.
		/// </summary>
		public void SetByteArrayValue(ByteArrayValue val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				m_temp_value.ArrayIdentification = val.ArrayIdentification;
				m_temp_value_attributes = value_attribs;
				if(val.DataArray != null)
				{
					m_temp_value.DataArray = new byte[val.DataArray.Length];
					val.DataArray.CopyTo(m_temp_value.DataArray, 0);
				}
				else
				{
					m_temp_value.DataArray = null;
				}
			}
		}

		public ByteArrayValue GetByteArrayValue()
		{
			lock(m_value_access_lock)
			{
				return m_value;
			}
		}

		/// <summary>
		/// Attributes are stored before the cast, so on a failed cast they remain while the staged
		/// value becomes a new empty ByteArrayValue.
		/// </summary>
		public override void SetValue(object val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				try
				{
					m_temp_value_attributes = value_attribs;
					m_temp_value = (ByteArrayValue)val;
				}
				catch
				{
					m_temp_value = new ByteArrayValue();
				}
			}
		}

		/// <summary>
		/// Quality handling runs before the swap and ValueWritten after it, all under one lock, so
		/// locked readers never see a half-committed value.
		/// </summary>
		public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
		{
			lock(m_value_access_lock)
			{
				TryToReplaceQuality(replace_bad_comm_quality);
				m_value = m_temp_value;
				ValueWritten(set_value_written);
			}
		}

		public override string GetStringForStorage()
		{
			lock( m_value_access_lock )
			{
				using(StringWriter sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
				{
					// The writer is closed before sw is read so any buffered XML reaches the
					// string.
					XmlTextWriter tw = new XmlTextWriter(sw);
					m_value.SaveToXML(tw);
					tw.Close();
					return sw.ToString();
				}
			}
		}

		/// <summary>
		/// Writes m_value directly, bypassing the staged value and CommitValue.
		/// </summary>
		public override void SetFromStorageString(string val)
		{
			lock(m_value_access_lock)
			{
				if(val == null)		// to save the original behavior
				{
					val = string.Empty;
				}

				// Wrapping the text in one Value element gives LoadXml a single root whether the
				// stored text has several top-level elements or none. A null input thus becomes
				// '<Value></Value>'.
				val = "<Value>" + val + "</Value>";
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(val);
					m_value = ByteArrayValue.LoadFromXML(doc.ChildNodes[0]);
				}
				catch(Exception)
				{
					// Any parse or load error yields an empty value instead of propagating.
					m_value = new ByteArrayValue();
				}
			}
		}

		#endregion Interface implementation
	}
	#endregion ByteArrayVariable
}
