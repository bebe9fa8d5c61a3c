/*
 * Static helpers shared across the runtime: tolerant parsing of comma-separated enum flag names,
 * null-to-empty reads of XML attributes, a reader step that lands on the next content node, and
 * mapping of value types to the runtime's type names. They also throttle appending of trace lines
 * to a file and build OS-dependent serial port names. No helper keeps state between calls; the
 * trace writer keeps its schedule in the caller's ref argument.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Data;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared
{
	/// <summary>
	/// Summary description for Auxiliary.
	/// </summary>
	public abstract class Auxiliary
	{
		//************ 
		public static int EnumParse(Type enum_type, string s) 
		{
			if(enum_type.BaseType.IsEnum)
				return 0;

			int result = 0;
			try
			{
				if(s!=null)
				{
					if(s.Split(',').Length>0)
					{
						FieldInfo fi = null;
						// Each comma-separated name is trimmed and looked up as a field of the
						// enum type, and names that match no field are skipped. So "A, B" ORs both
						// values, while an unknown name adds nothing.
						foreach(string flag in s.Split(','))
						{
							 fi = enum_type.GetField(flag.Trim(),BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance );
							 if(fi!=null)
								 result |= (int)fi.GetValue(null);
						}
					}
				}
			}
			catch
			{ }

			// If a lookup or cast throws, the flags OR-ed in before the failure are still
			// returned; null input returns 0.
			return result;
		}
			
		public static string StringFromXMLAttribute(XmlAttribute attribute)
		{
			if (attribute == null || attribute.Value == null)
			{
				return "";
			}
			return attribute.Value;
		}

		public static string StringFromXMLAttribute(XmlReader reader, string attribute_name)
		{
			string val = "";
			
			if (reader != null) 
			{
				val = reader.GetAttribute(attribute_name);
				
				if (val == null) 
					val = "";
			}

			return val;
		}

		public static string StringFromXMLAttribute(XmlReader reader, string attribute_name, string namespace_uri)
		{
			string val = "";
			
			if (reader != null) 
			{
				val = reader.GetAttribute(attribute_name, namespace_uri);
				
				if (val == null) 
					val = "";
			}
			return val;
		}

		
		public static bool  ReadAndMoveToContent(XmlReader reader)
		{	
			if(reader.Read())
			{
				reader.MoveToContent(); 
				return true;
			} 
			return false;
		}

		public static string GetTypeString(Type underlying_type)
		{
			if (underlying_type == typeof(Double))
				return "Double64";
			
			if (underlying_type == typeof(bool))
				return "Boolean";

			if (underlying_type == typeof(Int64))
				return "Int64";

			if (underlying_type == typeof(string))
				return "String";

			if (underlying_type == typeof(DateTime))
				return "DateTime";

			if (underlying_type == typeof(TPGValue))
				return "TPG";

			if (underlying_type == typeof(ByteArrayValue))
				return "ByteArray";

			// Matched by type name, so any type called AlarmState maps here regardless of its
			// namespace.
			if (underlying_type != null && underlying_type.Name == "AlarmState")
				return "AlarmState";

			if (underlying_type != null)
				return underlying_type.ToString();

			return "null";
		}

		public static void WriteTracingOutput(string fileName, ref DateTime nextOccurrence, TimeSpan occurrenceTimeout, TimeSpan frequencyTimeout, string text)
		{
			DateTime now = DateTime.UtcNow;
			// A line is written only once the scheduled time has passed, and each write moves the
			// schedule occurrenceTimeout past now, so the file gets at most one line per interval.
			if (nextOccurrence <= now)
			{
				// OK when this call came within frequencyTimeout of the scheduled time. With the
				// schedule due at T and a 5 s window, a call at T+3 s logs OK and one at T+10 s
				// logs ERR.
				bool previousSuccess = (now <= nextOccurrence + frequencyTimeout);
				nextOccurrence = now + occurrenceTimeout;

				using (StreamWriter writer = new StreamWriter(new FileStream(fileName, FileMode.Append)))
				{
					writer.WriteLine(string.Format("{0}[UTC] - {1} - {2}", now, previousSuccess ? "OK " : "ERR", text));
				}
			}
		}

		public static string CreatePlatformDependentSerialPortName(int portNumber, bool authentication)
		{
			PlatformID currentPlatform = System.Environment.OSVersion.Platform;
			string portName;

			if (currentPlatform == PlatformID.Unix)
			{
				// Unix device numbers start at zero, so port 1 maps to /dev/ttyS0.
				portName = string.Format("/dev/ttyS{0}", portNumber - 1);
			}
			else
			{
				if (authentication)
				{
					portName = string.Format("COM{0}:", portNumber);
				}
				else
				{
					portName = string.Format("COM{0}", portNumber);
				}
			}

			return portName;
		}
	}
}
