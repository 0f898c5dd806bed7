// Stand-in for ArcGIS Engine: the Merge geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.DataManagementTools
{
    public class Merge : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object inputs { get; set; }
        public object output { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunMerge(this); }
    }
}
