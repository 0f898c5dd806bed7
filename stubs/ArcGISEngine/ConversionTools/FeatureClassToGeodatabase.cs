// Stand-in for ArcGIS Engine: the FeatureClassToGeodatabase geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.ConversionTools
{
    public class FeatureClassToGeodatabase : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object Input_Features { get; set; }
        public object Output_Geodatabase { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunFeatureClassToGeodatabase(this); }
    }
}
