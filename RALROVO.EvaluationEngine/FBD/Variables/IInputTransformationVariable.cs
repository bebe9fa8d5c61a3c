using System;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	/// <summary>
	/// Marks a variable that transforms the value of another variable on an input (such as a negator),
	/// so the input accepts it whatever the source type is.
	/// </summary>
	public interface IInputTransformationVariable
	{
	}
}
