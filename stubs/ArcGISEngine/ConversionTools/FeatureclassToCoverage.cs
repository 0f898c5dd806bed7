// Stand-in for ArcGIS Engine: the FeatureclassToCoverage geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.ConversionTools
{
    public class FeatureclassToCoverage : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_features { get; set; }
        public object out_cover { get; set; }
        public object precision { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunFeatureclassToCoverage(this); }
    }
}
