using System;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	/// <summary>
	/// Simple struct to hold the underlying runtime attributes together with
	/// the variable's value
	/// </summary>
	public struct ValueAttributes
	{
		/// <summary>
		/// A public mutable field, so callers can pass it directly as an out argument, as CopyFrom
		/// does.
		/// </summary>
		public RuntimeValueAttributes RuntimeAttributes;

		public ValueAttributes( RuntimeValueAttributes runtime_attrs )
		{
			RuntimeAttributes = runtime_attrs;
		}

		/// <summary>
		/// Store the underlying runtime value attributes object to the Xml writer
		/// </summary>
		public void SaveToXML( System.Xml.XmlWriter text_writer )
		{
			RuntimeAttributes.SaveToXML( text_writer );
		}

		/// <summary>
		/// Create a new runtime-value-attributes object with the quality 'Good' and the
		/// current update time
		/// </summary>
		public static ValueAttributes NowAndGood
		{
			get
			{
				// The time is in UTC, not local time.
				return new ValueAttributes( new RuntimeValueAttributes( DateTime.UtcNow, ValueQuality.Good ) );
			}
		}


		/// <summary>
		/// Create a new runtime-value-attributes object with the quality 'Good' and that the
		/// value's source is defined as 'Manual' and the current update time
		/// </summary>
		public static ValueAttributes NowAndGoodManual
		{
			get
			{
				return new ValueAttributes( new RuntimeValueAttributes( DateTime.UtcNow, ValueQuality.Good | ValueQuality.Manual ) );
			}
		}


		/// <summary>
		/// Create a new runtime-value-attributes object with the quality 'Bad' and the
		/// minimum update time
		/// </summary>
		public static ValueAttributes MinAndBad
		{
			get
			{
				// Uses DateTime.MinValue, so any real update time compares as newer.
				return new ValueAttributes( new RuntimeValueAttributes( DateTime.MinValue, ValueQuality.Bad ) );
			}
		}
	}
}
