/*
 * Discovers driver plug-in types in a DLL folder and serves them by their class GUID. The
 * constructor registers, in a Hashtable, each type whose static DriverGUID value is a Guid,
 * keeping one prototype instance per type. CreateDriverInstance later builds a fresh driver of a
 * registered type and binds it to the channel passed in.
 */
using System;
using System.Collections;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Plugins;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.DataUpdating;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Drivers
{
	public class DriversManager: IEnumerable
	{
		public class DriverInfo
		{
			public Type DriverType;
			public Guid GUID;
			public IDataUpdatingDriver FactoryInstance;
		}

		private string m_dll_path;
		/// <summary>
		/// Maps a driver class Guid to its DriverInfo; enumeration yields DictionaryEntry pairs of
		/// these in no defined order.
		/// </summary>
		private Hashtable m_drivers;

		public DriversManager(string dll_path)
		{
			m_drivers = new Hashtable();

			m_dll_path = dll_path;

			PluginAssemblyInfo[] plugins = Plugins.Plugins.LoadTypesImplementingTypes( typeof(IDataUpdatingDriver), m_dll_path, "*.dll" );

			//add plugins to the list
			foreach( PluginAssemblyInfo pl in plugins )
			{
				Type driver_type = pl.ImplementingType;

				object guid = Plugins.Plugins.InvokeStaticFieldMember( driver_type, "DriverGUID");
				
				// Types whose DriverGUID is not a Guid are skipped; a second type with an already
				// registered Guid makes Hashtable.Add throw and ends construction.
				if(guid!=null && guid.GetType()==typeof(Guid))
				{
					DriverInfo driver_info = new DriverInfo();
					driver_info.GUID = (Guid)guid;
					driver_info.DriverType = driver_type;
					driver_info.FactoryInstance = Activator.CreateInstance(driver_type) as IDataUpdatingDriver;

					m_drivers.Add(driver_info.GUID, driver_info);
				}
			}
		}
		private DriverInfo GetDriverInfo(Guid driver_guid)
		{
			if( m_drivers.Contains( driver_guid ) )
				return (DriverInfo)m_drivers[ driver_guid ];
			else
				return null;
		}
		//creates instances of devices with guids
		public IDataUpdatingDriver CreateDriverInstance(Guid driver_guid, IDataUpdateChannel update_channel)
		{
			// Each call creates a new driver of the registered type and sets its AssociatedChannel
			// to the given channel; an unknown class Guid returns null.
			DriverInfo information = GetDriverInfo(driver_guid);
			if( information != null )
			{
				IDataUpdatingDriver driver_instance = null;
				driver_instance = Activator.CreateInstance(information.DriverType) as IDataUpdatingDriver;
				if(driver_instance != null)
				{
					driver_instance.AssociatedChannel = update_channel;
				}
				return driver_instance;
			}
			else
				return null;
		}

		//is allowable, because we don't change those objects: is it...
		public IDataUpdatingDriver GetFactoryInstance(Guid guid)
		{
			// Returns the shared prototype created at construction, not a new object; an unknown
			// Guid returns null.
			if(m_drivers.Contains(guid))
				return (m_drivers[guid] as DriverInfo).FactoryInstance;
			else
				return null;
		}
	
		public IEnumerator GetEnumerator()
		{
			return m_drivers.GetEnumerator();
		}
	}
}
