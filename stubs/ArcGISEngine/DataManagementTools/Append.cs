// Stand-in for ArcGIS Engine: the Append geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.DataManagementTools
{
    public class Append : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object inputs { get; set; }
        public object output { get; set; }
        public object target { get; set; }
        public object schema_type { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunAppend(this); }
    }
}
