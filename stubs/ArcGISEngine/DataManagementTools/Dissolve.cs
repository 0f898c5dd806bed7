// Stand-in for ArcGIS Engine: the Dissolve tool (parameters as src/ sets them; run by GPToolRun.Analysis).
namespace ESRI.ArcGIS.DataManagementTools
{
    public class Dissolve : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object dissolve_field { get; set; }
        public object statistics_fields { get; set; }
        public object multi_part { get; set; }
        public object unsplit_lines { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunDissolve(this); }
    }
}
