// Stand-in for ArcGIS Engine: ADF base class for custom layers (src/ only names the type).
namespace ESRI.ArcGIS.ADF.BaseClasses
{
    public abstract class BaseCustomLayer
    {
    }
}
