// Stand-in for ArcGIS Engine: a value table of tool inputs (rows of layers, feature classes or paths).
using System.Collections.Generic;

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGpValueTableObject
    {
        void SetColumns(int columns);
        void AddRow(ref object row);
    }

    public class GpValueTableObjectClass : IGpValueTableObject
    {
        internal int Columns { get; private set; } = 1;
        internal List<object> Rows { get; } = new List<object>();

        public void SetColumns(int columns) { Columns = columns; }

        public void AddRow(ref object row) { Rows.Add(row); }
    }
}
