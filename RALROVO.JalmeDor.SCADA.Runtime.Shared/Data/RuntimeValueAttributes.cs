/*
 * Value type pairing a timestamp with a ValueQuality. It can be built from a DateTime or from
 * whole seconds since 1970, and it saves both fields to XML and loads them back.
 */
using System;
using System.Xml;
using System.Globalization;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	/// <summary>
	/// Summary description for RuntimeValueAttributes.
	/// </summary>
	public struct RuntimeValueAttributes
	{
		public static readonly DateTime m_epoch_start = new DateTime(1970, 1, 1); // JAVA/Unix epoch start

		public DateTime Time;
		public ValueQuality Quality;

		public RuntimeValueAttributes(DateTime time, ValueQuality quality)
		{
			Time = time;
			Quality = quality;
		}

		public RuntimeValueAttributes(int seconds_from_1970, ValueQuality quality)
		{
			// 86400 seconds gives the epoch start plus one day; the result has an unspecified
			// DateTime kind.
			Time = m_epoch_start + TimeSpan.FromSeconds(seconds_from_1970);
			Quality = quality;
		}

		public static RuntimeValueAttributes NowAndGood
		{
			get
			{
				return new RuntimeValueAttributes(DateTime.UtcNow, ValueQuality.Good);
			}
		}

		public static RuntimeValueAttributes NowAndBad
		{
			get
			{
				return new RuntimeValueAttributes(DateTime.UtcNow, ValueQuality.Bad);
			}
		}

		public void SaveToXML(XmlWriter text_writer)
		{
			text_writer.WriteElementString("Time", Time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
			// Flag combinations print as comma-separated names, which EnumParse reads back when
			// loading.
			text_writer.WriteElementString("Quality", Quality.ToString());
		}

		/// <summary>
		/// Being a struct, this changes only the instance it is called on, so call it on a variable
		/// rather than a copy. The reader should sit on the enclosing element's start tag, since
		/// the loop stops at an end tag of that name at the starting depth. An empty Value element
		/// leaves val null.
		/// </summary>
		public void LoadFromXML(XmlReader node_reader, string enclosing_tag_name, out string val) 
		{
			val = null;
			
			int open_depth = node_reader.Depth;

			while (Auxiliary.ReadAndMoveToContent(node_reader)) 
			{
				if (node_reader.NodeType == XmlNodeType.Element && !node_reader.IsEmptyElement)
				{
					switch(node_reader.LocalName)
					{
						case "Time":
							Time = DateTime.ParseExact(node_reader.ReadString(), "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
							break;
						
						case "Quality":
							Quality = (ValueQuality)Auxiliary.EnumParse(typeof(ValueQuality), node_reader.ReadString());
							break;
						
						case "Value":
							val = node_reader.ReadString();
							break;
					}
				}

				if (node_reader.Depth == open_depth && 
					node_reader.LocalName == enclosing_tag_name &&
					node_reader.NodeType == XmlNodeType.EndElement)
				{
					break;
				}
			} 
		}
	}
}
