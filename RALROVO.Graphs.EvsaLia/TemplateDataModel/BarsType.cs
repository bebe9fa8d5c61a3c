/*
 * Ways to arrange bars; GraphSettings starts every new instance at Group.
 */
namespace RALROVO.Graphs.EvsaLia.TemplateDataModel {
	public enum BarsType {
		Group,
		Above,
		Behind
	}
}
