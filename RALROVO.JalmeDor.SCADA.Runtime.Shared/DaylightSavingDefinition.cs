/*
 * Records, for one calendar year, the UTC instants at which daylight saving time starts and ends.
 * It writes them as a DaylightSavingDefinition XML element and orders definitions by year, so
 * TimeTransformations can sort and save them.
 */
using System;
using System.Xml;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared {
	public class DaylightSavingDefinition : IComparable {
		int     m_year;
		DateTime m_utc_time_daylight_transition;
		DateTime m_utc_time_standard_transition;

		public int Year { 
			get { return m_year; }
			set { m_year = value; }
		}
		public DateTime UTCTimeDaylightTransition { 
			get { return m_utc_time_daylight_transition; }
			set { m_utc_time_daylight_transition = value; }
		}
		public DateTime UTCTimeStandardTransition { 
			get { return m_utc_time_standard_transition; }
			set { m_utc_time_standard_transition = value; }
		}
		#region Constructors
		public DaylightSavingDefinition(int year, DateTime daylight_transition_in_utc, 
			DateTime standard_transition_in_utc) {
			Year = year;
			UTCTimeDaylightTransition = daylight_transition_in_utc;
			UTCTimeStandardTransition = standard_transition_in_utc;
		}
		#endregion
		#region IXMLSaveable members
		/// <summary>
		/// Times are written as DateTime tick counts, which LoadDaylights turns back into dates
		/// with new DateTime(ticks); the optional XML comments only repeat the same times in
		/// readable form.
		/// </summary>
		internal void SaveToXML(XmlWriter writer, bool comments) {
			writer.WriteStartElement("DaylightDefinition");
			writer.WriteElementString("Year", XmlConvert.ToString(Year));
			if(comments)
				writer.WriteComment(string.Format("Daylight time in UTC - {0}", UTCTimeDaylightTransition));
			writer.WriteElementString("UTCDaylightTime", XmlConvert.ToString(UTCTimeDaylightTransition.Ticks));
			if(comments)
				writer.WriteComment(string.Format("Standard time in UTC - {0}", UTCTimeStandardTransition));
			writer.WriteElementString("UTCStandardTime", XmlConvert.ToString(UTCTimeStandardTransition.Ticks));
			writer.WriteEndElement();
		}
		#endregion
        #region IComapreble implementation
        /// <summary>
        /// Compares by Year only, so two definitions for the same year count as equal; obj must be
        /// a DaylightSavingDefinition or the cast throws.
        /// </summary>
        public int CompareTo(object obj) { return Year.CompareTo(((DaylightSavingDefinition)obj).Year); }
        #endregion
	}
}
