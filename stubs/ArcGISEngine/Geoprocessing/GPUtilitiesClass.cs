// Stand-in for ArcGIS Engine: decodes geoprocessing values into feature classes / tables and their query filters.
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGPUtilities
    {
        void DecodeFeatureLayer(IGPValue value, out IFeatureClass featureClass, out IQueryFilter queryFilter);
        void DecodeTableView(IGPValue value, out ITable table, out IQueryFilter queryFilter);
    }

    public class GPUtilitiesClass : IGPUtilities
    {
        public void DecodeFeatureLayer(IGPValue value, out IFeatureClass featureClass, out IQueryFilter queryFilter)
        {
            object source = Unwrap(value, out queryFilter);
            featureClass = source as IFeatureClass ?? (source as IFeatureLayer)?.FeatureClass;
            if (featureClass == null) throw new ArgumentException("The value is not a feature layer or feature class.");
        }

        public void DecodeTableView(IGPValue value, out ITable table, out IQueryFilter queryFilter)
        {
            object source = Unwrap(value, out queryFilter);
            table = source as ITable ?? (source as IFeatureLayer)?.FeatureClass as ITable;
            if (table == null) throw new ArgumentException("The value is not a table view or table.");
        }

        private static object Unwrap(IGPValue value, out IQueryFilter queryFilter)
        {
            object source = (value as GPValue)?.Value;
            GPSelection selection = source as GPSelection;
            queryFilter = selection?.Filter;
            return selection != null ? selection.Source : source;
        }
    }
}
