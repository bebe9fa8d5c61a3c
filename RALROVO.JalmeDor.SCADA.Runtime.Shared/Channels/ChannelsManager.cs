/*
 * Discovers channel plug-in types in a folder of DLLs and serves them by their class GUID. The
 * constructor scans the folder once, reads each type's static ChannelGUID value and stores a
 * ChannelInfo keyed by that Guid in a Hashtable. Lookups, instance creation and enumeration then
 * only read that table; nothing adds or removes entries after construction.
 */
using System;
using System.Collections;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Plugins;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels
{
	public class ChannelsManager: IEnumerable
	{
		public class ChannelInfo
		{
			public Type ChannelType;
			public Guid GUID;
			public IDataUpdateChannel FactoryInstance;
		}

		private string m_dll_path;
		/// <summary>
		/// Maps a channel class Guid to its ChannelInfo; enumerating the manager yields
		/// DictionaryEntry pairs of these in no defined order.
		/// </summary>
		private Hashtable m_channels;

		public ChannelsManager(string dll_path)
		{
			m_channels = new Hashtable();

			m_dll_path = dll_path;

			PluginAssemblyInfo[] plugins = Plugins.Plugins.LoadTypesImplementingTypes(typeof(IDataUpdateChannel), m_dll_path, "*.dll");

			//add plugins to the list
			foreach(PluginAssemblyInfo pl in plugins)
			{
				Type channel_type = pl.ImplementingType;

				object guid = Plugins.Plugins.InvokeStaticFieldMember(channel_type,"ChannelGUID");
				
				// Types whose ChannelGUID is not a Guid are skipped; a second type with an already
				// registered Guid makes Hashtable.Add throw and ends construction.
				if(guid!=null && guid.GetType()==typeof(Guid))
				{
					ChannelInfo channel_info = new ChannelInfo();
					channel_info.GUID = (Guid)guid;
					channel_info.ChannelType = channel_type;
					// One prototype per type, built with the parameterless constructor and handed
					// out unchanged by GetFactoryInstance.
					channel_info.FactoryInstance = Activator.CreateInstance(channel_type) as IDataUpdateChannel;

					m_channels.Add(channel_info.GUID, channel_info);
				}
			}
		}
		
		private ChannelInfo GetChannelInfo(Guid channel_guid)
		{
			if( m_channels.Contains(channel_guid) )
				return (ChannelInfo)m_channels[channel_guid];
			else
				return null;
		}

		//creates instances of devices with guids
		public IDataUpdateChannel CreateChannelInstance(Guid channel_guid, string channel_name, Guid channel_instance_guid)
		{
			// Each call builds a fresh object of the registered type and stamps it with the given
			// name and instance Guid; an unknown class Guid returns null.
			ChannelInfo information = GetChannelInfo(channel_guid);
			if(information != null)
			{
				IDataUpdateChannel channel_instance = null;
				channel_instance = Activator.CreateInstance(information.ChannelType) as IDataUpdateChannel;
				if(channel_instance != null)
				{
					channel_instance.Name = channel_name;
					channel_instance.InstanceGUID = channel_instance_guid;
				}
				return channel_instance;
			}
			else
				return null;
		}

		//is ok, because the object shouldn't be changed ever...
		public IDataUpdateChannel GetFactoryInstance(Guid guid)
		{
			if(m_channels.Contains(guid))
				return (m_channels[guid] as ChannelInfo).FactoryInstance;
			else
				return null;
		}
	
		public IEnumerator GetEnumerator()
		{
			return m_channels.GetEnumerator();
		}
	}
}
