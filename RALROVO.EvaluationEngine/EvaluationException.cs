using System;

namespace RALROVO.EvaluationEngine
{
	/// <summary>
	/// Exception class used for evaluation.
	/// </summary>
	public class EvaluationException : ApplicationException
	{
		/// <summary>
		/// Construct exception having message inside.
		/// </summary>
		/// <param name="message">Exception message.</param>
		public EvaluationException(string message) : base(message) { }
	}
}
