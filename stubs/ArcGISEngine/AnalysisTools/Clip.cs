// Stand-in for ArcGIS Engine: the Clip overlay tool (parameters as src/ sets them; run by GPToolRun.Analysis).
namespace ESRI.ArcGIS.AnalysisTools
{
    public class Clip : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_features { get; set; }
        public object clip_features { get; set; }
        public object out_feature_class { get; set; }
        public object cluster_tolerance { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunClip(this); }
    }
}
