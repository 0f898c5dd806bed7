// Stand-in for ArcGIS Engine: the CheckGeometry geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.DataManagementTools
{
    public class CheckGeometry : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_features { get; set; }
        public object out_table { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunCheckGeometry(this); }
    }
}
