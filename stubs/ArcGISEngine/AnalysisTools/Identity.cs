// Stand-in for ArcGIS Engine: the Identity overlay tool (parameters as src/ sets them; run by GPToolRun.Analysis).
namespace ESRI.ArcGIS.AnalysisTools
{
    public class Identity : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_features { get; set; }
        public object identity_features { get; set; }
        public object out_feature_class { get; set; }
        public object join_attributes { get; set; }
        public object cluster_tolerance { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunIdentity(this); }
    }
}
