/*
 * Converts a TPGSetup, which holds a value type, optional min and max limits and a list of
 * labelled, coloured selector items, to and from a compact XML string. SaveTPGSetupItems builds
 * the text by hand as an X root with TP, MINA, MAXA, MIN, MAX and repeated T elements.
 * LoadTPGSetupItems parses it with XmlDocument and hands each T element to ParseXML_Item. Element
 * names are matched case-insensitively and unknown elements are ignored.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	public class TPGSetupToXMLStringConversions
	{
		public TPGSetupToXMLStringConversions()
		{
		}

		public class TPGSetup
		{
			/// <summary>
			/// Saved as the uppercased name; loading only recognises BOOL, INT and DOUBLE, so
			/// UNIVERSAL or any other text leaves the default Universal.
			/// </summary>
			public enum TPGType
			{
				Int,
				Double,
				Bool,
				Universal
			}
			public TPGSetup()
			{
				Type = TPGType.Universal;
			}
			public TPGSetup(TPGType tpg_type)
			{
				Type = tpg_type;
			}

			public class SelectorItem
			{
				public object Value;
				public string Label;
				public int ColorARGB;

				/// <summary>
				/// The chain gives a parameterless item a null Value, label "unknown" and color 0,
				/// which ParseXML_Item keeps for any missing child.
				/// </summary>
				public SelectorItem():this((object)null)
				{}
				public SelectorItem(object val):this(val, "unknown")
				{}
				public SelectorItem(object val, string label):this(val, label, 0)
				{}
				public SelectorItem(object val, string label, int item_color_argb)
				{
					Value = val;
					Label = label;
					ColorARGB = item_color_argb;
				}
				
				/// <summary>
				/// Items compare by Value alone through object.Equals, so ArrayList lookups ignore
				/// label and color, and a boxed int 1 does not equal a double 1.0.
				/// </summary>
				public override bool Equals(object obj)
				{
					if(obj is TPGSetup.SelectorItem)
					{
						TPGSetup.SelectorItem item = (TPGSetup.SelectorItem)obj;
						return object.Equals(item.Value, this.Value);
					}
					else
						return base.Equals (obj);
				}
				
				public override int GetHashCode()
				{
					return base.GetHashCode ();
				}
			}
			
			//xml members (if this is changes, xml structure is modified)
			public TPGSetup.TPGType Type = TPGType.Universal;
			/// <summary>
			/// Min, Max and their applied flags are written only for the Double type.
			/// </summary>
			public double Min = 0;
			public double Max = 1;
			public bool MinApplied = false;
			public bool MaxApplied = false;
			public ArrayList SelectorItems = new ArrayList();
		}
		
		public static TPGSetup LoadTPGSetupItems(string xml_doc)
		{
			// A null string yields a default Universal setup and malformed XML yields null, while
			// a MIN or MAX that XmlConvert cannot parse throws FormatException out of the method.
			if(xml_doc == null)
			{
				return new TPGSetup();
			}

			TPGSetup tpg_setup = new TPGSetup(TPGSetup.TPGType.Universal);
			
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml(xml_doc);
			
				// The document's first child node is taken as the root; a repeated scalar element
				// overwrites the earlier one, while each T adds another item.
				XmlNode node = doc.ChildNodes[0];
				
				foreach(XmlNode child_node in node)
				{
					switch(child_node.Name.ToUpper())
					{
						case "TP":
							switch( child_node.InnerText.ToUpper() )
							{
								case "BOOL":
									tpg_setup.Type = TPGSetup.TPGType.Bool;
									break;
								case "INT":
									tpg_setup.Type = TPGSetup.TPGType.Int;
									break;
								case "DOUBLE":
									tpg_setup.Type = TPGSetup.TPGType.Double;
									break;
							}
							break;
						case "MINA":
							// Only "true" or "false" in any letter case changes the flag; other
							// text leaves it as it was.
							if(child_node.InnerText.ToUpper()=="FALSE")
								tpg_setup.MinApplied = false;
							if(child_node.InnerText.ToUpper()=="TRUE")
								tpg_setup.MinApplied = true;
							break;
						case "MAXA":
							if(child_node.InnerText.ToUpper()=="FALSE")
								tpg_setup.MaxApplied=false;
							if(child_node.InnerText.ToUpper()=="TRUE")
								tpg_setup.MaxApplied = true;
							break;	
						case "MIN":
							tpg_setup.Min=XmlConvert.ToDouble(child_node.InnerText);
							break;
						case "MAX":
							tpg_setup.Max=XmlConvert.ToDouble(child_node.InnerText);
							break;
						case "T":
							TPGSetup.SelectorItem item = ParseXML_Item(child_node);
							if(item!=null)
								tpg_setup.SelectorItems.Add(item);
 							break;
					}
				}
			}
			catch(XmlException)
			{
				return null;
			}
			
			return tpg_setup;
		}

		public static string SaveTPGSetupItems(TPGSetup tpg_setup)
		{
			StringBuilder xml_string = new StringBuilder();
			
			// Example: a Double setup without items becomes
			// <X><TP>DOUBLE</TP><MINA>false</MINA><MAXA>false</MAXA><MIN>0</MIN><MAX>1</MAX></X>.
			xml_string.Append("<X><TP>" + tpg_setup.Type.ToString().ToUpper() + "</TP>");

			if(tpg_setup.Type == TPGSetup.TPGType.Double)
			{
				xml_string.Append("<MINA>" + XmlConvert.ToString(tpg_setup.MinApplied)+ "</MINA>");
				xml_string.Append("<MAXA>" + XmlConvert.ToString(tpg_setup.MaxApplied) + "</MAXA>");
				xml_string.Append("<MIN>" + XmlConvert.ToString(tpg_setup.Min) + "</MIN>");
				xml_string.Append("<MAX>" + XmlConvert.ToString(tpg_setup.Max) + "</MAX>");
			}

			foreach(TPGSetup.SelectorItem item in tpg_setup.SelectorItems)
			{
				// Angle brackets in labels become underscores so the hand-built XML still parses;
				// an ampersand is escaped.
				string item_with_replaced_chars = item.Label.Replace("<", "_");
				item_with_replaced_chars = item_with_replaced_chars.Replace(">", "_");
				item_with_replaced_chars = item_with_replaced_chars.Replace("&", "&amp;");

				// A value of any type other than bool, double or int is written as an empty V,
				// which loads back as null.
				string val = "";
				if(item.Value != null)
				{
					if(item.Value.GetType()==typeof(bool))
						val = XmlConvert.ToString((bool)item.Value);
					if(item.Value.GetType()==typeof(double))
						val = XmlConvert.ToString((double)item.Value);
					if(item.Value.GetType()==typeof(int))
						val = XmlConvert.ToString((int)item.Value);
				}
				
				xml_string.Append("<T>");
				xml_string.Append("<N>" + item_with_replaced_chars + "</N>");
				xml_string.Append("<V>" + val + "</V>");
				xml_string.Append("<C>" + XmlConvert.ToString(item.ColorARGB) + "</C>");
				xml_string.Append("</T>");
			}
			
			xml_string.Append("</X>");

			return xml_string.ToString();
		}
		
		// parser for TPGSetup item
		private static TPGSetup.SelectorItem ParseXML_Item(XmlNode item_node)
		{
			TPGSetup.SelectorItem item = new TPGSetup.SelectorItem();

			//read all attributes
			try
			{
				foreach(XmlNode child_node in item_node)
				{
					switch(child_node.Name.ToUpper())
					{
						case "N":
							item.Label = child_node.InnerText;
							break;
						// Reads booleans, Int32 and doubles; a value that parses as none of these
						// leaves Value null.
						case "V"://value
							if(child_node.InnerText.ToLower() == "false")
							{
								item.Value = false;
							}
							else
							{
								if(child_node.InnerText.ToLower() == "true")
								{
									item.Value = true;
								}
								else
								{
									try
									{
										// Int32 is tried before Double, so "3" becomes int 3 and
										// "3.5" double 3.5; a double item of 3.0 is saved as "3"
										// and therefore reloads as an int.
										item.Value=XmlConvert.ToInt32(child_node.InnerText);
									}
									catch(Exception)
									{
										try
										{
											item.Value=XmlConvert.ToDouble(child_node.InnerText);
										}
										catch(Exception) {}
									}
								}
							}
							break;
							
						case "C":
							try
							{
								// Color text that does not parse leaves the default 0.
								item.ColorARGB = XmlConvert.ToInt32(child_node.InnerText);
							}
							catch(Exception) {}
							break;
					}
				}
			}
				
			catch(XmlException)
			{
				return null;
			}
			
			return item;
		}
	}
}
