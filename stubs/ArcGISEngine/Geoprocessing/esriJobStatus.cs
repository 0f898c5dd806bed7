// Stand-in for ArcGIS Engine: geoprocessing job status.
namespace ESRI.ArcGIS.Geoprocessing
{
    /// <summary>
    /// This has only four of the statuses ArcGIS defines, and their numbers differ from ArcGIS's,
    /// so compare by name.
    /// </summary>
    public enum esriJobStatus
    {
        esriJobNew,
        esriJobExecuting,
        esriJobSucceeded,
        esriJobFailed
    }
}
