// Stand-in for ArcGIS Engine: the output of a selection tool: a feature class (or table) with the filter selecting its rows.
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Geoprocessing
{
    internal class GPSelection
    {
        public GPSelection(object source, IQueryFilter filter) { Source = source; Filter = filter; }
        public object Source { get; }
        public IQueryFilter Filter { get; }
    }
}
