namespace RALROVO.Graphs.EvsaLia.TemplateDataModel
{
    /// <summary>
    /// How a data point is drawn in the chart: a Line or a Bar.
    /// </summary>
    public interface IDataVisualization
    {
    }
}
