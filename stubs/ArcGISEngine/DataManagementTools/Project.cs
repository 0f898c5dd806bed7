// Stand-in for ArcGIS Engine: the Project geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.DataManagementTools
{
    public class Project : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object in_dataset { get; set; }
        public object in_coor_system { get; set; }
        public object out_dataset { get; set; }
        public object out_coor_system { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunProject(this); }
    }
}
