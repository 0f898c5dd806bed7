// Stand-in for ArcGIS Engine: ESRI.ArcGIS.Geodatabase enumerations used by src/.
namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger, esriFieldTypeInteger, esriFieldTypeSingle, esriFieldTypeDouble, esriFieldTypeString, esriFieldTypeDate,
        esriFieldTypeOID, esriFieldTypeGeometry, esriFieldTypeBlob, esriFieldTypeRaster, esriFieldTypeGUID, esriFieldTypeGlobalID, esriFieldTypeXML
    }

    public enum esriDatasetType
    {
        esriDTAny = 1, esriDTContainer, esriDTGeo, esriDTFeatureDataset, esriDTFeatureClass, esriDTPlanarGraph, esriDTGeometricNetwork,
        esriDTTopology, esriDTText, esriDTTable, esriDTRelationshipClass, esriDTRasterDataset, esriDTRasterBand, esriDTTin, esriDTCadDrawing
    }

    public enum esriSpatialRelEnum
    {
        esriSpatialRelUndefined, esriSpatialRelIntersects, esriSpatialRelEnvelopeIntersects, esriSpatialRelIndexIntersects, esriSpatialRelTouches,
        esriSpatialRelOverlaps, esriSpatialRelCrosses, esriSpatialRelWithin, esriSpatialRelContains, esriSpatialRelRelation
    }

    public enum esriFeatureType { esriFTSimple = 1, esriFTSimpleJunction = 7, esriFTSimpleEdge = 8, esriFTComplexJunction = 9, esriFTComplexEdge = 10, esriFTAnnotation = 11, esriFTCoverageAnnotation = 12, esriFTDimension = 13, esriFTRasterCatalogItem = 14 }

    public enum esriWorkspaceType { esriFileSystemWorkspace, esriLocalDatabaseWorkspace, esriRemoteDatabaseWorkspace, esriFileDatabaseWorkspace }

    public enum esriSchemaLock { esriSharedSchemaLock = 1, esriExclusiveSchemaLock = 2 }

    public enum esriMultiuserEditSessionMode { esriMESMVersioned, esriMESMNonVersioned }

    public enum esriWorkspacePropertyGroupType { esriWorkspacePropertyGroup, esriWorkspaceDDLPropGroup }

    public enum esriWorkspaceDDLPropertyType { esriWorkspaceDDLPropertyTypeMaxStorageSafeFeatureClassCoordinate = 1 }
}
