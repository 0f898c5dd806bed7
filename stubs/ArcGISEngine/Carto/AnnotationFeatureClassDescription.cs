// Stand-in for ArcGIS Engine: the annotation feature class description (required fields) and the creation of annotation classes.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public class AnnotationFeatureClassDescriptionClass : IObjectClassDescription, IFeatureClassDescription
    {
        private IFields requiredFields;
        /// <summary>
        /// Both identifiers are null in this stub, whereas ArcGIS returns the annotation feature
        /// and class extension identifiers.
        /// </summary>
        public UID InstanceCLSID => null;
        public UID ClassExtensionCLSID => null;
        public string ShapeFieldName => "SHAPE";
        public IFields RequiredFields => requiredFields ?? (requiredFields = BuildFields(null));

        /// <summary>
        /// Gives twelve fields, fewer than the ArcGIS description, which also has text-formatting
        /// fields such as Bold and Italic.
        /// </summary>
        internal static IFields BuildFields(IGeometryDef geometryDef)
        {
            if (geometryDef == null)
            {
                IGeometryDefEdit def = new GeometryDefClass();
                def.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                geometryDef = def;
            }
            IFieldsEdit fields = new FieldsClass();
            fields.AddField(NewField("OBJECTID", esriFieldType.esriFieldTypeOID, 4, null));
            fields.AddField(NewField("SHAPE", esriFieldType.esriFieldTypeGeometry, 0, geometryDef));
            fields.AddField(NewField("FeatureID", esriFieldType.esriFieldTypeInteger, 4, null));
            fields.AddField(NewField("ZOrder", esriFieldType.esriFieldTypeInteger, 4, null));
            fields.AddField(NewField("AnnotationClassID", esriFieldType.esriFieldTypeInteger, 4, null));
            fields.AddField(NewField("SymbolID", esriFieldType.esriFieldTypeInteger, 4, null));
            fields.AddField(NewField("Status", esriFieldType.esriFieldTypeSmallInteger, 2, null));
            fields.AddField(NewField("TextString", esriFieldType.esriFieldTypeString, 255, null));
            fields.AddField(NewField("FontName", esriFieldType.esriFieldTypeString, 255, null));
            fields.AddField(NewField("FontSize", esriFieldType.esriFieldTypeDouble, 8, null));
            fields.AddField(NewField("Angle", esriFieldType.esriFieldTypeDouble, 8, null));
            fields.AddField(NewField("Element", esriFieldType.esriFieldTypeBlob, 0, null));
            return fields;
        }

        private static IField NewField(string name, esriFieldType type, int length, IGeometryDef geometryDef)
        {
            IFieldEdit field = new FieldClass();
            field.Name_2 = name;
            field.AliasName_2 = name;
            field.Type_2 = type;
            if (length > 0) field.Length_2 = length;
            field.IsNullable_2 = type != esriFieldType.esriFieldTypeOID;
            if (geometryDef != null) field.GeometryDef_2 = geometryDef;
            return field;
        }

        // Creates (overwriting when asked) an annotation feature class in the dataset, or in the workspace when there is none.
        internal static IFeatureClass Create(IFeatureWorkspace workspace, IFeatureDataset dataset, string name, IFields fields, IGeometryDef geometryDef, bool overwrite)
        {
            if (fields == null) fields = BuildFields(geometryDef);
            if (overwrite && workspace is IWorkspace2 ws2 && ws2.get_NameExists(esriDatasetType.esriDTFeatureClass, name))
                ((IDataset)workspace.OpenFeatureClass(name)).Delete();
            return dataset != null
                ? dataset.CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTAnnotation, "SHAPE", "")
                : workspace.CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTAnnotation, "SHAPE", "");
        }
    }
}
