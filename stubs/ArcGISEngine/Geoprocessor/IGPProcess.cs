// Stand-in for ArcGIS Engine: IGPProcess, the interface every geoprocessing tool object implements.
namespace ESRI.ArcGIS.Geoprocessor
{
    public interface IGPProcess
    {
    }
}
