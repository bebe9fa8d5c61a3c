using System;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	/// <summary>
	/// Boolean variable which refers to a boolean variable and negates its values.
	/// </summary>
	internal class BoolNegatorVariable : IVariable, IInputTransformationVariable
	{
		//---------------------------------------------------------------------
		// Data members
		//---------------------------------------------------------------------

		// reference to a source variable 
		private IVariable m_source;

		//---------------------------------------------------------------------
		// Methods
		//---------------------------------------------------------------------

		/// <summary>
		///  Constructor.
		/// </summary>
		public BoolNegatorVariable(IVariable source)
			: base(source.ParentNode, source.Name, source.Unit)
		{
			// The source is the only storage; every getter and setter below reads or writes
			// through it, so this variable holds no value of its own.
			m_source = source;
		}

		/// <summary>
		/// The variable's underlying type.
		/// </summary>
		public override System.Type UnderlyingType
		{
			// Always reports bool whatever the source's type, because every read below goes
			// through the source's boolean value.
			get { return typeof(bool); }
		}

		/// <summary>
		/// Retrieves a boolean value.
		/// </summary>
		public override bool GetBoolValue()
		{
			return !m_source.GetBoolValue();
		}

		/// <summary>
		/// Retrieves a boolean value and attributes.
		/// </summary>
		public override bool GetBoolValue(out ValueAttributes value_attribs)
		{
			return !m_source.GetBoolValue(out value_attribs);
		}

		/// <summary>
		/// Retrieves a double value.
		/// </summary>
		public override double GetDoubleValue()
		{
			// Numeric reads map the negated flag to 0 or 1: a true source gives 0 and a false
			// source gives 1.
			if (m_source.GetBoolValue())
				return 0;
			else
				return 1;
		}

		/// <summary>
		/// Retrieves a double value and attributes.
		/// </summary>
		public override double GetDoubleValue(out ValueAttributes value_attribs)
		{
			// Attributes come straight from the source; only the value is negated.
			if (m_source.GetBoolValue(out value_attribs))
				return 0;
			else
				return 1;
		}

		/// <summary>
		/// Retrieves a signed integer value.
		/// </summary>
		public override long GetInt64Value()
		{
			if (m_source.GetBoolValue())
				return 0;
			else
				return 1;
		}

		/// <summary>
		/// Retrieves a signed integer value and attributes.
		/// </summary>
		public override long GetInt64Value(out ValueAttributes value_attribs)
		{
			if (m_source.GetBoolValue(out value_attribs))
				return 0;
			else
				return 1;
		}

		/// <summary>
		/// Retrieves a string value.
		/// </summary>
		public override string GetStringValue(string formatting_string)
		{
			// The formatting string is ignored; the text is always the invariant culture form of
			// the negated value, "True" or "False".
			return (!m_source.GetBoolValue()).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a string value and attributes.
		/// </summary>
		public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
		{
			return (!m_source.GetBoolValue(out value_attribs)).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Sets the value and its attributes to the destination variable.
		/// </summary>
		public override void CopyTo(IVariable destination)
		{
			// The destination receives the negated value but the source's own attributes,
			// unchanged.
			destination.SetBoolValue(!m_source.GetBoolValue(), m_source.ValueAttrs);
		}

		/// <summary>
		/// Sets the value and its attributes to the destination SCADA application variable.
		/// </summary>
		public override void CopyTo(RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.CommunicationVariable destination, RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.ValueSelection selection_type)
		{
			// ValueTransformation.None is passed because the negation is already applied here.
			destination.SetBoolValue(selection_type, !m_source.GetBoolValue(), m_source.ValueAttrs.RuntimeAttributes, RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.ValueTransformation.None);
		}

		/// <summary>
		/// Sets the value and its attributes from the source SCADA application variable.
		/// </summary>
		public override void CopyFrom(RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.CommunicationVariable source)
		{
			RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.RuntimeValueAttributes source_attribs;

			// The input value of the SCADA variable is read and negated before it is stored in the
			// source, so a later read through this variable gives back the SCADA value.
			bool val = !source.GetBool(RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.ValueSelection.Input, out source_attribs, RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.ValueTransformation.None);

			m_source.SetBoolValue(val, new ValueAttributes(source_attribs));
		}

		/// <summary>
		/// Returns whether the value has been changed during evaluation and also 
		/// it is necessary to check the value once again.
		/// </summary>
		public override bool XChangedDuringEvaluationAndNewValue()
		{
			// Always false: this variable holds no value that can change during evaluation.
			return false;
		}

		/// <summary>
		/// Compare the value and its attributes wtih the input SCADA application variable.
		/// </summary>
		public override VariableComparison CompareTo(RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.CommunicationVariable comm_variable, RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.ValueSelection selection)
		{
			RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.RuntimeValueAttributes attribs;

			bool value = comm_variable.GetBool(selection, out attribs, RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.ValueTransformation.None);

			lock (m_value_access_lock)
			{
				// The comparison uses the negated source value against the SCADA value, so a
				// source of false equals a SCADA value of true.
				VariableComparison result = ((!m_source.GetBoolValue()) == value) ? VariableComparison.ValueEqual : (VariableComparison.ValueLess | VariableComparison.ValueGreater);

				// add the information about a possible update time difference between SCADA application variables
				result |= CompareUpdateTime(attribs.Time);

				// return the comparison result
				return result;
			}
		}

		/// <summary>
		/// Sets a boolean value with its attributes.
		/// </summary>
		public override void SetBoolValue(bool val, ValueAttributes value_attribs)
		{
			// Writes are negated too, so writing true stores false in the source and reading back
			// gives true.
			m_source.SetBoolValue(!val, value_attribs);
		}

		/// <summary>
		/// Sets a double value with its attributes.
		/// </summary>
		public override void SetDoubleValue(double val, ValueAttributes value_attribs)
		{
			// Any nonzero double counts as true, so 0 stores 1.0 and 3.5 stores 0.0 in the source.
			m_source.SetDoubleValue(System.Convert.ToDouble(!System.Convert.ToBoolean(val)), value_attribs);
		}

		/// <summary>
		/// Sets a signed integer value with its attributes.
		/// </summary>
		public override void SetInt64Value(long val, ValueAttributes value_attribs)
		{
			// Any nonzero integer counts as true, so 0 stores 1 and 5 stores 0 in the source.
			m_source.SetInt64Value(System.Convert.ToInt64(!System.Convert.ToBoolean(val)), value_attribs);
		}

		/// <summary>
		/// Sets a string value with its attributes.
		/// </summary>
		public override void SetStringValue(string val, ValueAttributes value_attribs)
		{
			// The text must parse as a boolean ("True" or "False", case-insensitive), otherwise
			// Convert throws before the source is touched.
			m_source.SetStringValue(System.Xml.XmlConvert.ToString(!System.Convert.ToBoolean(val)), value_attribs);
		}

		/// <summary>
		/// Gets a value.
		/// </summary>
		public override object GetValue()
		{
			return !m_source.GetBoolValue();
		}

		/// <summary>
		/// Gets a value and attributes.
		/// </summary>
		public override object GetValue(out ValueAttributes value_attribs)
		{
			return !m_source.GetBoolValue(out value_attribs);
		}

		/// <summary>
		/// Sets a value with its attributes.
		/// </summary>
		public override void SetValue(object val, ValueAttributes value_attribs)
		{
			// The object must be convertible to bool; the source receives a boxed negated bool
			// whatever its own type.
			m_source.SetValue(!System.Convert.ToBoolean(val), value_attribs);
		}

		/// <summary>
		/// This method may be called on automatic or ordered "committing" the output variables.
		/// </summary>
		public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
		{
			// Committing is passed on unchanged; the negation concerns only values.
			m_source.CommitValue(set_value_written, replace_bad_comm_quality);
		}

		/// <summary>
		/// String representation of variable's value for storage.
		/// </summary>
		public override string GetStringForStorage()
		{
			// Storage uses the XML form "true" or "false" of the negated value, not the culture
			// text used by GetStringValue.
			return System.Xml.XmlConvert.ToString(!m_source.GetBoolValue());
		}

		/// <summary>
		/// Sets variable's value from string representation of value loaded from storage.
		/// </summary>
		public override void SetFromStorageString(string val)
		{
			// The loaded text is negated back before storing, so saving and loading round-trips;
			// attributes are reset to NowAndGood.
			m_source.SetBoolValue(!System.Xml.XmlConvert.ToBoolean(val), ValueAttributes.NowAndGood);
		}

	}
}
