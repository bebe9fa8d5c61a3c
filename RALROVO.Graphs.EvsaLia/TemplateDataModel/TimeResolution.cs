/*
 * Time steps numbered 11 to 16, rising from Year to Minute; GraphSettings starts new instances at
 * Year.
 */
namespace RALROVO.Graphs.EvsaLia.TemplateDataModel {
	public enum TimeResolution {
		Year = 11,
		Month = 12,
		Week = 13,
		Day = 14,
		Hour = 15,
		Minute = 16
	}
}
