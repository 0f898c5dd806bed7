// Stand-in for ArcGIS Engine: the result of a geoprocessing run (status, messages, outputs).
namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGeoProcessorResult
    {
        esriJobStatus Status { get; }
        int MessageCount { get; }
        string GetMessage(int index);
        string GetMessages(int severity);
        object GetOutput(int index);
    }

    public interface IGeoProcessorResult2 : IGeoProcessorResult
    {
    }
}
