/*
 * Two ways a value can be taken: current or accumulated.
 */
namespace RALROVO.Graphs.EvsaLia.TemplateDataModel {
	public enum ValueInterpretation {
		Current,
		Accumulated
	}
}
