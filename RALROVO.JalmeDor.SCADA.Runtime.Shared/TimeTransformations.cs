/*
 * Converts between UTC and local time for one zone, using a fixed UTC offset, a daylight saving
 * offset and one DaylightSavingDefinition per year held in a table keyed by year. Instances come
 * from CreateDefaultTransformation, which copies the machine's time zone, or from LoadFromXML,
 * which reads the format SaveToXML writes. GetLocalTime and GetUtcTime look up the definition for
 * the time's year; when that year has none, they return the input unchanged with success false.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared {
	public class TimeTransformations {
		public const int MIN_YEAR = 2006;
		public const int MAX_YEAR = 2099;

		string    m_name;
		TimeSpan  m_utc_offset;
		TimeSpan  m_daylight_saving_time_offset;
		/// <summary>
		/// Maps the year (a boxed int) to its DaylightSavingDefinition; only the first definition
		/// added for a year is kept.
		/// </summary>
		Hashtable m_daylight_definitions;
		#region Properties
		public string Name { 
			get { return m_name; }
			set { m_name = value; }
		}
		public TimeSpan UTCOffset { 
			get { return m_utc_offset; }
			set { m_utc_offset = value; }
		}
		public TimeSpan DaylightSavingTimeOffset { 
			get { return m_daylight_saving_time_offset; }
			set { m_daylight_saving_time_offset = value; }
		}
		/// <summary>
		/// Builds a new list on every call, sorted by year through
		/// DaylightSavingDefinition.CompareTo; the entries are the same objects held in the table.
		/// </summary>
		public ArrayList SortedDefinitions {
			get { 
				ArrayList def_list = new ArrayList(m_daylight_definitions.Values);
				def_list.Sort();
				return def_list;
			}
		}
		#endregion
		private TimeTransformations(string name) {
			m_name = name;
			m_utc_offset = new TimeSpan(0);
			m_utc_offset = new TimeSpan(0);
			m_daylight_definitions = new Hashtable();
		}
		#region Create transformations
		/// <summary>
		/// Years run from from_year to to_year inclusive; when from_year is greater, the result has
		/// zero offsets and no definitions.
		/// </summary>
		public static TimeTransformations CreateDefaultTransformation(int from_year, int to_year) {
			// transform time based on the main server's definition
			TimeTransformations trans = new TimeTransformations("PCTimeZone");
			TimeZone time_zone = TimeZone.CurrentTimeZone;
			for(int year = from_year; year <= to_year; year++) {
				System.Globalization.DaylightTime dt = time_zone.GetDaylightChanges(year);
				// Both offsets are overwritten on every pass, so their final values come from
				// to_year; the UTC offset is read at that year's end-of-daylight moment.
				trans.UTCOffset = time_zone.GetUtcOffset(dt.End);
				trans.DaylightSavingTimeOffset = dt.Delta;
				// Start and end are converted from local time to UTC before they are stored; when
				// they are equal, IsDaylightTime treats the year as having no daylight time.
				trans.AddDaylightDefinition(new DaylightSavingDefinition(year,
					dt.Start.ToUniversalTime(), dt.End.ToUniversalTime()));
			}
			return trans;
		}
		#endregion
		#region XML load/save methods
		/// <summary>
		/// Reads child elements until the closing Daylights tag. Numbers that fail to parse are
		/// skipped, and a definition is added only when the year and both times were read, so one
		/// without UTCStandardTime is dropped.
		/// </summary>
		private static void LoadDaylights(TimeTransformations trans, XmlReader def_node_reader) {
			while(Auxiliary.ReadAndMoveToContent(def_node_reader)) {
				if(def_node_reader.NodeType == XmlNodeType.Element && !def_node_reader.IsEmptyElement &&
					def_node_reader.LocalName == "DaylightDefinition") {
					// read one definition
					int year = 0;
					DateTime daylight_time = DateTime.MinValue;
					DateTime standard_time = DateTime.MinValue;
					while(Auxiliary.ReadAndMoveToContent(def_node_reader)) {
						if(def_node_reader.NodeType == XmlNodeType.Element && !def_node_reader.IsEmptyElement) {
							switch(def_node_reader.LocalName) {
								// year
								case "Year":
									try { year = XmlConvert.ToInt32(def_node_reader.ReadString()); }
									catch {}
									break;
								case "UTCDaylightTime":
									try { daylight_time = new DateTime(XmlConvert.ToInt64(def_node_reader.ReadString())); }
									catch {}
									break;
								case "UTCStandardTime":
									try { standard_time = new DateTime(XmlConvert.ToInt64(def_node_reader.ReadString())); }
									catch {}
									break;
							}
						}
						if(def_node_reader.LocalName == "DaylightDefinition" && 
							def_node_reader.NodeType == XmlNodeType.EndElement)
							break; // DaylightDefinition was being read
					}
					if(year != 0 && daylight_time != DateTime.MinValue && standard_time != DateTime.MinValue)
						trans.AddDaylightDefinition(new DaylightSavingDefinition(year, daylight_time, standard_time));
				}
				if(def_node_reader.LocalName == "Daylights" && 
					def_node_reader.NodeType == XmlNodeType.EndElement)
					return; // Daylights were being read
			}
		}
		/// <summary>
		/// Starts at the reader's current position, which the Stream overload sets with
		/// MoveToContent. Unknown children are ignored, offsets that fail to parse stay zero, and
		/// reading stops at the closing TimeTransformationDefinition tag.
		/// </summary>
		public static TimeTransformations LoadFromXML(XmlReader zone_definition_reader) {
			string tr_name = Auxiliary.StringFromXMLAttribute(zone_definition_reader, "Name");
			TimeTransformations trans = new TimeTransformations(tr_name);
			while(Auxiliary.ReadAndMoveToContent(zone_definition_reader)) {
				if(zone_definition_reader.NodeType == XmlNodeType.Element && !zone_definition_reader.IsEmptyElement) {
					switch(zone_definition_reader.LocalName) {
						case "UTCOffset":
							try { trans.m_utc_offset = new TimeSpan(XmlConvert.ToInt64(zone_definition_reader.ReadString())); }
							catch {}
							break;
						case "DaylightOffset":
							try { trans.m_daylight_saving_time_offset = new TimeSpan(XmlConvert.ToInt64(zone_definition_reader.ReadString())); }
							catch {}
							break;
						case "Daylights":
							LoadDaylights(trans, zone_definition_reader);
							break;
					}
				}
				if(zone_definition_reader.LocalName == "TimeTransformationDefinition" && 
					zone_definition_reader.NodeType == XmlNodeType.EndElement)
					break; // TimeTransformationDefinition was being read
			}
			return trans;
		}
		public static TimeTransformations LoadFromXML(string file) {
			using(FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read))
				return LoadFromXML(f);
		}
		public static TimeTransformations LoadFromXML(Stream stream) {
			XmlReader reader = null;
			try {
				XmlTextReader text_reader = new XmlTextReader(stream);
				// A null resolver stops the reader from fetching external resources that the
				// document refers to.
				text_reader.XmlResolver = null;
				reader = text_reader;
				reader.MoveToContent();
				return LoadFromXML(reader);
			} finally { if(reader != null) reader.Close(); }
		}
		#endregion
		/// <summary>
		/// Returns false and keeps the existing entry when the year is already present.
		/// </summary>
		private bool AddDaylightDefinition(DaylightSavingDefinition definition) {
			if(!m_daylight_definitions.Contains(definition.Year)) {
				m_daylight_definitions.Add(definition.Year, definition);
				return true;
			}
			return false;
		}
		public bool IsDaylightTime (DateTime utc_time, out bool success) {
			DaylightSavingDefinition def = m_daylight_definitions[utc_time.Year] as DaylightSavingDefinition;
			if(def != null) {
				success = true;
				return IsDaylightTime(def, utc_time);
			}
			success = false;
			return false;
		}
		/// <summary>
		/// Both transitions are inclusive. When the daylight transition comes first, daylight time
		/// is the span between the two transitions; otherwise it is everything outside the
		/// standard-to-daylight span. Example: daylight October 1, standard April 1, UTC January 15
		/// lies outside April to October, so the result is true.
		/// </summary>
		private bool IsDaylightTime (DaylightSavingDefinition def, DateTime utc_time) {
			if(def.UTCTimeDaylightTransition == def.UTCTimeStandardTransition)
				return false;
			if(def.UTCTimeDaylightTransition < def.UTCTimeStandardTransition)
				return utc_time >= def.UTCTimeDaylightTransition && utc_time <= def.UTCTimeStandardTransition;
			return !(utc_time >= def.UTCTimeStandardTransition && utc_time <= def.UTCTimeDaylightTransition);
		}
		public DateTime GetLocalTime(DateTime utc_time, out bool success) { 
			bool is_daylight_saving_time;
			return GetLocalTime (utc_time, out is_daylight_saving_time, out success); 
		}
		public DateTime GetLocalTime(DateTime utc_time, out bool isDaylightSavingTime, out bool success) { 
			DaylightSavingDefinition def = m_daylight_definitions[utc_time.Year] as DaylightSavingDefinition;
			isDaylightSavingTime = false;
			if(def != null) {
				// Example: UTC offset +1 h and daylight offset +1 h turn UTC 12:00 inside the
				// daylight span into 14:00, with isDaylightSavingTime true.
				DateTime local_time = utc_time + m_utc_offset;
				if(IsDaylightTime(def, utc_time)) {
					isDaylightSavingTime = true;
					local_time += m_daylight_saving_time_offset;
				}
				success = true;
				return local_time;
			}
			success = false;
			return utc_time;
		}
		public DateTime GetUtcTime(DateTime local_time, out bool success) {
			DaylightSavingDefinition def = m_daylight_definitions[local_time.Year] as DaylightSavingDefinition;
			if(def != null) {
				// The year is taken from local time, and the daylight test runs on local time
				// minus the UTC offset, which still includes any daylight shift. Example: local
				// 14:00 with +1 h offsets gives 13:00, which is in the daylight span, so 12:00 is
				// returned.
				DateTime utc_time = local_time - m_utc_offset;
				if(IsDaylightTime(def, utc_time))
					utc_time -= m_daylight_saving_time_offset;
				success = true;
				return utc_time;
			}
			success = false;
			return local_time;
		}
		#region IXmlSaveable members
		/// <summary>
		/// Writes an indented UTF-8 document with explanatory comments and closes the writer even
		/// when writing fails.
		/// </summary>
		public void SaveToXML(string file_name) {
			XmlTextWriter writer = null;
			try {
				writer = new XmlTextWriter(file_name, System.Text.Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				SaveToXML(writer, true);
				writer.WriteEndDocument();
			} finally { if(writer != null) writer.Close(); }
		}
		#endregion
		#region IXmlSaveable members
		/// <summary>
		/// Offsets and transition times are written as tick counts, with the definitions in year
		/// order, matching what LoadFromXML and LoadDaylights read; those readers compare only
		/// element local names.
		/// </summary>
		public void SaveToXML(XmlWriter writer, bool comments) {
			writer.WriteStartElement("TimeTransformationDefinition", "http://dev.vendor.example/xml/timezonedefinition");
			writer.WriteAttributeString("Version", "1.0");
			writer.WriteAttributeString("Name", m_name);
			if(comments)
				writer.WriteComment(String.Format("Offset from the UTC time - {0}", m_utc_offset.ToString()));
			writer.WriteElementString("UTCOffset", XmlConvert.ToString(m_utc_offset.Ticks));
			if(comments)
				writer.WriteComment(string.Format("Offset of the daylight saving time - {0}", 
					m_daylight_saving_time_offset.ToString()));
			writer.WriteElementString("DaylightOffset", XmlConvert.ToString(m_daylight_saving_time_offset.Ticks));
			writer.WriteStartElement("Daylights");
			foreach(DaylightSavingDefinition day_def in SortedDefinitions)
				day_def.SaveToXML(writer, comments);
			writer.WriteEndElement(); // Daylights
			writer.WriteEndElement(); // TimeTransformationDefinition
		}
		#endregion
		#region ToString override
		public override string  ToString() { return m_name; }
		#endregion
	}
}
