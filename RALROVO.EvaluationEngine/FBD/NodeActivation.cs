/*
 * Holds activation parameters as a public array field, kept as the reference passed in.
 */
namespace RALROVO.EvaluationEngine.FBD
{
	public class NodeActivation
	{
		public object[] Parameters;

		public NodeActivation(object[] parameters)
		{
			Parameters = parameters;
		}
	}
}
