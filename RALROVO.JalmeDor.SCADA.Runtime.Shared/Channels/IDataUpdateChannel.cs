using System;
using System.Collections;
using System.Xml;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels
{
	/// <summary>
	/// Channel where the update channel has been connected.
	/// </summary>
	public delegate void ConnectDelegate( IDataUpdateChannel channel );

	/// <summary>
	/// Data transmitted between the channel and the external world.
	/// </summary>
	public delegate void DataTransmittedDelegate( TransmittedDataDescription dataDescription );

	/// <summary>
	/// Channel from where the update channel has been disconnected.
	/// </summary>
	public delegate void DisconnectDelegate( IDataUpdateChannel channel );

	
	/// <summary>
	/// Channel and error message informations.
	/// </summary>
	public delegate void ErrorDelegate( IDataUpdateChannel channel, Exception exception );

	/// <summary>
	/// Type of host system.
	/// </summary>
	public enum HostType
	{
        /// <summary>
		/// Runtime software host type.
		/// </summary>
		Runtime,
		/// <summary>
		/// Development software host type.
		/// </summary>
		Development
	}

	/// <summary>
	/// Channel editor interface.
	/// </summary>
	public interface IChannelEditor
	{
		/// <summary>
		/// Channel type GUID.
		/// </summary>
		Guid ChannelGUID
		{
			get;		
		}

		/// <summary>
		/// Sets the channel parameters.
		/// </summary>
		/// <param name="channel">Communication channel instance.</param>
		void SetParameters( IDataUpdateChannel channel );
	}

	/// <summary>
	/// Generic data updating channel interface.
	/// </summary>
	public interface IDataUpdateChannel
	{
		/// <summary>
		/// Open parameters accessor property. Contains settings for the communication channel, such as the serial port needed to be opened. Settings are provided by the channel plugin.
		/// </summary>
		IUpdateChannelOpenParameters OpenParameters
		{
			get;
			set;
		}

		/// <summary>
		/// Channel settings accessor property. Contains settings for the communication channel openning types, which needs to be provided by the editor plugin.
		/// </summary>
		IUpdateChannelSetParameters ChannelParameters
		{
			get;
			set;
		}

		/// <summary>
		/// List of all channels GUIDs, that the driver using the channel use. This list is needed to be provided by the data updating driver using the channel.
		/// </summary>
		Hashtable ChannelDependentGuids
		{
			get;
		}

		/// <summary>
		/// Occurs when the channel connects to external media (i.e. serial port).
		/// </summary>
		event ConnectDelegate OnConnect;
		
		/// <summary>
		/// Occurs when the channel disconnects from the external media (i.e. serial port).
		/// </summary>
		event DisconnectDelegate OnDisconnect;
		
		/// <summary>
		/// Occurs when the channel detects the error that should be reported to the exception handler in the data updating driver.
		/// </summary>
		event ErrorDelegate OnError;

		/// <summary>
		/// Occurs when any data are transmitted between channel and external world.
		/// </summary>
		event DataTransmittedDelegate OnDataTransmitted;
		
		/// <summary>
		/// Allows channel to notify observers that data transmission has occurred.
		/// </summary>
		/// <param name="dataDescription">Data description transmitted from/to external world.</param>
		void LaunchDataTransmissionEvent( TransmittedDataDescription dataDescription );

		/// <summary>
		/// Host type.
		/// </summary>
		HostType Host
		{
			get;
			set;
		}

		/// <summary>
		/// Opens the comunication channel. This method should **not** start the underlying driver functionality.
		/// </summary>
		void Open();

		/// <summary>
		/// Closes the comunication channel. This method should **not** stop the underlying driver functionality.
		/// </summary>
		void Close();

		/// <summary>
		/// Instance GUID (e.g. one ethernet channel).
		/// </summary>
		Guid InstanceGUID
		{
			get;
			set;
		}
		
		/// <summary>
		/// Instance Name (e.g. TCP/IP/etc. channel).
		/// </summary>
		string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Channel description (i.e. TCP/IP/etc. channel).
		/// </summary>
		string Description
		{
			get;
		}

		/// <summary>
		/// Channel type GUID.
		/// </summary>
		Guid ChannelGuid
		{
			get;
		}

		/// <summary>
		/// Indicates whether the channel is opened and ready to transmit data.
		/// </summary>
		bool Opened
		{
			get;
		}

		/// <summary>
		/// Clears input buffer (only if channel supports this functionality - it doesn't make any sense for the Ethernet channel i.e.).
		/// </summary>
		void ClearInput();

		/// <summary>
		/// Generic IO control method.
		/// </summary>
		/// <param name="requestCode">Control code.</param>
		/// <param name="value">Value to be passed with the control code.</param>
		void IoControl( int requestCode, int value );

		/// <summary>
		/// Retrieves data from specified XML data stream.
		/// </summary>
		/// <param name="channel_params_reader">XML reader containing the elements to be read.</param>
		void LoadFromXML( XmlReader channel_params_reader );

		/// <summary>
		/// Saves data to the specified XML stream writer.
		/// </summary>
		/// <param name="writer">XML writer where data should be stored to.</param>
		void SaveToXML( XmlWriter writer );

		/// <summary>
		/// Port monitoring status. On: data passing through the port are logged as a comments.
		/// </summary>
		bool PortMonitorActive
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Direction of the data being transmitted through the cominucation channel.
	/// </summary>
	public enum TransmittedDataDirection
	{
		/// <summary>
		/// Read - transmit from external world to runtime.
		/// </summary>
		Read,
		/// <summary>
		/// Write - transmit from runtime to the external world.
		/// </summary>
		Write,
		/// <summary>
		/// Just message passing - i.e. ADAM error report.
		/// </summary>
		JustComment
	}
}
