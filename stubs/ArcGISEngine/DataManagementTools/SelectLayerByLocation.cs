// Stand-in for ArcGIS Engine: the Select Layer By Location tool (parameters as src/ sets them; run by GPToolRun.Analysis).
namespace ESRI.ArcGIS.DataManagementTools
{
    public class SelectLayerByLocation : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_layer { get; set; }
        public object overlap_type { get; set; }
        public object select_features { get; set; }
        public object search_distance { get; set; }
        public object selection_type { get; set; }
        public object out_layer_or_view { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunSelectLayerByLocation(this); }
    }
}
