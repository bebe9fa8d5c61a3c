/*
 * Two ways to draw a series: as bars or as a line.
 */
namespace RALROVO.Graphs.EvsaLia.TemplateDataModel {
	public enum VisualizationType {
		Bar,
		Line
	}
}
