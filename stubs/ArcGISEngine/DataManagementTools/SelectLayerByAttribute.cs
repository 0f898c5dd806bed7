// Stand-in for ArcGIS Engine: the Select Layer By Attribute tool (parameters as src/ sets them; run by GPToolRun.Analysis).
namespace ESRI.ArcGIS.DataManagementTools
{
    public class SelectLayerByAttribute : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_layer_or_view { get; set; }
        public object selection_type { get; set; }
        public object where_clause { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunSelectLayerByAttribute(this); }
    }
}
