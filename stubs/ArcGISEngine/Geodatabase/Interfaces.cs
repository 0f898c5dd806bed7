// Stand-in for ArcGIS Engine: ESRI.ArcGIS.Geodatabase interfaces, each with the members src/ uses.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IWorkspace
    {
        string PathName { get; }
        esriWorkspaceType Type { get; }
        IPropertySet ConnectionProperties { get; }
        IEnumDataset get_Datasets(esriDatasetType datasetType);
        IEnumDatasetName get_DatasetNames(esriDatasetType datasetType);
        void ExecuteSQL(string sqlStmt);
    }

    public interface IWorkspace2 : IWorkspace
    {
        bool get_NameExists(esriDatasetType datasetType, string name);
    }

    public interface IFeatureWorkspace
    {
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
        IFeatureClass OpenFeatureClass(string name);
        ITable CreateTable(string name, IFields fields, UID clsid, UID extClsid, string configKeyword);
        ITable OpenTable(string name);
        IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference);
    }

    public interface IFeatureWorkspaceAnno
    {
        IFeatureClass CreateAnnotationClass(string name, IFields fields, UID clsid, UID extClsid, string shapeFieldName, string configKeyword,
            IFeatureDataset dstFDataset, IFeatureClass srcFeatureClass, object annoProperties, object referenceScale, object symbolCollection, bool autoCommit);
    }

    public interface IFeatureWorkspaceManage
    {
        void DeleteByName(IDatasetName name);
    }

    public interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StopEditing(bool saveEdits);
        void StartEditOperation();
        void StopEditOperation();
        void AbortEditOperation();
        bool IsBeingEdited();
        void HasEdits(ref bool hasEdits);
    }

    public interface IMultiuserWorkspaceEdit
    {
        bool SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode mode);
        void StartMultiuserEditing(esriMultiuserEditSessionMode mode);
    }

    public interface IVersionedObject
    {
        bool IsRegisteredAsVersioned { get; }
    }

    public interface IVersionInfo
    {
        string VersionName { get; }
    }

    public interface IVersion
    {
        IVersionInfo VersionInfo { get; }
    }

    public interface IVersionEdit
    {
        bool Reconcile(string targetVersionName);
    }

    public interface IWorkspaceProperty
    {
        bool IsSupported { get; }
        object PropertyValue { get; }
    }

    public interface IWorkspaceProperties
    {
        IWorkspaceProperty get_Property(esriWorkspacePropertyGroupType propertyGroup, int propertyType);
    }

    public interface IDatabaseCompact
    {
        bool CanCompact();
        void Compact();
    }

    public interface IWorkspaceName
    {
        string PathName { get; }
    }

    public interface IWorkspaceFactory
    {
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);
        IWorkspace OpenFromFile(string fileName, int hWnd);
    }

    public interface IWorkspaceFactory2 : IWorkspaceFactory
    {
        IWorkspace Open(IPropertySet connectionProperties, int hWnd);
        IPropertySet ReadConnectionPropertiesFromFile(string fileName);
    }

    public interface IDataset
    {
        string Name { get; }
        string BrowseName { get; set; }
        string Category { get; }
        esriDatasetType Type { get; }
        IWorkspace Workspace { get; }
        IEnumDataset Subsets { get; }
        bool CanRename();
        void Rename(string name);
        void Delete();
    }

    public interface IEnumDataset
    {
        void Reset();
        IDataset Next();
    }

    public interface IDatasetName
    {
        string Name { get; }
        esriDatasetType Type { get; }
    }

    public interface IEnumDatasetName
    {
        void Reset();
        IDatasetName Next();
    }

    public interface IFeatureDatasetName
    {
        IEnumDatasetName FeatureClassNames { get; }
    }

    public interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
        IEnvelope Extent { get; }
    }

    public interface IGeoDatasetSchemaEdit
    {
        void AlterSpatialReference(ISpatialReference spatialReference);
    }

    public interface IFeatureDataset : IDataset
    {
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }

    public interface ITopologyContainer
    {
        int TopologyCount { get; }
        object get_Topology(int index);
    }

    public interface IEnumRule
    {
        void Reset();
        object Next();
    }

    public interface ITopologyRuleContainer
    {
        IEnumRule Rules { get; }
    }

    public interface IClass
    {
        IFields Fields { get; }
        IIndexes Indexes { get; }
        string OIDFieldName { get; }
        int FindField(string name);
        void AddField(IField field);
        void DeleteField(IField field);
        void AddIndex(IIndex index);
        void DeleteIndex(IIndex index);
    }

    public interface IObjectClass : IClass
    {
        string AliasName { get; }
    }

    public interface ITable : IClass
    {
        IRow CreateRow();
        IRowBuffer CreateRowBuffer();
        IRow GetRow(int oid);
        ICursor Insert(bool useBuffering);
        ICursor Search(IQueryFilter queryFilter, bool recycling);
    }

    public interface IFeatureClass : IObjectClass
    {
        esriGeometryType ShapeType { get; }
        string ShapeFieldName { get; }
        esriFeatureType FeatureType { get; }
        IFeatureDataset FeatureDataset { get; }
        IFeature CreateFeature();
        IFeatureBuffer CreateFeatureBuffer();
        IFeature GetFeature(int oid);
        IFeatureCursor Insert(bool useBuffering);
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
        int FeatureCount(IQueryFilter filter);
    }

    public interface IRowBuffer
    {
        IFields Fields { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
    }

    public interface IRow : IRowBuffer
    {
        int OID { get; }
        void Store();
        void Delete();
    }

    public interface IObject : IRow
    {
        IObjectClass Class { get; }
    }

    public interface IFeatureBuffer : IRowBuffer
    {
        IGeometry Shape { get; set; }
    }

    public interface IFeature : IObject
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
    }

    public interface IFeatureEdit
    {
        void SplitAttributes(IFeature feature);
    }

    public interface ICursor
    {
        IFields Fields { get; }
        int FindField(string name);
        IRow NextRow();
        object InsertRow(IRowBuffer buffer);
        void Flush();
    }

    public interface IFeatureCursor
    {
        IFields Fields { get; }
        int FindField(string name);
        IFeature NextFeature();
        object InsertFeature(IFeatureBuffer buffer);
        void Flush();
    }

    public interface IFields
    {
        int FieldCount { get; }
        System.Collections.Generic.IReadOnlyList<IField> Field { get; }
        IField get_Field(int index);
        int FindField(string name);
        int FindFieldByAliasName(string aliasName);
    }

    public interface IFieldsEdit : IFields
    {
        void AddField(IField field);
        void DeleteField(IField field);
    }

    public interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        int Length { get; }
        int Precision { get; }
        bool IsNullable { get; }
        bool Editable { get; }
        object DefaultValue { get; }
        IGeometryDef GeometryDef { get; }
    }

    public interface IFieldEdit : IField
    {
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        int Precision_2 { set; }
        bool IsNullable_2 { set; }
        bool Required_2 { set; }
        object DefaultValue_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
    }

    public interface IFieldEdit2 : IFieldEdit
    {
    }

    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
    }

    public interface IGeometryDefEdit : IGeometryDef
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
        bool HasZ_2 { set; }
        bool HasM_2 { set; }
        int AvgNumPoints_2 { set; }
        int GridCount_2 { set; }
    }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
        string SubFields { get; set; }
    }

    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
        string SpatialRelDescription { get; set; }
    }

    public interface IIndex
    {
        string Name { get; }
        IFields Fields { get; }
    }

    public interface IEnumIndex
    {
        void Reset();
        IIndex Next();
    }

    public interface IIndexes
    {
        int IndexCount { get; }
        IEnumIndex FindIndexesByFieldName(string fieldName);
    }

    public interface ISchemaLock
    {
        void ChangeSchemaLock(esriSchemaLock schemaLock);
    }

    public interface IFeatureClassLoad
    {
        bool LoadOnlyMode { get; set; }
    }

    public interface IEnumFieldError
    {
        void Reset();
    }

    public interface IFieldChecker
    {
        IWorkspace ValidateWorkspace { get; set; }
        void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields);
    }

    public interface IObjectClassDescription
    {
        IFields RequiredFields { get; }
        UID InstanceCLSID { get; }
        UID ClassExtensionCLSID { get; }
    }

    public interface IFeatureClassDescription
    {
        string ShapeFieldName { get; }
    }

    public interface ISelectionSet
    {
        int Count { get; }
        IEnumIDs IDs { get; }
    }

    public interface IEnumIDs
    {
        int Next();
        void Reset();
    }

    public interface IEnumGeometryBind
    {
        void BindGeometrySource(IQueryFilter outputFilter, object source);
    }
}
