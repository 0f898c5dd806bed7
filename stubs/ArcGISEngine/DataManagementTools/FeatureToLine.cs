// Stand-in for ArcGIS Engine: the FeatureToLine geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.DataManagementTools
{
    public class FeatureToLine : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object cluster_tolerance { get; set; }
        public object attributes { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunFeatureToLine(this); }
    }
}
