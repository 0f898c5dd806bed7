// Stand-in for ArcGIS Engine: SystemUI command and tool interfaces.
namespace ESRI.ArcGIS.SystemUI
{
    public interface ITool
    {
    }
}
