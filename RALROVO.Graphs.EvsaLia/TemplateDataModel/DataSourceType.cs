/*
 * Three named kinds of data source; their order of declaration gives them the numeric values 0 to
 * 2.
 */
namespace RALROVO.Graphs.EvsaLia.TemplateDataModel {
    public enum DataSourceType {
        JalmeDorDb,
        JalmeDorDbRT,
        JalmeDorFile
	}
}
