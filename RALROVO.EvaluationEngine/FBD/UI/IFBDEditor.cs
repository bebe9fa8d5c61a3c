using System;
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.UI
{
	/// <summary>
	/// Extended parameters passed to the custom editor dialog.
	/// </summary>
	public struct CustomEditorExtendedParams
	{
		/// <summary>
		/// Indicates whether the evaluation is running.
		/// </summary>
		public bool Running;
		/// <summary>
		/// Evaluation engine.
		/// </summary>
		public Evaluation Eval;
		/// <summary>
		/// Function used to set the variable value.
		/// </summary>
		public SetVariableValueDelegate SetValue;
		/// <summary>
		/// Description of the edited node.
		/// </summary>
		public FBDDescription NodeDescription;
	}

	/// <summary>
	/// Function block editor interface.
	/// </summary>
	public interface IFBDEditor
	{
		/// <summary>
		/// Draws the function box into the bitmap.
		/// </summary>
		/// <param name="bitmap">Bitmap to draw into.</param>
		/// <param name="box">Function box to draw.</param>
		void DrawBox(object bitmap, FunctionNode box);

		/// <summary>
		/// Gets the small image of the function box.
		/// </summary>
		/// <param name="box">Function box.</param>
		/// <returns>Small image.</returns>
		object GetSmallImage(FunctionNode box);

		/// <summary>
		/// Gets the image of the group.
		/// </summary>
		/// <param name="name">Group name.</param>
		/// <returns>Group image.</returns>
		object GetGroupImage(string name);

		/// <summary>
		/// Gets the description of the terminal.
		/// </summary>
		/// <param name="box">Function box.</param>
		/// <param name="terminal_name">Terminal name.</param>
		/// <returns>Terminal description.</returns>
		string GetTerminalDescription(FunctionNode box, string terminal_name);

		/// <summary>
		/// Creates the custom dialog of the function box.
		/// </summary>
		/// <param name="box">Function box.</param>
		/// <param name="extended_params">Extended parameters.</param>
		/// <returns>Created dialog.</returns>
		IDisposable CustomDialog(FunctionNode box, CustomEditorExtendedParams extended_params);
	}

	/// <summary>
	/// Access to the function block editors.
	/// </summary>
	public interface IFBDEditorAccess
	{
		/// <summary>
		/// Types of the function boxes the editors are implemented for.
		/// </summary>
		Type[] ImplementedTypes
		{
			get;
		}

		/// <summary>
		/// Gets the editor for the function box type.
		/// </summary>
		/// <param name="box_type">Function box type.</param>
		/// <returns>Function block editor.</returns>
		IFBDEditor GetEditor(Type box_type);
	}

	/// <summary>
	/// Sets the value of the engine variable.
	/// </summary>
	public delegate void SetVariableValueDelegate(IVariable engine_variable, object val, bool force_local_change);
}
