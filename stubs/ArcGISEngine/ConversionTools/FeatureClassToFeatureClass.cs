// Stand-in for ArcGIS Engine: the FeatureClassToFeatureClass geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.ConversionTools
{
    public class FeatureClassToFeatureClass : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_features { get; set; }
        public object out_path { get; set; }
        public object out_name { get; set; }
        public object where_clause { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunFeatureClassToFeatureClass(this); }
    }
}
