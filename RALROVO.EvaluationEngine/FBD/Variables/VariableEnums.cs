using System;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	/// <summary>
	/// Action performed on the function node.
	/// </summary>
	public delegate void NodeActionDelegate(FunctionNode node);

	/// <summary>
	/// Type of the system variable.
	/// </summary>
	public enum SystemVariableType
	{
		/// <summary>
		/// Not a system variable.
		/// </summary>
		None,
		/// <summary>
		/// Software system variable.
		/// </summary>
		SW,
		/// <summary>
		/// HW communication error variable.
		/// </summary>
		HWCommError,
		/// <summary>
		/// HW dependent variable.
		/// </summary>
		HWDependent
	}

	/// <summary>
	/// Action performed on the variable item.
	/// </summary>
	public delegate void VariableActionDelegate(VariableItem item);

	/// <summary>
	/// Result of the variables comparison.
	/// </summary>
	[Flags]
	public enum VariableComparison
	{
		/// <summary>
		/// Comparison is not valid.
		/// </summary>
		NotValid = 0,
		/// <summary>
		/// Value is less.
		/// </summary>
		ValueLess = 1,
		/// <summary>
		/// Value is equal.
		/// </summary>
		ValueEqual = 2,
		/// <summary>
		/// Value is greater.
		/// </summary>
		ValueGreater = 4,
		/// <summary>
		/// Update is older.
		/// </summary>
		UpdateOlder = 8,
		/// <summary>
		/// Update is the same.
		/// </summary>
		UpdateSame = 16,
		/// <summary>
		/// Update is newer.
		/// </summary>
		UpdateNewer = 32
	}

	/// <summary>
	/// Origin of the variable.
	/// </summary>
	public enum VariableOrigin
	{
		/// <summary>
		/// Software variable.
		/// </summary>
		SW,
		/// <summary>
		/// HW variable.
		/// </summary>
		HW,
		/// <summary>
		/// Default value of the input.
		/// </summary>
		InputDefault,
		/// <summary>
		/// Default value of the parameter.
		/// </summary>
		ParameterDefault,
		/// <summary>
		/// Manual value of the output.
		/// </summary>
		OutputManualValue,
		/// <summary>
		/// Automatic value of the output.
		/// </summary>
		OutputAutomaticValue,
		/// <summary>
		/// Output mode.
		/// </summary>
		OutputMode,
		/// <summary>
		/// HW block control.
		/// </summary>
		HWBlockControl
	}

	/// <summary>
	/// Notified about the variable value change.
	/// </summary>
	public delegate void VariableValueChangedDelegate(IVariable variable);

	/// <summary>
	/// Writing state of the variable.
	/// </summary>
	public enum WritingState
	{
		/// <summary>
		/// No writing pending.
		/// </summary>
		None,
		/// <summary>
		/// Waiting for read.
		/// </summary>
		WaitingForRead,
		/// <summary>
		/// Waiting for write.
		/// </summary>
		WaitingForWrite
	}
}
