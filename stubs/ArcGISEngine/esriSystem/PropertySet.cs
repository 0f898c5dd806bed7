// Stand-in for ArcGIS Engine: esriSystem property sets (connection properties of workspaces).
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IPropertySet
    {
        int Count { get; }
        void SetProperty(string name, object value);
        object GetProperty(string name);
    }

    public class PropertySetClass : IPropertySet
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public int Count => values.Count;
        public void SetProperty(string name, object value) => values[name] = value;
        public object GetProperty(string name) => values.TryGetValue(name, out var v) ? v : null;
    }
}
