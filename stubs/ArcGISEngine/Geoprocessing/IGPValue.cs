// Stand-in for ArcGIS Engine: a geoprocessing value (what IGeoProcessorResult.GetOutput returns).
namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGPValue
    {
    }

    internal class GPValue : IGPValue
    {
        public GPValue(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() { return Value == null ? "" : Value.ToString(); }
    }
}
