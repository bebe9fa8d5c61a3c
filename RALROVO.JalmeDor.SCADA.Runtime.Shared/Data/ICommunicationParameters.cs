using System;
using System.Xml;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	/// <summary>
	/// Communication parameters interface.
	/// </summary>
	public interface ICommunicationParameters
	{
		/// <summary>
		/// The GUID of the driver this interface is created for.
		/// </summary>
		Guid DriverGuid
		{
			// Parameters are tied to one driver by its GUID; clones keep that same driver.
			get;
		}

		/// <summary>
		/// Returns addresses (read and write) used for communication in a readable format.
		/// </summary>
		/// <param name="read_address">Address used to read data.</param>
		/// <param name="write_address">Address used to write data.</param>
		[Obsolete]
		void GetAddressStrings( out string read_address, out string write_address );

		/// <summary>
		/// Returns read address used for receiving data in a readable format.
		/// </summary>
		string ReadAddressString
		{
			get;
		}

		/// <summary>
		/// Returns write address used for sending data in a readable format.
		/// </summary>
		string WriteAddressString
		{
			get;
		}

		/// <summary>
		/// Saves the parameters into the specified XML stream.
		/// </summary>
		/// <param name="text_writer">XML writer used to write the data.</param>
		void SaveCommunicationParametersToXML( XmlWriter text_writer );
		
		/// <summary>
		/// Loads the settings from specified XMl stream.
		/// </summary>
		/// <param name="comm_params_reader">XML reader from where the data should be read.</param>
		void LoadCommunicationParametersFromXML( XmlReader comm_params_reader );

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>Cloned communication parameters.</returns>
		ICommunicationParameters CloneCommunicationParameters();
		
		/// <summary>
		/// Returns the description of the known parameters - such as data type, arrays, etc. Used aby the compiler.
		/// </summary>
		CommunicationDataTypeDescription GetTypeDescription();
	}
}
