// Stand-in for ArcGIS Engine: the Spatial Join tool (parameters as src/ sets them; run by GPToolRun.Analysis).
namespace ESRI.ArcGIS.AnalysisTools
{
    public class SpatialJoin : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object target_features { get; set; }
        public object join_features { get; set; }
        public object out_feature_class { get; set; }
        public object join_operation { get; set; }
        public object join_type { get; set; }
        public object match_option { get; set; }
        public object search_radius { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunSpatialJoin(this); }
    }
}
