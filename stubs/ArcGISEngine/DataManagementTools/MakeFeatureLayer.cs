// Stand-in for ArcGIS Engine: the Make Feature Layer tool (parameters as src/ sets them; run by GPToolRun.Analysis).
namespace ESRI.ArcGIS.DataManagementTools
{
    public class MakeFeatureLayer : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_features { get; set; }
        public object out_layer { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunMakeFeatureLayer(this); }
    }
}
