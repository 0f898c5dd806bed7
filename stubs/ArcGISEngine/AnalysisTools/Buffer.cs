// Stand-in for ArcGIS Engine: the Buffer tool (parameters as src/ sets them; run by GPToolRun.Analysis).
namespace ESRI.ArcGIS.AnalysisTools
{
    public class Buffer : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object buffer_distance_or_field { get; set; }
        public object line_side { get; set; }
        public object line_end_type { get; set; }
        public object dissolve_option { get; set; }
        public object dissolve_field { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunBuffer(this); }
    }
}
