using System;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	/// <summary>
	/// Access properties for communication variable. As the variables read data from the HW, they provide only read access, as the variables providing output to HW are provifing only write access and the HW readback variable (i.e. for checking the limits writing) has both the read/write access.
	/// </summary>
	[FlagsAttribute]
	public enum ValueAccess
	{
		/// <summary>
		/// No access allowed.
		/// </summary>
		None = 0x0000,
		/// <summary>
		/// Read access allowed.
		/// </summary>
		Read = 0x0001,
		/// <summary>
		/// Write access allowed.
		/// </summary>
		Write = 0x0002
	}

	/// <summary>
    /// Value source used by runtime software to identify how the value has been changed.
	/// </summary>
	public enum ValueSource
	{
		/// <summary>
		/// Data are provided by the periodical update cycle.
		/// </summary>
		ContinuousUpdates,
		/// <summary>
		/// Data are provided by runtime user interface.
		/// </summary>
		Manual,
		/// <summary>
		/// Data are provided by messaging subsystem.
		/// </summary>
		Messaging
	}

	/// <summary>
    /// Value quality used by runtime software to identify how the value has been changed.
	/// </summary>
	[FlagsAttribute]
	public enum ValueQuality
	{
		/// <summary>
		/// Value is in unknown state.
		/// </summary>
		Unknown      = 0x0000,
		/// <summary>
		/// Value can be used.
		/// </summary>
		Good         = 0x0001,    
		/// <summary>
		/// Value is bad and should not be used.
		/// </summary>
		Bad          = 0x0002,    
		/// <summary>
		/// Variable has been changed by the user interface.
		/// </summary>
		Manual       = 0x0004,
		/// <summary>
		/// Values are remnants of a communication error.
		/// </summary>
		LastKnown    = 0x0010,  
		/// <summary>
		/// Values indicate a communication failure has occurred (communication doesn't have to be for this exact variable).
		/// </summary>
		CommError    = 0x0020
	}


	// value settings and transformations

    /// <summary>
    /// Value selection - input value or output value.
    /// </summary>
	public enum ValueSelection
	{
		/// <summary>
		/// Value sent to runtime from the HW (after using its GetXXX methods).
		/// </summary>
		Input,
		/// <summary>
		/// Value sent to HW from the runtime (after using its SetXXX methods).
		/// </summary>
		Output
	}

    /// <summary>
    /// Value transformation - none, direct or reverse for boolean variables.
    /// </summary>
	public enum ValueTransformation
	{
		/// <summary>
		/// Value is not transformed.
		/// </summary>
		None,
		/// <summary>
		/// Direct value - boolean value is not changed.
		/// </summary>
		Direct,
		/// <summary>
		/// Reverse value - boolean value is reverted on reading/writing.
		/// </summary>
		Reverse
	}


    
	/// <summary>
	/// Data type of the communication variable.
	/// </summary>
	public enum CommunicationDataTypeType
	{
		/// <summary>
		/// Buildin data type - bool, byte, int, etc.
		/// </summary>
		BuiltIn,
		/// <summary>
		/// Array data type.
		/// </summary>
		Array
	}

	/// <summary>
	/// Type of the object to be blocked.
	/// </summary>
	[Flags]
	public enum CommunicationBlockStatus
	{
		/// <summary>
		/// No object is lock.
		/// </summary>
		None = 0,
		/// <summary>
		/// Read object locked.
		/// </summary>
		ReadBlock = 0x0001,
		/// <summary>
		/// Write object locked.
		/// </summary>
		WriteBlock = 0x0002
	}
	
	/// <summary>
	/// Notified about value read from the driver to the CommunicationVariable class.
	/// </summary>
	public delegate void ValueReadFromChannelDelegate( CommunicationVariable comm_variable );

	/// <summary>
	/// Notified about value written to the channel from the driver to the CommunicationVariable class.
	/// </summary>
	public delegate void ValueWrittenToChannelDelegate( CommunicationVariable comm_variable );

	/// <summary>
	/// Notified about input and/or output of the variable has been changed.
	/// </summary>
	public delegate void ValueSetDelegate( CommunicationVariable comm_variable, ValueSelection value_type );
}
