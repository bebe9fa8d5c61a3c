/*
 * Defines an application exception for evaluation errors that carries only a message text.
 */
using System;

namespace RALROVO.EvaluationEngine
{
	public class EvaluationException : ApplicationException
	{
		public EvaluationException(string message) :
			base (message)
		{
		}
	}
}
