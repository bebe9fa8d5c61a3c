using System;
using System.ComponentModel;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.DataUpdating;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Drivers
{
	/// <summary>
	/// Driver editor plugin interface.
	/// </summary>
	public interface IDriverEditor
	{
		/// <summary>
		/// Editor plugin unique identification.
		/// </summary>
		Guid EditorGUID
		{
			get;
		}

		/// <summary>
		/// Allows the drivers editor to set communication parameters specifically for the specified driver.
		/// </summary>
		/// <param name="comm_params">Current communication parameters applied to the item.</param>
		/// <param name="channel">Communication channel.</param>
		/// <param name="driver">Updating driver.</param>
		/// <returns>True if the update was a success, false otherwise.</returns>
		bool SetCommunicationParameters( CommunicationVariable comm_params, IDataUpdateChannel channel, IDataUpdatingDriver driver );

		/// <summary>
		/// Evaluates if the driver has parameters to set - if it requires the "Driver parameters" button click event to be answered.
		/// </summary>
		bool HasDriverParameters
		{
			get;
		}
		/// <summary>
		/// Allows the driver plugin to manipulate with driver parameters. Before this function is called, the dialog containing this plugin sends the InitDriver message  to the driver.
		/// After this function is called, the AssociatedChannel property of the driver is used to call the SetWorkingParameters function of communication channel.
		/// </summary>
		/// <param name="driver">Driver to be modified with the driver editor plugin.</param>
		/// <param name="channel">Associated communication channel.</param>
		/// <param name="evaluation">Evaluation engine instance.</param>
		void SetDriverParameter( IDataUpdatingDriver driver, IDataUpdateChannel channel, object evaluation );
	}
}
