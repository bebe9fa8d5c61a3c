/*
 * Holds the settings of a TCP data-access client and moves them between XML and objects.
 * ClientConfig loads a file or an XmlDocument and walks the root's children. Each
 * connections/connection element becomes a ConnectionConfig, and any other root element is kept as
 * a raw client-specific node. A ConnectionConfig owns one PerformanceConfig, TimeoutsConfig,
 * CredentialsConfig and PlatformConfig; each starts from constructor defaults, which the internal
 * Set methods overwrite value by value, skipping any value that fails to parse. SaveToXML runs the
 * other way, and events let callers add their own elements to the output.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.SoftPLC.DataAccess.Client
{
	/// <summary>
	/// Summary description for PerformanceConfig.
	/// </summary>
	public class PerformanceConfig
	{
		/// <summary>
		/// Upper count of items per telegram; it defaults to 100 and is read from and written to
		/// the maxItemsInOneTelegram element.
		/// </summary>
		private int m_max_items_in_one_telegram;
		/// <summary>
		/// Defaults to one second. In XML it is stored as milliseconds, so one second appears as
		/// 1000.
		/// </summary>
		private System.TimeSpan m_refresh_rate;

		public int MaxItemsInOneTelegram
		{
			get
			{
				return m_max_items_in_one_telegram;
			}
			set
			{
				m_max_items_in_one_telegram = value;
			}
		}

		public System.TimeSpan RefreshRate
		{
			get
			{
				return m_refresh_rate;
			}
			set
			{
				m_refresh_rate = value;
			}
		}

		/// <summary>
		/// These defaults stay in force for any value the XML omits or that SetPerformance fails to
		/// parse.
		/// </summary>
		public PerformanceConfig()
		{
			m_max_items_in_one_telegram = 100; // default
			m_refresh_rate = TimeSpan.FromSeconds(1); // default
		}
	}

	/// <summary>
	/// Summary description for TimeoutsConfig.
	/// </summary>
	public class TimeoutsConfig
	{
		/// <summary>
		/// Both timeouts default to one minute and are stored in XML as seconds, so the default is
		/// written as 60 and read back through FromSeconds.
		/// </summary>
		private System.TimeSpan m_read;
		private System.TimeSpan m_write;

		public System.TimeSpan Read
		{
			get
			{
				return m_read;
			}
			set
			{
				m_read = value;
			}
		}

		public System.TimeSpan Write
		{
			get
			{
				return m_write;
			}
			set
			{
				m_write = value;
			}
		}

		public TimeoutsConfig()
		{
			m_read = System.TimeSpan.FromMinutes(1); // default
			m_write = System.TimeSpan.FromMinutes(1); // default
		}
	}

	/// <summary>
	/// Summary description for CredentialsConfig.
	/// </summary>
	public class CredentialsConfig
	{
		/// <summary>
		/// Both start as empty strings, which SaveToXML writes as empty userName and password
		/// elements when no credentials were read.
		/// </summary>
		private string m_user;
		private string m_password;
		public string User
		{
			get
			{
				return m_user;
			}
			set
			{
				m_user = value;
			}
		}

		public string Password
		{
			get
			{
				return m_password;
			}
			set
			{
				m_password = value;
			}
		}

		public CredentialsConfig()
		{
			// default values
			m_user = ""; 
			m_password = "";
		}
	}
	/// <summary>
	/// Summary description for TCPNativePlatformConfig.
	/// </summary>
	public class TCPNativePlatformConfig
	{
		/// <summary>
		/// Settings under platform/tcpNative: the flag comes from login/simplifiedLogin and the
		/// four limits from the limitations element.
		/// </summary>
		private bool m_simplified_login;
		private int m_max_data_request_len;
		private int m_max_set_value_request_len;
		private int m_max_tpg_daily_events;
		private int m_max_tpg_total_events;
		

		public bool SimplifiedLogin
		{
			get
			{
				return m_simplified_login;
			}
			set
			{
				m_simplified_login = value;
			}
		}

		public int MaxDataRequestLen
		{
			get
			{
				return m_max_data_request_len;
			}
			set
			{
				m_max_data_request_len = value;
			}
		}

		public int MaxSetValueRequestLen
		{
			get
			{
				return m_max_set_value_request_len;
			}
			set
			{
				m_max_set_value_request_len = value;
			}
		}

		public int MaxTPGDailyEvents
		{
			get
			{
				return m_max_tpg_daily_events;
			}
			set
			{
				m_max_tpg_daily_events = value;
			}
		}

		public int MaxTPGTotalEvents
		{
			get
			{
				return m_max_tpg_total_events;
			}
			set
			{
				m_max_tpg_total_events = value;
			}
		}

		/// <summary>
		/// Defaults are login flag off, both request lengths 100 and both TPG event limits 1024;
		/// SetPlatformTPCNative overwrites only the values it parses.
		/// </summary>
		public TCPNativePlatformConfig()
		{
			// initialize defaul values
			m_simplified_login = false;
			m_max_data_request_len = 100;
			m_max_set_value_request_len = 100;
			m_max_tpg_daily_events = 1024;
			m_max_tpg_total_events = 1024;
		}
	}

	public class PlatformConfig
	{
		/// <summary>
		/// Created once in the constructor and exposed without a setter, so callers change the TCP
		/// settings in place through this reference.
		/// </summary>
		private TCPNativePlatformConfig m_tcp_native_config;
		public TCPNativePlatformConfig TCPNativeConfig
		{
			get
			{
				return m_tcp_native_config;
			}
		}

		public PlatformConfig()
		{
			m_tcp_native_config = new TCPNativePlatformConfig();
		}
	}

	/// <summary>
	/// One client connection: host, port and an identifier that ClientConfig's string indexer
	/// compares, plus the grouped settings and any foreign-namespace child elements kept as raw
	/// XmlNodes.
	/// </summary>
	public class ConnectionConfig
	{
		private string m_host;
		private int m_port;
		private string m_cid;
		private PerformanceConfig m_peformance;
		private TimeoutsConfig m_timeouts;
		private CredentialsConfig m_credentials;
		private PlatformConfig m_platform;
		/// <summary>
		/// Child elements of the connection element whose namespace is neither the client nor the
		/// platform namespace, stored in document order.
		/// </summary>
		private ArrayList m_client_specific_nodes;

		/// <summary>
		/// Raised at the end of SaveToXML, inside the connection element, so handlers append their
		/// own children after the platform element.
		/// </summary>
		public event SaveToXMLDelegate SaveClientConnectionSpecificToXml;
		/// <summary>
		/// Host and cid are taken as given without checks; every settings group keeps its own
		/// defaults until the Set methods are called.
		/// </summary>
		public ConnectionConfig(string host, int port, string cid)
		{
			// default initialization
			m_peformance = new PerformanceConfig();
			m_timeouts = new TimeoutsConfig();
			m_credentials = new CredentialsConfig();
			m_platform = new PlatformConfig();
			m_client_specific_nodes = new ArrayList();

			m_host = host;
			m_port = port;
			m_cid = cid;
		}

		public string Host
		{
			get
			{
				return m_host;
			}
			set
			{
				m_host = value;
			}
		}

		public int Port
		{
			get
			{
				return m_port;
			}
			set
			{
				m_port = value;
			}
		}

		public string CID
		{
			get
			{
				return m_cid;
			}
			set
			{
				m_cid = value;
			}
		}

		/// <summary>
		/// Getter only: callers receive the owned settings object, so changes made through it are
		/// what SaveToXML later writes.
		/// </summary>
		public PerformanceConfig Performance
		{
			get
			{
				return m_peformance;
			}
		}

		public TimeoutsConfig Timeouts
		{
			get
			{
				return m_timeouts;
			}
		}

		public CredentialsConfig Credentials
		{
			get
			{
				return m_credentials;
			}
		}

		public PlatformConfig Platform
		{
			get
			{
				return m_platform;
			}
		}

		public int ClientSpecificNodesCount
		{
			get
			{
				return m_client_specific_nodes.Count;
			}
		}

		/// <summary>
		/// An index at or past the count yields null instead of throwing; a negative index is
		/// passed on to the ArrayList, which throws.
		/// </summary>
		public XmlNode GetClientSpecificNode(int index)
		{
			if (index < m_client_specific_nodes.Count)
			{
				return m_client_specific_nodes[index] as XmlNode;
			}
			else
				return null;
		}

		#region Methods which only used internaly
		internal void AddClientSpecificNode(XmlNode node)
		{
			m_client_specific_nodes.Add(node);
		}
		/// <summary>
		/// Children are matched by qualified Name, so prefixed elements are not recognised. Each
		/// value is parsed on its own; a bad one is caught and keeps the earlier value while the
		/// others still apply.
		/// </summary>
		internal void SetPerformance(XmlNode node)
		{
			foreach(XmlNode n in node.ChildNodes)
			{
				switch (n.Name)
				{
					case "maxItemsInOneTelegram":
						try
						{
							m_peformance.MaxItemsInOneTelegram = XmlConvert.ToInt32(n.InnerText);
						}
						catch
						{
							// ignore
						}
						break;
					// The number is milliseconds: refreshRate 250 gives a TimeSpan of 250 ms.
					case "refreshRate":
						try
						{
							m_peformance.RefreshRate = System.TimeSpan.FromMilliseconds(XmlConvert.ToInt32(n.InnerText));
						}
						catch
						{
							// ignore
						}
						break;
					default:
						// ignore
						break;
				}	// switch (n.Name)
			}	// foreach(XmlNode n in node.ChildNodes)

		}	// SetPerformance()

		/// <summary>
		/// Same pattern as SetPerformance, but read and write are whole seconds: read 30 gives a
		/// 30-second read timeout.
		/// </summary>
		internal void SetTimeouts(XmlNode node)
		{
			foreach(XmlNode n in node.ChildNodes)
			{
				switch (n.Name)
				{
					case "read":
						try
						{
							m_timeouts.Read = System.TimeSpan.FromSeconds(XmlConvert.ToInt32(n.InnerText));
						}
						catch
						{
							// ignore
						}
						break;
					case "write":
						try
						{
							m_timeouts.Write = System.TimeSpan.FromSeconds(XmlConvert.ToInt32(n.InnerText));
						}
						catch
						{
							// ignore
						}
						break;
					default:
						// ignore
						break;
				}	// switch (n.Name)
			}	// foreach(XmlNode n in node.ChildNodes)

		}	// SetTimeouts()

		/// <summary>
		/// The text is taken as is, including empty text; the try blocks only guard the setters.
		/// </summary>
		internal void SetCredentials(XmlNode node)
		{
			foreach(XmlNode n in node.ChildNodes)
			{
				switch (n.Name)
				{
					case "userName":
						try
						{
							m_credentials.User = n.InnerText;
						}
						catch
						{
							// ignore
						}
						break;
					case "password":
						try
						{
							m_credentials.Password = n.InnerText;
						}
						catch
						{
							// ignore
						}
						break;
					default:
						// ignore
						break;
				}	// switch (n.Name)
			}	// foreach(XmlNode n in node.ChildNodes)
		}	// SetCredentials()

		/// <summary>
		/// Only tcpNative children are handled; a second tcpNative element applies its values on
		/// top of the first.
		/// </summary>
		internal void SetPlatform(XmlNode node)
		{
			foreach(XmlNode n in node.ChildNodes)
			{
				switch(n.Name)
				{
					case "tcpNative":
						SetPlatformTPCNative(n);
						break;
					default:
						// ignore
						break;
				}
			}	
		}	// SetPlatform()

		/// <summary>
		/// Two levels deep: login holds simplifiedLogin and limitations holds the four limits; any
		/// other child at either level is skipped.
		/// </summary>
		private void SetPlatformTPCNative(XmlNode pl_param)
		{
			foreach(XmlNode n in pl_param.ChildNodes)
			{
				switch (n.Name)
				{
					case "login":
						foreach(XmlNode n1 in n)
						{
							if (n1.Name == "simplifiedLogin")
							{
								try
								{
									// XmlConvert.ToBoolean accepts true, false, 1 and 0; other
									// text throws and leaves the current flag.
									m_platform.TCPNativeConfig.SimplifiedLogin = XmlConvert.ToBoolean(n1.InnerText);
								}
								catch 
								{
									// ignore
								}
							}
						}
						break;
					case "limitations":
						foreach(XmlNode n1 in n)
						{
							switch(n1.Name)
							{
								case "maxDataRequestLen":
									try
									{
										m_platform.TCPNativeConfig.MaxDataRequestLen = XmlConvert.ToInt32(n1.InnerText);
									}
									catch 
									{
										// ignore
									}
									break;
								case "maxSetValueRequestLen":
									try
									{
										m_platform.TCPNativeConfig.MaxSetValueRequestLen = XmlConvert.ToInt32(n1.InnerText);
									}
									catch 
									{
										// ignore
									}
									break;
								case "maxTPGDailyEvents":
									try
									{
										m_platform.TCPNativeConfig.MaxTPGDailyEvents = XmlConvert.ToInt32(n1.InnerText);
									}
									catch 
									{
										// ignore
									}
									break;
								case "maxTPGTotalEvents":
									try
									{
										m_platform.TCPNativeConfig.MaxTPGTotalEvents = XmlConvert.ToInt32(n1.InnerText);
									}
									catch 
									{
										// ignore
									}
									break;
								default:
									// ignore
									break;
							}
						}
						break;
					default:
						// ignore
						break;
				}
			}
		}	// SetPlatformTPCNative()


		#endregion Methods which only used internaly

		#region Send Information to Xml
		/// <summary>
		/// Callback signature for both events: the handler receives the writer at the point where
		/// extra elements may be written.
		/// </summary>
		public delegate void SaveToXMLDelegate(XmlWriter writer);
		/// <summary>
		/// Writes the connection's settings as children of an element the caller has already
		/// opened; ClientConfig.SaveToXML opens connection first. A null writer writes nothing. The
		/// order is credentials, performance, timeouts, platform, then the event output.
		/// </summary>
		public void SaveToXML(XmlWriter writer)
		{
			if (writer != null)
			{
				// write connection specific
				// write credentials
				writer.WriteStartElement("credentials"); 
				// These elements carry no namespace of their own, so on reload CreateConnection
				// recognises them only when the writer's in-scope default namespace is the client
				// or platform namespace.
				writer.WriteStartElement("userName"); writer.WriteString(m_credentials.User); writer.WriteEndElement();
				writer.WriteStartElement("password"); writer.WriteString(m_credentials.Password); writer.WriteEndElement();
				writer.WriteEndElement(); // credentials

				// write performance
				writer.WriteStartElement("performance");
				writer.WriteStartElement("maxItemsInOneTelegram"); writer.WriteString(XmlConvert.ToString(m_peformance.MaxItemsInOneTelegram)); writer.WriteEndElement();
				// TotalMilliseconds is a double formatted by XmlConvert; the default of one second
				// becomes 1000, which SetPerformance reads back as an integer.
				writer.WriteStartElement("refreshRate"); writer.WriteString(XmlConvert.ToString(m_peformance.RefreshRate.TotalMilliseconds)); writer.WriteEndElement();
				writer.WriteEndElement(); // performance

				// write timeouts
				writer.WriteStartElement("timeouts");
				writer.WriteStartElement("read"); writer.WriteString(XmlConvert.ToString(m_timeouts.Read.TotalSeconds)); writer.WriteEndElement();
				writer.WriteStartElement("write"); writer.WriteString(XmlConvert.ToString(m_timeouts.Write.TotalSeconds)); writer.WriteEndElement();
				writer.WriteEndElement(); // timeouts

				// write platform
				writer.WriteStartElement("platform", ClientConfig.RALROVO_PLATFORM_CONFIG);
				writer.WriteStartElement("tcpNative");
				writer.WriteStartElement("login");
				// XmlConvert writes the flag as true or false, and ToBoolean accepts both on
				// reload.
				writer.WriteStartElement("simplifiedLogin"); writer.WriteString(XmlConvert.ToString(m_platform.TCPNativeConfig.SimplifiedLogin)); writer.WriteEndElement();
				writer.WriteEndElement(); // login

				writer.WriteStartElement("limitations");
				writer.WriteStartElement("maxDataRequestLen"); writer.WriteString(XmlConvert.ToString(m_platform.TCPNativeConfig.MaxDataRequestLen)); writer.WriteEndElement();
				writer.WriteStartElement("maxSetValueRequestLen"); writer.WriteString(XmlConvert.ToString(m_platform.TCPNativeConfig.MaxSetValueRequestLen)); writer.WriteEndElement();
				writer.WriteStartElement("maxTPGDailyEvents"); writer.WriteString(XmlConvert.ToString(m_platform.TCPNativeConfig.MaxTPGDailyEvents)); writer.WriteEndElement();
				writer.WriteStartElement("maxTPGTotalEvents"); writer.WriteString(XmlConvert.ToString(m_platform.TCPNativeConfig.MaxTPGTotalEvents)); writer.WriteEndElement();
				writer.WriteEndElement(); // limitations

				writer.WriteEndElement(); // tcpNative
				writer.WriteEndElement(); // platform


				// Handlers run after the platform element is closed, while still inside the
				// caller's element.
				if (SaveClientConnectionSpecificToXml != null)
				{
					SaveClientConnectionSpecificToXml.Invoke(writer);
				}
			}
		}	// SaveToXML()
		#endregion Send Information to Xml
	}

	/// <summary>
	/// Summary description for ClientConfig.
	/// </summary>
	public class ClientConfig
	{
		/// <summary>
		/// Raised first in SaveToXML, before the connections element, so handlers write root-level
		/// elements that FillConfig later keeps as client-specific nodes.
		/// </summary>
		public event ConnectionConfig.SaveToXMLDelegate SaveClientCommonSpecificToXml;

		/// <summary>
		/// ConnectionConfig objects in document order, followed by any added through AddConnection;
		/// several entries may share a CID.
		/// </summary>
		private ArrayList m_connections;

		/// <summary>
		/// Element children of the root other than connections, kept as XmlNodes of the loaded
		/// document.
		/// </summary>
		private ArrayList m_client_specific_nodes;

		#region general services

		/// <summary>
		/// Namespace strings compared with NamespaceURI when reading: the first qualifies the cId
		/// attribute, and the other two mark the settings elements a connection understands.
		/// </summary>
		public const string RALROVO_ID_NAMESPACE = "http://dev.vendor.example/xml/esgid";
		public const string RALROVO_TCP_CLIENT_CONFIG_NAMESPACE = "http://dev.vendor.example/xml/config/client/tcp";
		public const string RALROVO_PLATFORM_CONFIG = "http://dev.vendor.example/xml/config/platform";

		#endregion general services
		
		#region Client Specific Nodes
		public int ClientSpecificNodesCount
		{
			get
			{
				return m_client_specific_nodes.Count;
			}
		}

		public XmlNode GetClientSpecificNode(int index)
		{
			if (index < m_client_specific_nodes.Count)
			{
				return m_client_specific_nodes[index] as XmlNode;
			}
			else
				return null;
		}
		#endregion Client Specific Nodes
		
		#region Constructors

		/// <summary>
		/// LoadConfigFile swallows any failure to open or parse the file, so the object can end up
		/// with no connections or only those read before the failure.
		/// </summary>
		public ClientConfig(string file_name)
		{
			m_client_specific_nodes = new ArrayList();

			LoadConfigFile(file_name);
		}

		/// <summary>
		/// Unlike the file constructor, exceptions from FillConfig reach the caller here, because
		/// no catch surrounds the call.
		/// </summary>
		public ClientConfig(XmlDocument config_document)
		{
			m_client_specific_nodes = new ArrayList();
			m_connections = new ArrayList();

			FillConfig(config_document);
		}
		#endregion Constructors

		#region Connections
		public int Count
		{
			get
			{
				return m_connections.Count;
			}
		}
		/// <summary>
		/// Past the end returns null; a negative index reaches the ArrayList and throws.
		/// </summary>
		public ConnectionConfig this[int index]
		{
			get
			{
				if (index >= m_connections.Count)
					return null;
				else
					return m_connections[index] as ConnectionConfig;
			}
		}

		/// <summary>
		/// Linear search with case-sensitive string equality; the first connection with that CID is
		/// returned.
		/// </summary>
		public ConnectionConfig this[string cid]
		{
			get
			{
				foreach(ConnectionConfig cc in m_connections)
				{
					if (cc.CID == cid)
						return cc;
				}
				return null;
			}
		}

		#endregion Connections
		
		#region Read Information from Xml
		private void LoadConfigFile(string file_name)
		{
			// Created before the try, so the list exists even when the file cannot be opened.
			m_connections = new ArrayList();
			try
			{
				using (System.IO.FileStream fs =
						   new System.IO.FileStream(
							   file_name, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					XmlDocument config_doc = new XmlDocument();
					// With no resolver, external DTDs and entities referenced by the file are not
					// fetched while loading.
					config_doc.XmlResolver = null;
					config_doc.Load(fs);
					FillConfig(config_doc);
				}
			}
			catch
			{
				// Ignore any exception
			}
		}	// LoadConfigFile()

		/// <summary>
		/// Public and additive: calling it again appends connections and nodes rather than
		/// replacing them. Every connections element under the root is processed, and within it
		/// only connection elements count; other root-level elements become client-specific nodes.
		/// </summary>
		public void FillConfig(XmlDocument config_doc)
		{
			foreach(XmlNode node in config_doc.DocumentElement.ChildNodes)
			{
				if (node.Name == "connections")
				{
					foreach(XmlNode cn in node.ChildNodes)
					{
						if (cn.Name == "connection")
						{
							CreateConnection(cn);
						}
					}
				}
				else  	// client specific nodes
				{
					// Comments, whitespace and other non-element nodes are dropped rather than
					// stored.
					if (node.NodeType == XmlNodeType.Element)
					{
						m_client_specific_nodes.Add(node);
					}
				}
			}	// foreach(XmlNode node in doc.DocumentElement.ChildNodes)
		}	// FillConfig()

		/// <summary>
		/// Builds one connection. Any exception while reading the attributes, such as a port
		/// XmlConvert cannot parse, abandons only this connection, and the loop in FillConfig goes
		/// on.
		/// </summary>
		private void CreateConnection(XmlNode connection)
		{
			try
			{
				string host = Auxiliary.StringFromXMLAttribute(connection.Attributes["host"]);
				// cId must be in the identifier namespace; an unqualified cId attribute is not
				// found here.
				string cid = Auxiliary.StringFromXMLAttribute(connection.Attributes["cId", RALROVO_ID_NAMESPACE]);
				int port = XmlConvert.ToInt32(Auxiliary.StringFromXMLAttribute(connection.Attributes["port"]));

				ConnectionConfig cc = new ConnectionConfig(host, port, cid);
				foreach(XmlNode n in connection.ChildNodes)
				{
					if (n is XmlElement)
					{
						// Known-namespace elements with an unknown local name are dropped;
						// elements in any other namespace are kept whole for the caller.
						if ( (n.NamespaceURI == RALROVO_TCP_CLIENT_CONFIG_NAMESPACE) ||
							 (n.NamespaceURI == RALROVO_PLATFORM_CONFIG) )
						{
							switch (n.LocalName)
							{
								case "performance":
									cc.SetPerformance(n);
									break;
								case "timeouts":
									cc.SetTimeouts(n);
									break;
								case "credentials":
									cc.SetCredentials(n);
									break;
								case "platform":
									cc.SetPlatform(n);
									break;
								default:
									// ignore
									break;
							}
						}
						else
						{
							cc.AddClientSpecificNode(n);
						}
					}	// if (n is XmlElement)
				}	// foreach(XmlNode n in connection.ChildNodes)

				// The connection is added only after all its children are processed, so a failure
				// part way leaves no half-built entry.
				m_connections.Add(cc);
			}
			catch
			{
				// ignore
			}
		}
		#endregion Read Information from Xml

		#region Helper functions
		/// <summary>
		/// No CID check is made, so a new entry whose CID already exists is shadowed by the earlier
		/// one in the string indexer.
		/// </summary>
		public void AddConnection(ConnectionConfig conn_config)
		{
			m_connections.Add(conn_config);
		}

		/// <summary>
		/// Removes only the first match; when there is no match, Remove receives null and the list
		/// is unchanged.
		/// </summary>
		public void RemoveConnection(String cid)
		{
			ConnectionConfig to_remove = null;
			foreach(ConnectionConfig cc in m_connections)
			{
				if (cc.CID == cid)
				{
					to_remove = cc;
					break;
				}
			}

			m_connections.Remove(to_remove);
		}
		#endregion Helper functions

		#region Send Information to Xml
		
		/// <summary>
		/// Writes no root element; the caller wraps the output so that FillConfig can read it from
		/// DocumentElement. The common event output comes first, then connections with one
		/// connection element per entry.
		/// </summary>
		public void SaveToXML(XmlWriter writer)
		{
			if (writer != null)
			{
				// write client specific
				if (SaveClientCommonSpecificToXml != null)
					SaveClientCommonSpecificToXml.Invoke(writer);

				// write connections
				writer.WriteStartElement("connections");
				foreach(ConnectionConfig cnn in m_connections)
				{
					writer.WriteStartElement("connection");
					// cId goes in the identifier namespace to match the lookup in
					// CreateConnection; host and port are unqualified.
					writer.WriteAttributeString("", "cId", RALROVO_ID_NAMESPACE, cnn.CID);
					writer.WriteAttributeString("host", cnn.Host);
					writer.WriteAttributeString("port", XmlConvert.ToString(cnn.Port));
					
					cnn.SaveToXML(writer);
					
					writer.WriteEndElement();
				}
				writer.WriteEndElement(); // connections
			}
		}	// SaveToXML
		#endregion Send Information to Xml
	}
}
