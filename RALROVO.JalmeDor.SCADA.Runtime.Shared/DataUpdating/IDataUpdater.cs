using System;
using System.Xml;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.DataUpdating
{
	/// <summary>
	/// Notified about communication error (not taken in account in this version).
	/// </summary>
	public delegate void CommunicationErrorDelegate( IDataUpdatingDriver driver, UpdaterItem variable_item );

	/// <summary>
	/// Notified about specific variable was updated - now this function is not used.
	/// </summary>
	public delegate void VariableUpdatedDelegate( CommunicationVariable comm_variable );

	/// <summary>
	/// Generic data updater interface. Source: SCADA runtime.
	/// </summary>
	public interface IDataUpdater
	{
		/// <summary>
		/// Items registered in this particular updater.
		/// </summary>
		UpdaterItemsList RegisteredItems
		{
			// Items are added by RegisterItem and cleared by Reset.
			get;
		}

		/// <summary>
		/// Function called before the updating starts. This includes evaluation - that's why, when HW starts to send evaluation data, 
		/// evaluation is not called until this function is called. This function is called before the starting thread created.
		/// Client drivers use this function to connect to the HW.
		/// </summary>
		void BeforeStartUpdating();

		/// <summary>
		/// Starts the updating of the registered items.
		/// </summary>
		void StartUpdating();

		/// <summary>
		/// This function is called when all updaters are started.
		/// </summary>
		void AllUpdatersStarted();

		/// <summary>
		/// Stop the updating and don't wait for its full stop.
		/// </summary>
		void StopUpdating();

		/// <summary>
		/// This function is called when all updaters are stopped.
		/// </summary>
		void AllUpdatersStopped();

		/// <summary>
		/// Resets the updater. This action clears all registered items.
		/// </summary>
		void Reset();

		/// <summary>
		/// Registers single item to be handled by the updating driver.
		/// </summary>
		/// <param name="item">Updater item to be handles by this updater.</param>
		void RegisterItem( UpdaterItem item );
	
		/// <summary>
		/// Sets the high priority HW updating for the specified variables.
		/// </summary>
		void SetHwPriorityUpdate( Guid[] variableGuids, TimeSpan priorityUpdatePeriod );
	}

	/// <summary>
	/// Description of the driver relation to the reported values.
	/// </summary>
	public enum ItemRelation
	{
		/// <summary>
		/// Variables are located within the same device - for example for a serial protocol, this means that all variables have the same address.
		/// </summary>
		SameDevice = 0
	}

	/// <summary>
	/// Generic data updating driver interface.
	/// </summary>
	public interface IDataUpdatingDriver
	{
		/// <summary>
		/// Driver identification.
		/// </summary>
		Guid DriverGuid
		{
			get;
		}

		/// <summary>
		/// Driver description.
		/// </summary>
		string DriverDescription
		{
			get;
		}

		/// <summary>
		/// Checks whether the driver supports the communication channel.
		/// </summary>
		/// <param name="channel_type_guid">Communication channel GUID.</param>
		/// <returns>True if driver supports the channel, false otherwise.</returns>
		bool SupportsChannel( Guid channel_type_guid );

		/// <summary>
		/// Communication channel this the driver is to be pplied to (can be NULL). Channel's type is specified by the driver description file.
		/// Source: SCADA runtime.
        /// </summary>
		Channels.IDataUpdateChannel AssociatedChannel
		{
			get;
            set;
		}


		/// <summary>
		/// Driver parameters - updating driver settings specific for driver type and so on.
		/// </summary>
		IDriverParameters DriverParameters
		{
			get;
			set;
		}

		/// <summary>
		/// Raised when some communication error has occurred.
		/// </summary>
		event CommunicationErrorDelegate OnCommunicationError;
		
		/// <summary>
		/// This function is called before the first updater thread is launched.
		/// </summary>
		/// <param name="init_data">Driver initialization data.</param>
		void InitDriver( IDriverInitializationData init_data );

		/// <summary>
		/// Stops the driver. This function is called before the last updater is stopped. It is possible to handle driver specific actions here.
		/// Note: Do not wait in this function until some thread is stopped.
		/// </summary>
		void StopDriver();

		/// <summary>
		/// Notifies this driver, that the specified items will be handled by it.
		/// </summary>
		/// <param name="items_list">List of items which belong to this driver.</param>
		void RegisterData( UpdaterItemsList items_list );

		/// <summary>
		/// Return all items which are related to the specified item.
		/// </summary>
		/// <param name="item">Item to search for.</param>
		/// <param name="relation">Relation description (driver dependent).</param>
		/// <returns>Related items.</returns>
		UpdaterItem[] GetRelatedItems( UpdaterItem item, ItemRelation relation );

		/// <summary>
		/// Driver or system dependent function the driver user function.
		/// </summary>
		/// <param name="in_params">In parameters.</param>
		/// <param name="out_params">Out parameters.</param>
		void SpecialFunction( ISpecialFunctionInParameters in_params, out ISpecialFunctionOutParameters out_params );

		/// <summary>
		/// Creates communication parameters based on the item contents and stores the resulting communication parameters to the item.
		/// </summary>
		/// <param name="variable">Variable object where the communication parameters should be created in.</param>
		void CreateCommunicationParameters( CommunicationVariable variable );
		
		/// <summary>
		/// Loads communication parameters from XML stream.
		/// </summary>
		/// <param name="variable">Variable object where the communication parameters should be stored in.</param>
		/// <param name="comm_params_reader">XML stream reader.</param>
		void LoadCommunicationParametersFromXML( CommunicationVariable variable, XmlReader comm_params_reader );

		/// <summary>
		/// Loads driver data from the istream.
		/// </summary>
		/// <param name="reader">Instance input stream.</param>
		void LoadFromXML( XmlReader reader );

		/// <summary>
		/// Saves this custumizable object instance data to the ostream.
		/// </summary>
		/// <param name="writer">Instance output stream.</param>
		void SaveToXML( XmlWriter writer );

	}

	/// <summary>
	/// Generic client updater interface.
	/// </summary>
	public interface IClientUpdater : IDataUpdater
	{
		/// <summary>
		/// Driver this updater connected to.
		/// </summary>
		IClientUpdatesDriver Driver
		{
			get;
		}

	}

	/// <summary>
	/// Client updates driver interface.
	/// </summary>
	public interface IClientUpdatesDriver : IDataUpdatingDriver
	{
		/// <summary>
		/// Writes item update from the HW to runtime.
		/// </summary>
		/// <param name="item_to_write">Item to be written to the HW.</param>
		/// <returns>True if data write is a success, false if the item must be written again later.</returns>
		bool WriteItem( UpdaterItem item_to_write );

		/// <summary>
		/// Data read from the HW. Item is then read by the runtime.
		/// </summary>
		/// <param name="item_to_update">Item to be updated by this too.</param>
		void UpdateItem( UpdaterItem item_to_update );
	}
}
