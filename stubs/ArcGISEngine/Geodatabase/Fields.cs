// Stand-in for ArcGIS Engine: fields, geometry definitions, field checker, class descriptions and query/spatial filters.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public class Field : IFieldEdit2, IClone
    {
        private string aliasName;
        public string Name { get; set; }
        public string AliasName { get => string.IsNullOrEmpty(aliasName) ? Name : aliasName; set => aliasName = value; }
        public esriFieldType Type { get; set; } = esriFieldType.esriFieldTypeString;
        public int Length { get; set; }
        public int Precision { get; set; }
        public bool IsNullable { get; set; } = true;
        public bool Editable => Type != esriFieldType.esriFieldTypeOID;
        public bool Required { get; set; }
        public object DefaultValue { get; set; }
        public IGeometryDef GeometryDef { get; set; }
        public string Name_2 { set => Name = value; }
        public string AliasName_2 { set => AliasName = value; }
        public esriFieldType Type_2 { set => Type = value; }
        public int Length_2 { set => Length = value; }
        public int Precision_2 { set => Precision = value; }
        public bool IsNullable_2 { set => IsNullable = value; }
        public bool Required_2 { set => Required = value; }
        public object DefaultValue_2 { set => DefaultValue = value; }
        public IGeometryDef GeometryDef_2 { set => GeometryDef = value; }

        public IClone Clone() => Copy();

        internal Field Copy()
        {
            var f = (Field)MemberwiseClone();
            if (GeometryDef != null) f.GeometryDef = GeometryDefClass.Copy(GeometryDef);
            return f;
        }

        internal static Field From(IField f)
        {
            if (f is Field own) return own.Copy();
            return new Field { Name = f.Name, AliasName = f.AliasName, Type = f.Type, Length = f.Length, Precision = f.Precision,
                IsNullable = f.IsNullable, DefaultValue = f.DefaultValue,
                GeometryDef = f.GeometryDef == null ? null : GeometryDefClass.Copy(f.GeometryDef) };
        }
    }

    public class FieldClass : Field
    {
    }

    public class FieldsClass : IFieldsEdit
    {
        internal readonly List<IField> list = new List<IField>();
        public int FieldCount => list.Count;
        public IReadOnlyList<IField> Field => list;
        public IField get_Field(int index) => list[index];
        public int FindField(string name) => name == null ? -1 : list.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        public int FindFieldByAliasName(string aliasName) => aliasName == null ? -1 : list.FindIndex(f => string.Equals(f.AliasName, aliasName, StringComparison.OrdinalIgnoreCase));
        public void AddField(IField field) => list.Add(field);
        public void DeleteField(IField field) { int i = list.IndexOf(field); if (i < 0) i = FindField(field?.Name); if (i >= 0) list.RemoveAt(i); }

        internal FieldsClass Copy()
        {
            var c = new FieldsClass();
            foreach (var f in list) c.list.Add(Geodatabase.Field.From(f));
            return c;
        }
    }

    public class GeometryDefClass : IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; set; } = esriGeometryType.esriGeometryPolygon;
        public ISpatialReference SpatialReference { get; set; }
        public bool HasZ { get; set; }
        public bool HasM { get; set; }
        public int AvgNumPoints { get; set; }
        public int GridCount { get; set; }
        public esriGeometryType GeometryType_2 { set => GeometryType = value; }
        public ISpatialReference SpatialReference_2 { set => SpatialReference = value; }
        public bool HasZ_2 { set => HasZ = value; }
        public bool HasM_2 { set => HasM = value; }
        public int AvgNumPoints_2 { set => AvgNumPoints = value; }
        public int GridCount_2 { set => GridCount = value; }

        internal static GeometryDefClass Copy(IGeometryDef d) => d is GeometryDefClass own ? (GeometryDefClass)own.MemberwiseClone()
            : new GeometryDefClass { GeometryType = d.GeometryType, SpatialReference = d.SpatialReference };
    }

    internal class EnumFieldError : IEnumFieldError
    {
        public void Reset() { }
    }

    public class FieldCheckerClass : IFieldChecker
    {
        public IWorkspace ValidateWorkspace { get; set; }

        /// <summary>
        /// ArcGIS reports problems such as invalid characters or reserved words through the
        /// returned error enumeration. This version never reports an error. Its only fixes are
        /// cutting shapefile names to 10 characters, with a numeric suffix on a clash, and giving
        /// strings with no length a length of 50.
        /// </summary>
        public void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields)
        {
            error = new EnumFieldError();
            var result = new FieldsClass();
            bool shp = (ValidateWorkspace as GdbWorkspace)?.Kind == WorkspaceKind.Shapefile;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                var f = Geodatabase.Field.From(fields.get_Field(i));
                if (shp && f.Name != null && f.Name.Length > 10)
                {
                    string n = f.Name.Substring(0, 10);
                    // With "LONGFIELDNAME" already taken as "LONGFIELDN", k=1 gives "LONGFIELD1",
                    // and k=2 gives "LONGFIELD2" if that name is also taken.
                    for (int k = 1; result.FindField(n) >= 0; k++) n = n.Remove(10 - k.ToString().Length) + k;
                    f.Name = n;
                }
                if (f.Type == esriFieldType.esriFieldTypeString && f.Length <= 0) f.Length = 50;
                result.AddField(f);
            }
            fixedFields = result;
        }
    }

    public class FeatureClassDescriptionClass : IFeatureClassDescription, IObjectClassDescription
    {
        public string ShapeFieldName => "SHAPE";
        /// <summary>
        /// Null here, unlike ArcGIS, which gives the UID of its feature object class for callers to
        /// pass on to CreateFeatureClass.
        /// </summary>
        public UID InstanceCLSID => null;
        public UID ClassExtensionCLSID => null;

        public IFields RequiredFields
        {
            get
            {
                var fields = new FieldsClass();
                fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID, IsNullable = false, Required = true });
                fields.AddField(new FieldClass { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Required = true,
                    GeometryDef = new GeometryDefClass { GeometryType = esriGeometryType.esriGeometryPolygon, AvgNumPoints = 5, GridCount = 1 } });
                return fields;
            }
        }
    }

    public class QueryFilterClass : IQueryFilter
    {
        public string WhereClause { get; set; } = "";
        public string SubFields { get; set; } = "";
    }

    public class SpatialFilter : ISpatialFilter
    {
        public string WhereClause { get; set; } = "";
        public string SubFields { get; set; } = "";
        public IGeometry Geometry { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; } = esriSpatialRelEnum.esriSpatialRelIntersects;
        public string SpatialRelDescription { get; set; }
    }

    public class SpatialFilterClass : SpatialFilter
    {
    }
}
