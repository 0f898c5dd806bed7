// Stand-in for ArcGIS Engine: the QuickExport geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.DataInteroperabilityTools
{
    public class QuickExport : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object Input { get; set; }
        public object Output { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunQuickExport(this); }
    }
}
