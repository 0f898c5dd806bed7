// Stand-in for ArcGIS Engine: base of every stand-in tool; Geoprocessor.Execute dispatches on the tool's type through Run.
namespace ESRI.ArcGIS.Geoprocessor
{
    public abstract class GPToolBase : IGPProcess
    {
        internal abstract void Run(GPToolRun run);
    }
}
