/*
 * Static helpers over the ArcObjects geodatabase API. They control workspace and Engine edit
 * sessions; open, create, delete and compact file or Access geodatabases chosen by path extension;
 * build field sets, query filters and spatial filters; read, write and compare spatial references;
 * create feature datasets, simple feature classes, shapefiles, annotation classes and in-memory
 * layers; and round-trip objects through XML strings. No state is kept between calls: each method
 * works on the workspace, class or path it is given. The creation paths share steps: SetField or
 * SetFieldZJ turn DataTypeEntity items into fields, FieldChecker validates field sets, and
 * SetXYPrecision fits a projected system to the target workspace. Edit calls must nest in order:
 * StartEditing, then StartEditOperation, then StopEditOperation or AbortEditOperation, then
 * StopEditing.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Version;
using TALDAVEL.Framework.AE.Model;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using System.Windows.Forms;
using System.Reflection;
using SystemUI = ESRI.ArcGIS.SystemUI;
using System.Runtime.InteropServices;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// Holds no fields. The only shared state it touches is the Engine editor: EngineEditorClass is
    /// a singleton in ArcGIS Engine, so BeginEngineEdited, SetTargetLayer and
    /// CompactAccessDataBaseByWorkspace all see the same editor session even though each one news
    /// it up.
    /// </summary>
    public static class GeoDBAPI
    {
        #region 编辑操作

        /// <summary>
        /// 检测是否处于编辑状态
        /// </summary>
        /// <param name="FeatureWorkspace"></param>
        /// <returns></returns>
        public static bool IsBeingEdited(IFeatureWorkspace FeatureWorkspace)
        {
            // The as-cast yields null when the argument is null or does not support
            // IWorkspaceEdit. In that case the method answers false instead of throwing.
            IWorkspaceEdit workspaceEdit = FeatureWorkspace as IWorkspaceEdit;
            if (workspaceEdit == null)
            {
                return false;
            }
            // True for the whole span of an open edit session, not only while an edit operation is
            // open.
            return workspaceEdit.IsBeingEdited();
        }

        /// <summary>
        /// 检测当前Workspace中是否有需要其他编辑
        /// </summary>
        /// <param name="FeatureWorkspace"></param>
        /// <returns></returns>
        public static bool HasEdits(IFeatureWorkspace FeatureWorkspace)
        {
            // There is no null check here, unlike IsBeingEdited. The workspace must support
            // IWorkspaceEdit.
            IWorkspaceEdit workspaceEdit = FeatureWorkspace as IWorkspaceEdit;
            bool bEdit = false;
            // The answer comes back through the ref argument. It starts as false, so a workspace
            // that reports nothing keeps false.
            workspaceEdit.HasEdits(ref bEdit);
            return bEdit;
        }

        /// <summary>
        /// 开始编辑操作
        /// </summary>
        /// <param name="spaceEdit"></param>
        /// <returns></returns>
        public static bool StartEditOperation(IFeatureWorkspace FeatureWorkspace)
        {
            // The workspace must support IWorkspaceEdit, because the cast result is used without a
            // check.
            IWorkspaceEdit wsEdit = FeatureWorkspace as IWorkspaceEdit;
            // The guard lets repeated calls reuse an open session. StartEditing(true) opens the
            // session with undo/redo, so each operation started below becomes one undoable unit.
            if (!wsEdit.IsBeingEdited())
                wsEdit.StartEditing(true);

            // A new operation is opened on every call. Each one must be closed by
            // StopEditOperation to keep its changes, or by AbortEditOperation to roll them back,
            // before StopEditing.
            wsEdit.StartEditOperation();
            // The result is always true. Failures reach the caller only as exceptions from the
            // ArcObjects calls.
            return true;
        }

        /// <summary>
        /// 开始编辑
        /// </summary>
        /// <param name="FeatureWorkspace"></param>
        /// <returns></returns>
        public static bool StartEditing(IFeatureWorkspace FeatureWorkspace)
        {
            // Opens the session the same way as StartEditOperation, but leaves opening an
            // operation to the caller. Calling it while a session is already open changes nothing.
            IWorkspaceEdit wsEdit = FeatureWorkspace as IWorkspaceEdit;
            if (!wsEdit.IsBeingEdited())
                wsEdit.StartEditing(true);
            return true;
        }

        /// <summary>
        /// 停止编辑操作
        /// </summary>
        /// <param name="spaceEdit"></param>
        /// <returns></returns>
        public static bool StopEditOperation(IFeatureWorkspace FeatureWorkspace)
        {
            IWorkspaceEdit wsEdit = FeatureWorkspace as IWorkspaceEdit;
            // Closes the operation opened by StartEditOperation, so its changes become one step in
            // the session's undo stack. It needs an open operation.
            wsEdit.StopEditOperation();
            return true;
        }

        /// <summary>
        /// 放弃编辑操作
        /// </summary>
        /// <param name="spaceEdit"></param>
        /// <returns></returns>
        public static bool AbortEditOperation(IFeatureWorkspace FeatureWorkspace)
        {
            IWorkspaceEdit wsEdit = FeatureWorkspace as IWorkspaceEdit;
            // Discards every change made since the matching StartEditOperation. The session itself
            // stays open.
            wsEdit.AbortEditOperation();
            return true;
        }

        /// <summary>
        /// 停止编辑
        /// </summary>
        /// <param name="FeatureWorkspace"></param>
        /// <param name="bSaveEdits"></param>
        /// <returns></returns>
        public static bool StopEditing(IFeatureWorkspace FeatureWorkspace, bool bSaveEdits)
        {
            // The inner and outer handlers both rethrow a new plain Exception carrying only the
            // message. Callers therefore see the original text but not the original exception
            // type.
            try
            {
                //先对当前workspace调版，然后再停止编辑
                var workspaceEdit = FeatureWorkspace as IWorkspaceEdit;
                try
                {
                    // Only versioned workspaces support IVersionEdit. For others the cast gives
                    // null, and the reconcile step is skipped.
                    var versionEdit = workspaceEdit as IVersionEdit;
                    if (versionEdit != null)
                    {
                        // The workspace's own version name, read through IVersion, is passed as
                        // the reconcile target. This runs before StopEditing, so reconcile results
                        // go into the same save or discard decision.
                        versionEdit.Reconcile((versionEdit as IVersion).VersionInfo.VersionName);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new System.Exception(ex.Message);
                }


                // With bSaveEdits false, every change of the session is thrown away. With true,
                // the changes are written to the workspace.
                workspaceEdit.StopEditing(bSaveEdits);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// 使用EngineEdit开启编辑
        /// </summary>
        /// <param name="pFtWs"></param>
        /// <returns></returns>
        public static bool BeginEngineEdited(IMap pMap, IFeatureWorkspace pFtWs, List<ILayer> pLayers)
        {
            try
            {
                // Because the Engine editor is a singleton, SetTargetLayer and the compaction
                // check later see the session opened here.
                var pEngineEdit = new EngineEditorClass() as IEngineEditor;
                //开启编辑
                pEngineEdit.StartEditing((pFtWs as IWorkspace), pMap);
                //开始编辑操作
                pEngineEdit.StartOperation();
                // Any exception is rethrown unchanged. Otherwise the result is always true.
                return true;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 设置编辑对象
        /// </summary>
        /// <param name="TargetLayer"></param>
        public static void SetTargetLayer(ILayer pLayer)
        {
            // This is the same singleton editor that BeginEngineEdited started, so its EditState
            // reflects that session.
            var m_engineEditor = new EngineEditorClass();
            if (m_engineEditor.EditState != esriEngineEditState.esriEngineStateEditing)//编辑状态
            {
                // The target layer can only be set inside an open Engine edit session, so the
                // method throws before touching the layer.
                throw new Exception("请先开启编辑，然后再进行操作");
            }
            IEngineEditLayers editLayers = m_engineEditor as IEngineEditLayers;
            // Layers that are not feature layers are skipped without error. The 0 passed next is
            // the subtype argument of SetTargetLayer.
            if (pLayer is IFeatureLayer)
                editLayers.SetTargetLayer((pLayer as IFeatureLayer), 0);
        }
        #endregion

        #region 通用属性
        /// <summary>
        /// 判断工作空间中是否存在要素类
        /// </summary>
        /// <param name="pFws"></param>
        /// <param name="sClassName"></param>
        /// <returns></returns>
        public static bool ExistsObjectClass(IFeatureWorkspace pFws, string sClassName)
        {
            // A null workspace or an empty name gives false without touching the data source.
            if (pFws == null || string.IsNullOrEmpty(sClassName))
            {
                return false;
            }

            // 为了效率比较，使用OpenFeatureClass去判断数据源中是否有要素类
            bool bOk = false;
            // Both opens are tried, and success of either one sets the result. A plain table fails
            // OpenFeatureClass but passes OpenTable, so tables count too. Every failure is
            // swallowed, and the opened objects are discarded.
            try
            {
                pFws.OpenFeatureClass(sClassName);
                bOk = true;
            }
            catch (Exception)
            {
            }
            try
            {
                pFws.OpenTable(sClassName);
                bOk = true;
            }
            catch (Exception)
            {

            }
            return bOk;
        }
        #endregion

        #region 建库
        /// <summary>
        /// 创建通用字段
        /// </summary>
        public static void CreateMainField(IFieldsEdit pFieldsEdit, esriGeometryType pGeometryType, ISpatialReference pSpatialReference)
        {
            // Builds the two system fields in a fixed order: an OID field named OBJECTID, then a
            // geometry field named SHAPE. The caller appends its attribute fields to the same
            // IFieldsEdit.
            IField pField = new FieldClass();
            ((IFieldEdit)pField).Name_2 = "OBJECTID";
            ((IFieldEdit)pField).Type_2 = esriFieldType.esriFieldTypeOID;
            pFieldsEdit.AddField(pField);

            pField = new FieldClass();
            ((IFieldEdit)pField).Name_2 = "SHAPE";
            ((IFieldEdit)pField).Type_2 = esriFieldType.esriFieldTypeGeometry;
            IFieldEdit2 pFieldEdit = (IFieldEdit2)pField;
            // The geometry definition carries both the geometry type and the spatial reference. A
            // feature class built from these fields takes its coordinate system from here.
            IGeometryDef pGeometryDef = new GeometryDefClass();
            ((IGeometryDefEdit)pGeometryDef).GeometryType_2 = pGeometryType;
            ((IGeometryDefEdit)pGeometryDef).SpatialReference_2 = pSpatialReference;
            // GeometryDef_2 is set through IFieldEdit2, after Name_2 and Type_2 have been set
            // through IFieldEdit on the same object.
            pFieldEdit.GeometryDef_2 = pGeometryDef;
            pFieldsEdit.AddField(pField);
        }
        /// <summary>
        /// 创建字段集
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="pFieldsEdit"></param>
        public static void CreateFields(IFields fields, out IFields pFieldsEdit)
        {
            // Builds a new fields collection holding every field of the source, in the same order.
            // The result comes back through the out parameter.
            IFieldsEdit fieldsEdit = new FieldsClass();
            for (int i = 0; i < fields.FieldCount; i++)
            {
                fieldsEdit.AddField(fields.Field[i]);
            }
            pFieldsEdit = fieldsEdit;
        }

        /// <summary>
        /// 创建需要的字段结合
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="sNotNeedFields">格式 以逗号分隔 如:YBBSM,XZQDM 排除这两个字段</param>
        /// <param name="pFieldsEdit"></param>
        public static void CreateFields(IFields fields, string sNotNeedFields, out IFields pFieldsEdit)
        {
            IFieldsEdit fieldsEdit = new FieldsClass();
            try
            {
                for (int i = 0; i < fields.FieldCount; i++)
                {
                    // A null or blank exclusion list means every field is kept, as the else branch
                    // shows.
                    if (!string.IsNullOrWhiteSpace(sNotNeedFields))
                    {
                        // The list is normalised to start and end with a comma. For example,
                        // "YBBSM,XZQDM" becomes ",YBBSM,XZQDM,". On later loop passes the trims
                        // strip those added commas and add them back, so the value stays the same.
                        sNotNeedFields = sNotNeedFields.TrimStart(',').TrimEnd(',');
                        sNotNeedFields = "," + sNotNeedFields + ",";
                        // Wrapping the field name in commas makes the match exact and
                        // case-sensitive. For example, XZQ is not found in ",YBBSM,XZQDM,", but
                        // XZQDM is. Fields with a blank name are also dropped, but only in this
                        // branch.
                        if (!string.IsNullOrWhiteSpace(fields.Field[i].Name) && !sNotNeedFields.Contains("," + fields.Field[i].Name + ","))
                        {
                            fieldsEdit.AddField(fields.Field[i]);
                        }
                    }
                    else
                    {
                        fieldsEdit.AddField(fields.Field[i]);
                    }
                }
                // The out parameter is assigned only on success. If an exception is thrown, it
                // propagates instead.
                pFieldsEdit = fieldsEdit;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 创建图层字段
        /// </summary>
        /// <param name="pFieldsEdit"></param>
        /// <param name="pSpatialReference"></param>
        /// <param name="pGeometryType"></param>
        public static void CreateMainField(IFieldsEdit pFieldsEdit, ISpatialReference pSpatialReference, esriGeometryType esriGeoType)
        {
            // Same result as the other CreateMainField overload, which takes the geometry type and
            // the spatial reference in the opposite order. It adds OBJECTID first, then SHAPE.
            IField pField = new FieldClass();
            ((IFieldEdit)pField).Name_2 = "OBJECTID";
            ((IFieldEdit)pField).Type_2 = esriFieldType.esriFieldTypeOID;
            pFieldsEdit.AddField(pField);
            pField = new FieldClass();
            ((IFieldEdit)pField).Name_2 = "SHAPE";
            ((IFieldEdit)pField).Type_2 = esriFieldType.esriFieldTypeGeometry;
            IFieldEdit2 pFieldEdit = (IFieldEdit2)pField;
            IGeometryDef pGeometryDef = new GeometryDefClass();
            ((IGeometryDefEdit)pGeometryDef).GeometryType_2 = esriGeoType;
            ((IGeometryDefEdit)pGeometryDef).SpatialReference_2 = pSpatialReference;
            pFieldEdit.GeometryDef_2 = pGeometryDef;
            pFieldsEdit.AddField(pField);
        }


        public static IQueryFilter CreateQueryFilter(string strWhere)
        {
            // A blank clause gives null rather than an empty filter. Callers can pass the null
            // straight to search methods to mean every row.
            if (string.IsNullOrWhiteSpace(strWhere))
            {
                return null;
            }
            IQueryFilter iQueryFilter = new QueryFilterClass();
            iQueryFilter.WhereClause = strWhere;
            return iQueryFilter;
        }

        public static ISpatialFilter CreateSpatialFilter(IGeometry pGeo, esriSpatialRelEnum pSpatialRel, string strWhere, string pSpatialResDesc = "")
        {
            // The Relation kind needs a relation description string, so the check throws before
            // any filter object is built when the string is blank.
            if (pSpatialRel == esriSpatialRelEnum.esriSpatialRelRelation && string.IsNullOrWhiteSpace(pSpatialResDesc))
            {
                throw new Exception("创建空间过滤器失败！");
            }
            ISpatialFilter iSpatialFilter = new SpatialFilterClass();
            iSpatialFilter.Geometry = pGeo;
            iSpatialFilter.WhereClause = strWhere;
            iSpatialFilter.SpatialRel = pSpatialRel;
            //如果为关系查询时，必须设置
            if (iSpatialFilter.SpatialRel == esriSpatialRelEnum.esriSpatialRelRelation)
            {
                iSpatialFilter.SpatialRelDescription = pSpatialResDesc;
            }
            return iSpatialFilter;
        }



        /// <summary>
        /// 创建本地工作空间
        /// </summary>
        /// <param name="pPath"></param>
        /// <returns></returns>
        public static IWorkspaceAPI CreateLocalWorkspace(string pPath)
        {
            // The extension is lower-cased, so "A.GDB" and "a.gdb" pick the same factory. Any
            // extension other than .gdb or .mdb gives null.
            var fileext = System.IO.Path.GetExtension(pPath).ToLower();
            switch (fileext)
            {
                case ".gdb":
                    return CreateWorkspace<FileGDBWorkspaceFactoryClass>(pPath);
                case ".mdb":
                    return CreateWorkspace<AccessWorkspaceFactoryClass>(pPath);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 创建工作空间
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pPath"></param>
        /// <returns></returns>
        public static IWorkspaceAPI CreateWorkspace<T>(string pPath) where T : IWorkspaceFactory, new()
        {
            if (string.IsNullOrEmpty(pPath))
            {
                return null;
            }

            try
            {
                // The path is split into its parent folder and its last part. For example,
                // "D:\data\a.gdb" gives the folder "D:\data" and the name "a.gdb", which the
                // factory then creates inside the folder.
                string pDir = System.IO.Path.GetDirectoryName(pPath);
                string pFileName = System.IO.Path.GetFileName(pPath);
                IWorkspaceFactory factory = new T();
                // Create returns only a name object. The workspace itself is obtained by opening
                // that name through IName.
                IWorkspaceName pWsName = factory.Create(pDir, pFileName, null, 0);
                if (pWsName == null)
                {
                    return null;
                }

                IWorkspace pWorkspace = ((IName)pWsName).Open() as IWorkspace;
                // The opened workspace is handed back wrapped in a WorkspaceAPI.
                return new WorkspaceAPI(pWorkspace);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取指定类型的工作空间
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sFilePath"></param>
        /// <returns></returns>
        public static IWorkspaceAPI GetWorkspace<T>(string sFilePath) where T : IWorkspaceFactory, new()
        {
            // An empty path gives null without creating a factory.
            if (string.IsNullOrEmpty(sFilePath))
            {
                return null;
            }
            try
            {
                IWorkspaceFactory factory = new T();
                // Opens an existing workspace at the path. The 0 is the window-handle argument of
                // OpenFromFile.
                IWorkspace pWorkspace = factory.OpenFromFile(sFilePath, 0);
                return new WorkspaceAPI(pWorkspace);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据路径获取工作空间
        /// </summary>
        /// <param name="pPath"></param>
        /// <returns></returns>
        public static IWorkspaceAPI GetWorkspaceByPath(string sFilePath)
        {
            // Uses the same extension dispatch as CreateLocalWorkspace, but opens an existing
            // workspace instead of creating one.
            var fileext = System.IO.Path.GetExtension(sFilePath).ToLower();
            switch (fileext)
            {
                case ".gdb":
                    return GetWorkspace<FileGDBWorkspaceFactoryClass>(sFilePath);
                case ".mdb":
                    return GetWorkspace<AccessWorkspaceFactoryClass>(sFilePath);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 删除当前工作空间对象
        /// </summary>
        /// <param name="pWS"></param>
        /// <returns></returns>
        public static bool DeleteLocalWorkspace(string pPath)
        {
            try
            {
                // An unrecognised extension gives null here, and the method then reports true as
                // if there were nothing to delete. A recognised path that fails to open throws,
                // and the exception is rethrown.
                IWorkspaceAPI pWorkspaceAPI = GetWorkspaceByPath(pPath);
                if (pWorkspaceAPI == null || pWorkspaceAPI.CurrentWorkspace == null)
                {
                    return true;
                }

                IDataset pDataset = pWorkspaceAPI.CurrentWorkspace as IDataset;
                // Deleting the workspace through IDataset removes the whole geodatabase, not just
                // its contents.
                pDataset.Delete();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 判断是否存在指定名称的拓扑
        /// </summary>
        /// <param name="workSpace"></param>
        /// <param name="topologyName"></param>
        /// <returns></returns>
        public static bool ExistTopology(IWorkspace workSpace, string topologyName = "Topology")
        {
            try
            {
                // 判断拓扑是否存在
                IWorkspace2 workspace2 = workSpace as IWorkspace2;
                // Checks by name among the workspace's topology datasets only. Any exception,
                // including one from a null or non-IWorkspace2 workspace, turns into false.
                if (!workspace2.get_NameExists(esriDatasetType.esriDTTopology, topologyName))
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 根据目标格式判断是否存在当前要素数据集
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="dsName"></param>
        /// <returns></returns>
        public static IFeatureDataset GetFeatureDatasetByName(IWorkspace workspace, string dsName)
        {
            IFeatureDataset ds = null;
            // Walks every feature dataset in the workspace. The first one whose unqualified name
            // equals dsName exactly, case included, is returned. If there is no match, the result
            // is null.
            IEnumDataset enumDs = workspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            enumDs.Reset();
            IDataset pDataSet = enumDs.Next();

            while (pDataSet != null)
            {
                // Qualified names are reduced before the comparison. For example, "gis.Roads" is
                // compared as "Roads", so callers pass the bare name.
                if (GetFeatureObjectName(pDataSet.Name).Equals(dsName))
                {
                    ds = (IFeatureDataset)pDataSet;
                    break;
                }
                pDataSet = enumDs.Next();
            }

            // The enumerator is released explicitly, both after a match and after running to the
            // end.
            ComReleaser.ReleaseCOMObject(enumDs);

            return ds;
        }

        /// <summary>
        /// 获取带命名空间的要素类的名字
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        private static String GetFeatureObjectName(String objectName)
        {
            // Keeps the part after the last dot. For example, "db.owner.Roads" gives "Roads"; a
            // name without a dot is returned unchanged.
            int i = objectName.LastIndexOf(".");
            if (i >= 0)
            {
                return objectName.Substring(i + 1);
            }
            return objectName;
        }
        /// <summary>
        /// 判断要素数据集的拓扑中是否存在规则
        /// </summary>
        /// <param name="destDataset"></param>
        /// <returns></returns>
        public static bool IsExistTopologyFeatureClass(IFeatureDataset destDataset)
        {
            // A hard cast is used, so a dataset that does not support ITopologyContainer throws
            // instead of returning false.
            ITopologyContainer topologyContainer = (ITopologyContainer)destDataset;
            if (topologyContainer.TopologyCount <= 0)
            {
                return false;
            }
            int ruleCount = 0;
            // Counts the rules of every topology in the dataset. The result is true as soon as the
            // total is above zero.
            for (int i = 0; i <= topologyContainer.TopologyCount - 1; i++)
            {
                IEnumRule rules = ((ITopologyRuleContainer)topologyContainer.get_Topology(i)).Rules;
                rules.Reset();
                while (rules.Next() != null)
                {
                    ruleCount++;
                }
            }
            return ruleCount > 0;
        }


        /// <summary>
        /// 设置当前工作空间的所有图层坐标系
        /// </summary>
        /// <param name="pWS"></param>
        /// <param name="pSR"></param>
        /// <returns></returns>
        public static void SetGeoDatasetSpatialReference(IWorkspace pWS, ISpatialReference pSR, double pTolerance)
        {
            try
            {
                // The tolerance is written into the caller's spatial reference object. The
                // caller's own reference therefore carries the new XY, Z and M tolerances after
                // this call.
                if (pSR != null)
                {
                    ISpatialReferenceTolerance pSRT = pSR as ISpatialReferenceTolerance;
                    if (pSRT != null)
                    {
                        pSRT.XYTolerance = pTolerance;
                        pSRT.ZTolerance = pTolerance;
                        pSRT.MTolerance = pTolerance;
                    }
                }

                // Feature datasets are handled first, then standalone feature classes. Each geo
                // dataset whose spatial reference is not the same object as pSR is altered.
                IEnumDataset pEnumDS = pWS.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                IDataset pDataset = null;
                if (pEnumDS != null)
                {
                    while ((pDataset = pEnumDS.Next()) != null)
                    {
                        if (pDataset is IGeoDataset && (pDataset as IGeoDataset).SpatialReference != pSR)
                        {
                            (pDataset as IGeoDatasetSchemaEdit).AlterSpatialReference(pSR);
                        }
                    }
                }

                pEnumDS = pWS.get_Datasets(esriDatasetType.esriDTFeatureClass);
                if (pEnumDS != null)
                {
                    while ((pDataset = pEnumDS.Next()) != null)
                    {
                        if (pDataset is IGeoDataset && (pDataset as IGeoDataset).SpatialReference != pSR)
                        {
                            (pDataset as IGeoDatasetSchemaEdit).AlterSpatialReference(pSR);
                        }
                    }
                }

                try
                {
                    // Also writes the values straight into the GDB_SpatialRefs table. For example,
                    // pTolerance 0.001 gives XYUnits 10000 and XYTolerance 0.001. Any SQL failure
                    // is rethrown.
                    pWS.ExecuteSQL(string.Format("UPDATE GDB_SpatialRefs SET XYUnits = {0} ,XYTolerance = {1}", 10 / pTolerance, pTolerance));
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 获取当前工作空间的坐标系
        /// </summary>
        /// <param name="pWS"></param>
        /// <returns></returns>
        public static ISpatialReference GetGeoDatasetSpatialReference(IWorkspace pWS)
        {
            ISpatialReference pSR = null;
            try
            {
                // A null workspace gives null without enumerating anything.
                if (pWS == null)
                {
                    return null;
                }
                IEnumDataset pEnumDS = pWS.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                // A null dataset enumerator falls back to the standalone feature classes. If that
                // enumerator is also null, the result is null.
                if (pEnumDS == null)
                {
                    pEnumDS = pWS.get_Datasets(esriDatasetType.esriDTFeatureClass);
                }
                if (pEnumDS == null)
                {
                    return pSR;
                }
                IDataset pDataset = null;
                // The first geo dataset found wins. Its spatial reference is returned without
                // looking at any others.
                while ((pDataset = pEnumDS.Next()) != null)
                {
                    if (pDataset is IGeoDataset)
                    {
                        return (pDataset as IGeoDataset).SpatialReference;
                    }
                }

                // Reached when no feature dataset yields a spatial reference. The standalone
                // feature classes are then searched the same way.
                pEnumDS = pWS.get_Datasets(esriDatasetType.esriDTFeatureClass);
                if (pEnumDS != null)
                {
                    while ((pDataset = pEnumDS.Next()) != null)
                    {
                        if (pDataset is IGeoDataset)
                        {
                            return (pDataset as IGeoDataset).SpatialReference;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pSR;
        }

        /// <summary>
        /// 压缩AccessDataBase
        /// </summary>
        public static void CompactAccessDataBaseByWorkspace(IWorkspace workspace = null, string mdbPath = "")
        {
            IWorkspaceFactory pWsFactory = null;
            IWorkspace pWs = null;
            IDatabaseCompact pWsCompact = null;

            ComReleaser comreleaser = null;
            // This is the singleton Engine editor. Compacting is refused while any Engine edit
            // session is active.
            var engEdit = new ESRI.ArcGIS.Controls.EngineEditorClass();
            try
            {
                if (engEdit.EditState != esriEngineEditState.esriEngineStateNotEditing)
                {
                    throw new Exception("请先停止编辑！");
                }

                // A passed workspace that supports IDatabaseCompact takes precedence, and mdbPath
                // is then ignored. With neither a usable workspace nor a path, the method returns
                // without doing anything.
                if (workspace != null && workspace is IDatabaseCompact)
                {
                    pWsCompact = (IDatabaseCompact)workspace;
                    // Orphan geometry-column rows are removed before compaction.
                    DeleteNoExistTable(workspace);
                }
                else if (!string.IsNullOrWhiteSpace(mdbPath))
                {
                    // Only the objects opened here go into the ComReleaser, which releases them in
                    // the finally block. A workspace passed in by the caller is not released.
                    comreleaser = new ComReleaser();
                    pWsFactory = new AccessWorkspaceFactoryClass();
                    pWs = pWsFactory.OpenFromFile(mdbPath, 0);
                    pWsCompact = (IDatabaseCompact)pWs;
                    comreleaser.ManageLifetime(pWs);
                    comreleaser.ManageLifetime(pWsFactory);
                    comreleaser.ManageLifetime(pWsCompact);
                    DeleteNoExistTable(pWs);
                }
                else return;

                // Compact runs only when the workspace reports CanCompact. Otherwise the call ends
                // quietly.
                if (pWsCompact != null && pWsCompact.CanCompact())
                {
                    pWsCompact.Compact();
                }
                return;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (comreleaser != null)
                {
                    comreleaser.Dispose();
                }
            }
        }

        private static void DeleteNoExistTable(IWorkspace workspace)
        {
            try
            {
                // Deletes GDB_GeomColumns rows whose table name no longer appears in MSysObjects,
                // the Access system catalog. Any failure is swallowed so that compaction still
                // goes ahead.
                string sql = "DELETE FROM GDB_GeomColumns WHERE TABLENAME NOT IN(SELECT NAME FROM MSysObjects)";
                workspace.ExecuteSQL(sql);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 判断mdb中是否存在当前要素类
        /// </summary>
        /// <param name="featureClassName"></param>
        /// <param name="CurrentWorkspace"></param>
        /// <returns></returns>
        public static bool ExistFeatureClass(string featureClassName, IWorkspace CurrentWorkspace)
        {
            // Wraps the workspace in a new WorkspaceAPI and returns that object's answer.
            return new WorkspaceAPI(CurrentWorkspace).ExistFeatureClass(featureClassName);
        }

        /// <summary>
        /// 压缩ACCESSdatabase
        /// </summary>
        /// <param name="mdbpath"></param>
        public static void CompactAccessDB(string mdbpath)
        {
            // A missing file is a no-op rather than an error.
            if (!File.Exists(mdbpath)) return;
            // The copy gets "Copy" inserted before the extension. For example, "D:\a\db.mdb" gives
            // "D:\a\dbCopy.mdb", and the compacted output below is "D:\a\dbCopy.mdb.bak".
            string sourceFileName = Path.ChangeExtension(mdbpath, null) + "Copy" + Path.GetExtension(mdbpath);
            File.Copy(mdbpath, sourceFileName, true);
            if (!File.Exists(sourceFileName))
                throw new Exception("拷贝数据库失败！");
            string destConnStr = "provider=Microsoft.JET.OLEDB.4.0;Data Source={0}";
            string destFileName = sourceFileName + ".bak";
            // The JRO Jet engine is created late-bound from its ProgID. CompactDatabase is then
            // invoked by reflection with the source and destination connection strings.
            object engine = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
            object[] objArray ={ string.Format(destConnStr, sourceFileName), string.Format(destConnStr, destFileName) };
            engine.GetType().InvokeMember("CompactDatabase", System.Reflection.BindingFlags.InvokeMethod, null, engine, objArray);
            // The uncompacted copy is deleted once compaction has run. If the .bak output is
            // missing, the method throws, leaving the original file untouched.
            File.Delete(sourceFileName);
            if (!File.Exists(destFileName))
                throw new Exception("未找到压缩后的数据库！");
            // The compacted output overwrites the original path, and then the temporary file is
            // removed.
            File.Copy(destFileName, mdbpath, true);
            File.Delete(destFileName);
            ComReleaser.ReleaseCOMObject(engine);
            engine = null;
        }

        /// <summary>
        /// 压缩AccessDataBase
        /// </summary>
        /// <param name="DateFile"></param>
        public static void Compact(string mdbPath)
        {
            // Path-only entry point. It goes through the same editing check and orphan cleanup as
            // the workspace overload.
            CompactAccessDataBaseByWorkspace(null, mdbPath);
        }

        /// <summary>
        /// 获取要素类路径
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static string GetFeatureClassCompletePath(IFeatureClass featureClass)
        {
            // A null feature class gives an empty string.
            string filePath = string.Empty;
            if (featureClass == null)
            {
                return filePath;
            }
            // The feature class is cast to the FeatureClass coclass to reach Workspace, Category
            // and Name.
            FeatureClass dataset = featureClass as FeatureClass;
            //获取当前要素类的工作空间类型（File，ArcSDE，Access）
            switch (dataset.Workspace.Type)
            {
                case esriWorkspaceType.esriFileSystemWorkspace:
                case esriWorkspaceType.esriLocalDatabaseWorkspace:
                    // The category is lower-cased and its spaces removed before the match. For
                    // example, "Shapefile Feature Class" matches, and folder "D:\shp" with class
                    // "roads" gives "D:\shp\roads.shp".
                    if (dataset.Category.ToLower().Replace(" ", "").Contains("shapefile"))
                    {
                        filePath = System.IO.Path.Combine(dataset.Workspace.PathName, dataset.Name + ".shp");
                    }
                    else
                    {
                        // Non-shapefile local classes get the workspace path joined with the class
                        // name. For example, "D:\db.mdb" and "roads" give "D:\db.mdb\roads".
                        filePath = System.IO.Path.Combine(dataset.Workspace.PathName, dataset.Name);
                    }
                    break;
                case esriWorkspaceType.esriFileDatabaseWorkspace:
                    if (featureClass.FeatureDataset != null)
                    {
                        // Inside a feature dataset, the dataset name sits between the workspace
                        // path and the class name. For example, "D:\a.gdb", "DS" and "roads" give
                        // "D:\a.gdb\DS\roads".
                        filePath = System.IO.Path.Combine(dataset.Workspace.PathName, featureClass.FeatureDataset.Name, dataset.Name);
                    }
                    else
                    {
                        filePath = System.IO.Path.Combine(dataset.Workspace.PathName, dataset.Name);
                    }

                    break;
                case esriWorkspaceType.esriRemoteDatabaseWorkspace:
                    // Remote database classes have no file path, so the empty string is returned.
                    break;
            }
            return filePath;
        }

        #region 空间坐标系的比较

        /// <summary>
        /// 两个坐标系比较
        /// </summary>
        /// <param name="pSpatialReference">已经生成的坐标系</param>
        /// <param name="prjectFilePath">.prj文件路径</param>
        /// <returns></returns>
        public static bool SpatialReferenceCompare(ISpatialReference pSpatialReference, string prjectFilePath)
        {
            bool isSameSpatialRef = false;
            try
            {
                // The second argument may be a .prj path or raw PRJ text, because
                // CreteSpatialReference accepts either.
                isSameSpatialRef = SpatialReferenceCompare(pSpatialReference, CreteSpatialReference(prjectFilePath));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isSameSpatialRef;
        }

        /// <summary>
        /// 两个坐标系比较
        /// </summary>
        /// <param name="pSpatialReference1"></param>
        /// <param name="pSpatialReference2"></param>
        /// <returns></returns>
        public static bool SpatialReferenceCompare(ISpatialReference pSpatialReference1, ISpatialReference pSpatialReference2)
        {
            try
            {
                IPRJSpatialReferenceGEN pSpatialRef1 = (IPRJSpatialReferenceGEN)pSpatialReference1;
                IPRJSpatialReferenceGEN pSpatialRef2 = (IPRJSpatialReferenceGEN)pSpatialReference2;
                string prjString1;//prj这种方式进行比较
                string prjString2;
                int bytesWritten1;
                int bytesWritten2;
                // Both references are exported to PRJ text and compared as exact strings after
                // trimming. Only what the PRJ text carries takes part in the comparison. A
                // reference that does not support IPRJSpatialReferenceGEN makes the casts above
                // throw.
                pSpatialRef1.ExportSpatialReferenceToPRJ(out prjString1, out bytesWritten1);
                pSpatialRef2.ExportSpatialReferenceToPRJ(out prjString2, out bytesWritten2);
                if (prjString1.Trim() == prjString2.Trim())//重点：要考虑字符串前面，后面是否有空格。多余的tirm一下
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 两个坐标系比较
        /// </summary>
        /// <param name="pSpatialReference1"></param>
        /// <param name="pSpatialReference2"></param>
        /// <returns></returns>
        public static bool SpatialReferenceCompare2(ISpatialReference pSpatialReference1, ISpatialReference pSpatialReference2)
        {
            // Same comparison as SpatialReferenceCompare, without the try/catch wrapper.
            // Exceptions therefore propagate as thrown.
            IPRJSpatialReferenceGEN pSpatialRef1 = (IPRJSpatialReferenceGEN)pSpatialReference1;
            IPRJSpatialReferenceGEN pSpatialRef2 = (IPRJSpatialReferenceGEN)pSpatialReference2;
            string prjString1;//prj这种方式进行比较
            string prjString2;
            int bytesWritten1;
            int bytesWritten2;
            pSpatialRef1.ExportSpatialReferenceToPRJ(out prjString1, out bytesWritten1);
            pSpatialRef2.ExportSpatialReferenceToPRJ(out prjString2, out bytesWritten2);
            if (prjString1.Trim() == prjString2.Trim())//重点：要考虑字符串前面，后面是否有空格。多余的tirm一下
                return true;
            else
                return false;
        }

        public static bool SpatialReferenceCompareByWkid(int wkid, ISpatialReference pSpatialReference2)
        {
            // Only the factory code is compared. Two references with the same code but different
            // tolerance or resolution count as equal.
            return pSpatialReference2.FactoryCode == wkid;
        }

        /// <summary>
        /// 根据prj投影坐标系文件获取并创建投影坐标系，或创建地理坐标系（要根据prj创建坐标系，投影坐标系或地理坐标系，会加入默认的预算的投影参数，默认的基准面，default，如果是自定义的prj投影坐标系，应用不会出错，但其参数及基准面都不会是prj文件中设定的，这样为什么不用默认的好。 ）
        /// </summary>
        /// <param name="prjFilePath"></param>
        /// <returns></returns>
        public static ISpatialReference CreteSpatialReference(string prjFilePath, double pTolerance = 0.0001)
        {
            try
            {
                ISpatialReferenceFactory2 pSRFty = new SpatialReferenceEnvironmentClass(); //创建坐标参考系统工厂
                ISpatialReference spatialReference;

                // An existing file is read as a .prj file. Any other string is treated as the PRJ
                // text itself.
                if (File.Exists(prjFilePath))
                {
                    spatialReference = pSRFty.CreateESRISpatialReferenceFromPRJFile(prjFilePath);
                    if (spatialReference == null)
                    {
                        throw new Exception("创建源坐标系失败!");
                    }
                    // The tolerance is applied to all three axes, but only in the file branch.
                    // Text input keeps the factory's default tolerances.
                    ISpatialReferenceTolerance spatialReferenceTolerance = spatialReference as ISpatialReferenceTolerance;
                    if (spatialReferenceTolerance != null)
                    {
                        spatialReferenceTolerance.XYTolerance = pTolerance;
                        spatialReferenceTolerance.ZTolerance = pTolerance;
                        spatialReferenceTolerance.MTolerance = pTolerance;
                    }
                }
                else
                {
                    // Single quotes are turned into double quotes before parsing. This lets
                    // callers write the PRJ text with single quotes, for example inside other
                    // strings.
                    prjFilePath = prjFilePath.Replace("'", "\"");
                    int bytesRead;
                    pSRFty.CreateESRISpatialReference(prjFilePath, out spatialReference, out bytesRead);
                }
                return spatialReference;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据默认的编码创建坐标系
        /// </summary>
        /// <param name="WKID"></param>
        /// <returns></returns>
        public static ISpatialReference CreteSpatialReference(int WKID)
        {
            try
            {
                ISpatialReferenceFactory2 pSRFty = new SpatialReferenceEnvironmentClass(); //创建坐标参考系统工厂
                // Builds the spatial reference from its well-known code. The factory throws if the
                // code is unknown.
                return pSRFty.CreateSpatialReference(WKID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据prj投影坐标系文件获取并创建投影坐标系（要根据prj创建坐标系，投影坐标系或地理坐标系，会加入默认的预算的投影参数，默认的基准面，default，如果是自定义的prj投影坐标系，应用不会出错，但其参数及基准面都不会是prj文件中设定的，这样为什么不用默认的好。 ）
        /// </summary>
        /// <param name="prjFilePath"></param>
        /// <returns></returns>
        public static IProjectedCoordinateSystem CreateProjectedCoordinateSystem(string projectPath)
        {
            try
            {
                // The spatial reference is read only for its FactoryCode. A fresh projected system
                // is then built from that code, so tolerances set by CreteSpatialReference and any
                // custom parameters are not carried over.
                ISpatialReference sr = CreteSpatialReference(projectPath);

                ISpatialReferenceFactory2 pSRFty = new SpatialReferenceEnvironmentClass(); //创建坐标参考系统工厂

                IProjectedCoordinateSystem pCoordinateSystem = pSRFty.CreateProjectedCoordinateSystem(sr.FactoryCode);
                if (pCoordinateSystem == null)
                {
                    throw new Exception("创建源坐标系失败!");
                }
                return pCoordinateSystem;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据prj投影坐标系文件获取并创建地理坐标系（要根据prj创建坐标系，投影坐标系或地理坐标系，会加入默认的预算的投影参数，默认的基准面，default，如果是自定义的prj投影坐标系，应用不会出错，但其参数及基准面都不会是prj文件中设定的，这样为什么不用默认的好。 ）
        /// </summary>
        /// <param name="prjFilePath"></param>
        /// <returns></returns>
        public static IGeographicCoordinateSystem CreateGeographicCoordinateSystem(string projectPath)
        {
            try
            {
                // Same route as CreateProjectedCoordinateSystem. The result is rebuilt from the
                // parsed reference's FactoryCode as a geographic system.
                ISpatialReference sr = CreteSpatialReference(projectPath);

                ISpatialReferenceFactory2 pSRFty = new SpatialReferenceEnvironmentClass(); //创建坐标参考系统工厂

                IGeographicCoordinateSystem pCoordinateSystem = pSRFty.CreateGeographicCoordinateSystem(sr.FactoryCode);
                if (pCoordinateSystem == null)
                {
                    throw new Exception("创建源坐标系失败!");
                }
                return pCoordinateSystem;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 默认编码创建地理坐标系
        /// </summary>
        /// <param name="WKID"></param>
        /// <returns></returns>
        public static IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int WKID)
        {
            try
            {
                ISpatialReferenceFactory2 pSRFty = new SpatialReferenceEnvironmentClass(); //创建坐标参考系统工厂

                IGeographicCoordinateSystem pCoordinateSystem = pSRFty.CreateGeographicCoordinateSystem(WKID);
                if (pCoordinateSystem == null)
                {
                    throw new Exception("创建源坐标系失败!");
                }
                return pCoordinateSystem;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 要素类的创建
        /// <summary>
        /// 在数据库中创建要素类
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <param name="FeatureType"></param>
        /// <param name="SHPName"></param>
        /// <param name="lstEntity"></param>
        /// <param name="projectedCoordinateSystem"></param>
        public static IFeatureClass CreateFeatureClass(IWorkspace pWorkspace, string FeatureType, string SHPName, List<DataTypeEntity> lstEntity, IHookHelper m_hookHelper, string projectedCoordinateSystem, double tolerance, IFeatureDataset targetFeatureDataset = null)
        {
            try
            {
                // Starts from the feature class description's required fields, that is the OID and
                // shape fields. The custom fields are then appended to that same collection.
                IFeatureClassDescription featureClassDescription = new FeatureClassDescriptionClass();
                IObjectClassDescription objectClassDescription = (IObjectClassDescription)featureClassDescription;
                IFields requiredFields = objectClassDescription.RequiredFields;
                // The shape field is looked up before SetField adds the custom fields, and its
                // geometry definition is edited in place below.
                int shapeFieldIndex = requiredFields.FindField(featureClassDescription.ShapeFieldName);
                IField shapeField = requiredFields.get_Field(shapeFieldIndex);
                SetField(ref requiredFields, lstEntity);
                IGeometryDefEdit geometryDefEdit = (IGeometryDefEdit)shapeField.GeometryDef;
                // The match is exact and case-sensitive. Any other value, such as "Point" or null,
                // falls to the default and produces polygons.
                switch (FeatureType)
                {
                    case "point":
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPoint;
                        break;
                    case "line":
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolyline;
                        break;
                    case "polygon":
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                        break;
                    default:
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                        break;
                }

                // 如果指定了 要素集 参数时，则不设置Geometry，否则设置Geometry，先设置SR，然后检查Schema，然后创建要素类
                IFeatureWorkspace featureWorkspace = pWorkspace as IFeatureWorkspace;
                // With a target feature dataset, the class is created inside it. In that case
                // projectedCoordinateSystem and tolerance are not applied, and the fields skip the
                // FieldChecker pass.
                if (targetFeatureDataset != null)
                {
                    return targetFeatureDataset.CreateFeatureClass(SHPName, requiredFields, objectClassDescription.InstanceCLSID,
                        objectClassDescription.ClassExtensionCLSID, esriFeatureType.esriFTSimple, featureClassDescription.ShapeFieldName, "");
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(projectedCoordinateSystem))
                    {
                        // Only when a coordinate system path or text is given, the system is
                        // rebuilt from its code and then fitted to the workspace's storage
                        // precision with the given tolerance.
                        geometryDefEdit.SpatialReference_2 = SetXYPrecision(CreateProjectedCoordinateSystem(projectedCoordinateSystem), tolerance, featureWorkspace);

                    }

                    //长度可能由于在arcmap中的字段设置的长度可能大于数据库中字段的限制长度，所以需要进行判断，采取默认字段长度
                    FieldCheckerClass fieldCheckerClass = new FieldCheckerClass();
                    IEnumFieldError enumFieldError = null;
                    IFields validatedFields = null;
                    fieldCheckerClass.ValidateWorkspace = featureWorkspace as IWorkspace;
                    // FieldChecker returns a validated copy of the fields, adjusted for the target
                    // workspace. The error enumeration it fills is not read; creation always uses
                    // validatedFields.
                    fieldCheckerClass.Validate(requiredFields, out enumFieldError, out validatedFields);

                    // 使用修复后的字段集创建要素类
                    return featureWorkspace.CreateFeatureClass(SHPName, validatedFields, objectClassDescription.InstanceCLSID,
                        objectClassDescription.ClassExtensionCLSID, esriFeatureType.esriFTSimple, featureClassDescription.ShapeFieldName, "");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static IFeatureClass CreateShapeFeatureClass(string featureClassType, string saveShapePath, string shapeName, List<DataTypeEntity> lstEntity, string projectedCoordinateSystem)
        {
            IWorkspaceFactory workspaceFactory = null;
            try
            {
                // saveShapePath is a folder: the shapefile workspace is opened on it, and
                // shapeName becomes the file name inside it.
                workspaceFactory = new ShapefileWorkspaceFactoryClass();
                IFeatureWorkspace pWorkSpace = workspaceFactory.OpenFromFile(saveShapePath, 0) as IFeatureWorkspace;


                IFeatureClassDescription featureClassDescription = new FeatureClassDescriptionClass();
                IObjectClassDescription objectClassDescription = (IObjectClassDescription)featureClassDescription;
                IFields requiredFields = objectClassDescription.RequiredFields;
                int shapeFieldIndex = requiredFields.FindField(featureClassDescription.ShapeFieldName);
                IField field = requiredFields.get_Field(shapeFieldIndex);
                SetField(ref requiredFields, lstEntity);
                IGeometryDefEdit geometryDefEdit = (IGeometryDefEdit)field.GeometryDef;
                // Uses the same mapping as CreateFeatureClass: point, line and polygon, with
                // anything else treated as polygon.
                switch (featureClassType)
                {
                    case "point":
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPoint;
                        break;
                    case "line":
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolyline;
                        break;
                    case "polygon":
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                        break;
                    default:
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                        break;
                }

                ISpatialReference spatialReference;
                if (!string.IsNullOrWhiteSpace(projectedCoordinateSystem))
                {
                    // Unlike CreateFeatureClass, the parsed reference is used directly rather than
                    // rebuilt from its code. A reference read from a .prj file therefore keeps the
                    // 0.0001 tolerance set by CreteSpatialReference.
                    spatialReference = CreteSpatialReference(projectedCoordinateSystem);
                    geometryDefEdit.SpatialReference_2 = spatialReference;
                }

                //长度可能由于在arcmap中的字段设置的长度可能大于数据库中字段的限制长度，所以需要进行判断，采取默认字段长度
                FieldCheckerClass pAttriClass = new FieldCheckerClass();
                IEnumFieldError pErrors = null;
                IFields pFields = null;
                pAttriClass.ValidateWorkspace = pWorkSpace as IWorkspace;
                // The shapefile workspace's validation adjusts field names and lengths to its
                // limits before creation.
                pAttriClass.Validate(requiredFields, out pErrors, out pFields);

                return pWorkSpace.CreateFeatureClass(shapeName, pFields, objectClassDescription.InstanceCLSID,
                    objectClassDescription.ClassExtensionCLSID, esriFeatureType.esriFTSimple, featureClassDescription.ShapeFieldName, "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The factory is released even when creation throws.
                ComReleaser.ReleaseCOMObject(workspaceFactory);
            }
        }

        /// <summary>
        /// A null list leaves the fields unchanged. The collection must support IFieldsEdit,
        /// because the new fields are appended to it in list order.
        /// </summary>
        private static void SetField(ref IFields fields, List<DataTypeEntity> lstEntity)
        {
            try
            {
                if (lstEntity == null)
                {
                    return;
                }
                IField pField = new FieldClass();
                IFieldsEdit pFieldsEdit = (IFieldsEdit)fields;
                IFieldEdit pFieldEdit;
                foreach (DataTypeEntity item in lstEntity)
                {
                    pField = new FieldClass();
                    pFieldEdit = (IFieldEdit)pField;
                    // The alias is set only when it is non-blank. Otherwise the field keeps the
                    // alias it gets by default.
                    if (!string.IsNullOrWhiteSpace(item.FieldAliasName))
                    {
                        pFieldEdit.AliasName_2 = item.FieldAliasName;
                    }
                    pFieldEdit.Name_2 = item.DataName;
                    pFieldEdit.Type_2 = item.DataType;
                    // An empty default value is stored as DBNull, so such a field starts with no
                    // default.
                    if (!string.IsNullOrEmpty(item.DefaultValue))
                    {
                        pFieldEdit.DefaultValue_2 = item.DefaultValue; //默认值
                    }
                    else
                    {
                        pFieldEdit.DefaultValue_2 = DBNull.Value;
                    }
                    pFieldEdit.IsNullable_2 = item.AllowNull;
                    // Length and precision are copied for every field, whatever its type.
                    pFieldEdit.Length_2 = item.Length;
                    pFieldEdit.Precision_2 = item.Precision;
                    pFieldsEdit.AddField(pField);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 设置坐标系的XY精度
        /// </summary>
        /// <param name="tolerance"></param>
        /// <param name="spatialReference"></param>
        public static IProjectedCoordinateSystem SetXYPrecision(IProjectedCoordinateSystem spatialReference, double tolerance, IFeatureWorkspace featureWorkspace)
        {
            bool isEightByteCoords = false;
            // Asks the workspace whether it can store high-precision coordinates. If the property
            // is not supported, isEightByteCoords stays false and the low-precision model is used.
            var maxCoordinate = (featureWorkspace as IWorkspaceProperties).get_Property(esriWorkspacePropertyGroupType.esriWorkspaceDDLPropGroup, (int)esriWorkspaceDDLPropertyType.esriWorkspaceDDLPropertyTypeMaxStorageSafeFeatureClassCoordinate);
            if (maxCoordinate.IsSupported)
            {
                isEightByteCoords = Convert.ToBoolean(maxCoordinate.PropertyValue);
            }

            ((IControlPrecision2)spatialReference).IsHighPrecision = isEightByteCoords;
            ((ISpatialReferenceResolution)spatialReference).ConstructFromHorizon();
            ((ISpatialReferenceResolution)spatialReference).SetDefaultXYResolution();
            ISpatialReferenceTolerance spatialReferenceTolerance = (ISpatialReferenceTolerance)spatialReference;
            // A tolerance of 0 means the default XY tolerance. Any other value is used as it is,
            // for example 0.001. Z and M tolerances are not touched.
            if (tolerance == 0.0)
            {
                spatialReferenceTolerance.SetDefaultXYTolerance();
            }
            else
            {
                spatialReferenceTolerance.XYTolerance = tolerance;
            } return spatialReference;
        }
        #endregion


        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="pWorkSpace"></param>
        /// <param name="datasetName"></param>
        /// <param name="featureClassName"></param>
        /// <param name="hookHelper"></param>
        /// <param name="projectedCoordinateSystem"></param>
        /// <returns></returns>
        public static IFeatureClass CreateAnnotationFeatureClass(IWorkspace pWorkSpace, string datasetName, string featureClassName, List<DataTypeEntity> lstEntity, IHookHelper m_hookhelper, string projectedCoordinateSystem)
        {
            try
            {
                // A null workspace throws at once, before any dataset is created.
                if (pWorkSpace == null)
                {
                    throw new Exception("创建数据库失败");
                }
                IFeatureDataset targetFeatureDataset = null;
                // 创建要素集，成功时返回指定的要素集；如果没传要素集参数，则不创建要素集
                if (!string.IsNullOrEmpty(datasetName))
                {
                    targetFeatureDataset = CreateFeatureDataset(pWorkSpace, datasetName, m_hookhelper);
                    if (targetFeatureDataset == null)
                    {
                        throw new Exception("创建要素集失败");
                    }
                }

                // A null targetFeatureDataset creates a standalone annotation class in the
                // workspace.
                return CreateStandardAnnotationClass(pWorkSpace as IFeatureWorkspace, featureClassName, lstEntity, projectedCoordinateSystem, targetFeatureDataset);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 要素类的创建含拓扑关系的时候
        /// </summary>
        /// <param name="pTargetWorkspaceAPI"></param>
        /// <param name="pTargetFeatureDataset"></param>
        /// <param name="featureClassName"></param>
        /// <param name="lstEntity"></param>
        /// <param name="projectedCoordinateSystem"></param>
        /// <returns></returns>
        public static IFeatureClass CreateAnnotationFeatureClass2(IWorkspaceAPI pTargetWorkspaceAPI, IFeatureDataset pTargetFeatureDataset, string featureClassName, List<DataTypeEntity> lstEntity, string projectedCoordinateSystem)
        {
            try
            {
                // The feature dataset is taken as it is and may be null. Only the workspace is
                // checked.
                IWorkspace targetWorkspace = pTargetWorkspaceAPI.CurrentWorkspace;
                if (targetWorkspace == null)
                {
                    throw new Exception("创建数据库失败");
                }
                return CreateStandardAnnotationClass(targetWorkspace as IFeatureWorkspace, featureClassName, lstEntity, projectedCoordinateSystem, pTargetFeatureDataset);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 创建要素集
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="datasetName"></param>
        /// <param name="m_hookHelper"></param>
        /// <returns></returns>
        public static IFeatureDataset CreateFeatureDataset(IWorkspace workspace, string datasetName, IHookHelper m_hookHelper)
        {
            try
            {
                IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;
                //创建坐标系
                IProjectedCoordinateSystem featureFatasetSpatialRef = new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem(m_hookHelper.ActiveView.FocusMap.SpatialReference.FactoryCode);
                bool isEightByteCoords = false;
                // Uses the same precision steps as SetXYPrecision, always with the default XY
                // tolerance.
                var maxCoordinate = (workspace as IWorkspaceProperties).get_Property(esriWorkspacePropertyGroupType.esriWorkspaceDDLPropGroup, (int)esriWorkspaceDDLPropertyType.esriWorkspaceDDLPropertyTypeMaxStorageSafeFeatureClassCoordinate);
                if (maxCoordinate.IsSupported)
                {
                    isEightByteCoords = Convert.ToBoolean(maxCoordinate.PropertyValue);
                }

                ((IControlPrecision2)featureFatasetSpatialRef).IsHighPrecision = isEightByteCoords;
                ((ISpatialReferenceResolution)featureFatasetSpatialRef).ConstructFromHorizon();
                ((ISpatialReferenceResolution)featureFatasetSpatialRef).SetDefaultXYResolution();
                ((ISpatialReferenceTolerance)featureFatasetSpatialRef).SetDefaultXYTolerance();
                // The new dataset is returned; its name is used exactly as given.
                return featureWorkspace.CreateFeatureDataset(datasetName, featureFatasetSpatialRef);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 注记层类的创建

        /// <summary>
        /// 创建注记要素类
        /// </summary>
        /// <param name="pFeatureWorkSpace"></param>
        /// <param name="lstEntity"></param>
        /// <param name="projectedCoordinateSystem"></param>
        /// <param name="targetFeatureDataset"></param>
        /// <returns></returns>
        public static IFeatureClass CreateStandardAnnotationClass(IFeatureWorkspace pFeatureWorkSpace, string SHPName, List<DataTypeEntity> lstEntity, string projectedCoordinateSystem, IFeatureDataset targetFeatureDataset = null)
        {
            //创建注记的属性，针对注记层的属性
            LabelEngineLayerPropertiesClass clsLabelEngineLayerProperties = new LabelEngineLayerPropertiesClass();
            // Sets up a single annotation class named Default.
            IAnnotateLayerProperties annoLayerProp = clsLabelEngineLayerProperties as IAnnotateLayerProperties;
            annoLayerProp.Class = "Default";

            #region 符号相关的处理
            //Create basic symbol for feature class
            //作用：存储所有被引用的符号
            ITextSymbol TextSymbol = ((ILabelEngineLayerProperties)clsLabelEngineLayerProperties).Symbol;
            ISymbolCollection SymbolCollection = new SymbolCollectionClass();
            ISymbolCollection2 symbolCollection2 = (ISymbolCollection2)SymbolCollection;
            ISymbolIdentifier2 symbolID;
            symbolCollection2.AddSymbol((ISymbol)TextSymbol, "Default", out symbolID);
            ((ILabelEngineLayerProperties)clsLabelEngineLayerProperties).SymbolID = symbolID.ID;

            //创建被注记的图层的属性
            IAnnotateLayerPropertiesCollection AnnotateLayerPropertiesCollection;
            AnnotateLayerPropertiesCollection = new AnnotateLayerPropertiesCollectionClass();
            AnnotateLayerPropertiesCollection.Add(annoLayerProp);
            #endregion

            // The reference scale is fixed at 5000 in decimal-degree units, whatever spatial
            // reference is applied below.
            GraphicsLayerScaleClass globalScale = new GraphicsLayerScaleClass();
            globalScale.ReferenceScale = 5000;
            globalScale.Units = esriUnits.esriDecimalDegrees;
            IOverposterProperties overPosterProperty = new BasicOverposterPropertiesClass();//冲突检测的属性

            //创建注记的描述
            AnnotationFeatureClassDescriptionClass annoFCD = new AnnotationFeatureClassDescriptionClass();
            IFeatureClassDescription featureClassDescription = (IFeatureClassDescription)annoFCD;
            IObjectClassDescription objectClassDescription = (IObjectClassDescription)annoFCD;
            IFields requiredFields = objectClassDescription.RequiredFields;
            int lFieldIndex = requiredFields.FindField(featureClassDescription.ShapeFieldName);
            IField pShapeField = requiredFields.get_Field(lFieldIndex);

            IGeometryDef geometryDef = pShapeField.GeometryDef;
            IGeometryDefEdit geometryDefEdit = (IGeometryDefEdit)geometryDef;

            if (!string.IsNullOrWhiteSpace(projectedCoordinateSystem))
            {
                // A tolerance of 0 makes SetXYPrecision use the default XY tolerance. Without a
                // coordinate system string, the description's default geometry definition is used.
                geometryDefEdit.SpatialReference_2 = SetXYPrecision(CreateProjectedCoordinateSystem(projectedCoordinateSystem), 0, pFeatureWorkSpace);
            }
            IAnnotationLayerFactory annoLayerFactory = new FDOGraphicsLayerFactoryClass();
            // The factory creates the annotation feature class, in targetFeatureDataset when one
            // is given, and returns it wrapped in a layer.
            IFeatureLayer featurelayer = (IFeatureLayer)annoLayerFactory.CreateAnnotationLayer(pFeatureWorkSpace, targetFeatureDataset, SHPName, geometryDef, null,
                    AnnotateLayerPropertiesCollection, globalScale,
                 SymbolCollection, false, false, false, true, overPosterProperty, "");

            //设置图层字段
            foreach (var item in lstEntity)
            {
                // Extra fields are added to the class after it is created. lstEntity must not be
                // null here, unlike in SetField.
                featurelayer.FeatureClass.AddField(SetFieldZJ(item));
            }
            return featurelayer.FeatureClass;
        }

        /// <summary>
        /// Same mapping as SetField, but for one entity, and the field is returned instead of being
        /// appended.
        /// </summary>
        public static IField SetFieldZJ(DataTypeEntity lstEntity)
        {
            try
            {
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = (IFieldEdit)pField;
                if (!string.IsNullOrWhiteSpace(lstEntity.FieldAliasName))
                {
                    pFieldEdit.AliasName_2 = lstEntity.FieldAliasName;
                }
                pFieldEdit.Name_2 = lstEntity.DataName;
                pFieldEdit.Type_2 = lstEntity.DataType;
                if (!string.IsNullOrEmpty(lstEntity.DefaultValue))
                {
                    pFieldEdit.DefaultValue_2 = lstEntity.DefaultValue; //默认值
                }
                else
                {
                    pFieldEdit.DefaultValue_2 = DBNull.Value;
                }
                pFieldEdit.IsNullable_2 = lstEntity.AllowNull;
                pFieldEdit.Length_2 = lstEntity.Length;
                pFieldEdit.Precision_2 = lstEntity.Precision;
                return pField;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 创建虚拟图层
        /// </summary>
        /// <param name="DataSetName"></param>
        /// <param name="AliaseName"></param>
        /// <param name="GeometryType"></param>
        /// <param name="PropertyFields"></param>
        /// <returns></returns>
        public static IFeatureLayer CreateFeatureLayerInmemeory(string DataSetName, string AliaseName, ISpatialReference SpatialRef, esriGeometryType GeometryType, IFields PropertyFields)
        {
            //1.创建内存工作空间
            IWorkspaceFactory MWF = new InMemoryWorkspaceFactoryClass();
            // A new in-memory workspace is created on every call. The layer's data therefore lives
            // only in memory and is not shared between calls.
            IWorkspace IMWS = (IWorkspace)((IName)MWF.Create(string.Empty, "MyMemeory", null, 0)).Open();
            //2.创建空间的要素类
            IField pField = new FieldClass();
            IFields pFields = new FieldsClass();
            IFieldsEdit pFieldsEdit = null;
            IFieldEdit pFieldEdit = null;
            IFeatureClass IFC = null;
            IFeatureLayer IFL = null;
            try
            {
                pFieldsEdit = pFields as IFieldsEdit;
                pFieldEdit = pField as IFieldEdit;
                // Geometry fields of PropertyFields are skipped, so the SHAPE field added below is
                // the only geometry field. Any other field, including an OID field, is copied as
                // it is.
                for (int i = 0; i < PropertyFields.FieldCount; i++)
                {
                    if (PropertyFields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry)
                    {
                        pFieldsEdit.AddField(PropertyFields.get_Field(i));
                    }
                }
                IGeometryDef pGeom = new GeometryDefClass();

                #region 对要素类的的几何类型设置

                IGeometryDefEdit pGeometryDefEdit = (IGeometryDefEdit)pGeom;
                // The geometry has no Z or M values, a grid count of 1, and the caller's type and
                // spatial reference.
                pGeometryDefEdit.AvgNumPoints_2 = 5;
                pGeometryDefEdit.GeometryType_2 = GeometryType;
                pGeometryDefEdit.GridCount_2 = 1;
                pGeometryDefEdit.HasM_2 = false;
                pGeometryDefEdit.HasZ_2 = false;
                pGeometryDefEdit.SpatialReference_2 = SpatialRef;
                pFieldEdit.Name_2 = "SHAPE";
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                pFieldEdit.GeometryDef_2 = pGeom;
                pFieldEdit.IsNullable_2 = true;
                pFieldEdit.Required_2 = true;
                pFieldsEdit.AddField(pField);
                #endregion
                // Passing null class IDs creates a simple feature class with the default
                // behaviour. SHAPE is named as its shape field.
                IFC = (IMWS as IFeatureWorkspace).CreateFeatureClass(DataSetName, pFields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
                (IFC as IDataset).BrowseName = DataSetName;
                IFL = new FeatureLayerClass();
                // The layer shows AliaseName, while DataSetName names both the feature class and
                // its browse name.
                IFL.Name = AliaseName;
                IFL.FeatureClass = IFC;
            }
            catch
            { throw; }
            return IFL;
        }

        /// <summary>
        /// 创建空间数据的要素类
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="DataSetName"></param>
        /// <param name="AliaseName"></param>
        /// <param name="GeometryType"></param>
        /// <param name="PropertyFields"></param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureClass(IWorkspace ws, string DataSetName, string AliaseName, ISpatialReference SpatialRef, esriGeometryType GeometryType, IFields PropertyFields)
        {
            // Builds the same field set as CreateFeatureLayerInmemeory: the non-geometry fields of
            // PropertyFields plus one SHAPE field. The class is then created in the given
            // workspace instead of in memory.
            IField pField = new FieldClass();
            IFields pFields = new FieldsClass();
            IFieldsEdit pFieldsEdit = null;
            IFieldEdit pFieldEdit = null;
            IFeatureClass pFC = null;
            try
            {
                pFieldsEdit = pFields as IFieldsEdit;
                pFieldEdit = pField as IFieldEdit;
                for (int i = 0; i < PropertyFields.FieldCount; i++)
                {
                    if (PropertyFields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry)
                    {
                        pFieldsEdit.AddField(PropertyFields.get_Field(i));
                    }
                }
                IGeometryDef pGeom = new GeometryDefClass();

                #region 对要素类的几何类型设置

                IGeometryDefEdit pGeometryDefEdit = (IGeometryDefEdit)pGeom;
                pGeometryDefEdit.AvgNumPoints_2 = 5;
                pGeometryDefEdit.GeometryType_2 = GeometryType;
                pGeometryDefEdit.GridCount_2 = 1;
                pGeometryDefEdit.HasM_2 = false;
                pGeometryDefEdit.HasZ_2 = false;
                pGeometryDefEdit.SpatialReference_2 = SpatialRef;
                pFieldEdit.Name_2 = "SHAPE";
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                pFieldEdit.GeometryDef_2 = pGeom;
                pFieldEdit.IsNullable_2 = true;
                pFieldEdit.Required_2 = true;
                pFieldsEdit.AddField(pField);
                #endregion
                // The workspace must support IFeatureWorkspace. The class is created simple, with
                // null class IDs.
                pFC = (ws as IFeatureWorkspace).CreateFeatureClass(DataSetName, pFields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            }
            catch
            { throw; }
            return pFC;
        }

        #endregion

        #endregion

        #region xml
        public static string SerialzedXMLSer(object obj)
        {
            string result = null;
            try
            {
                // Serialises the object with the ArcObjects XML serializer. Any failure is
                // swallowed, and the result is then null.
                IXMLSerializer xmlSer = new XMLSerializerClass();
                result = xmlSer.SaveToString(obj, null, null);
            }
            catch
            {
            }
            return result;
        }
        public static object DeSerialzedXMLSer(string serStr)
        {
            object obj = null;
            try
            {
                IXMLSerializer xmlSer = new XMLSerializerClass();
                // Returns null when the string cannot be loaded, because all errors are swallowed.
                obj = xmlSer.LoadFromString(serStr, null, null);
            }
            catch
            {
            }
            return obj;
        }
        public static string SerialzedPersist(object obj)
        {
            string result = null;
            try
            {
                // The object is wrapped in an XMLPersistedObject before serialising. The resulting
                // string must be read back with DeSerialzedPersist, because DeSerialzedXMLSer
                // would return the wrapper itself.
                IXMLPersistedObject xmlpo = new XMLPersistedObjectClass();
                xmlpo.Object = obj;
                IXMLSerializer xmlSer = new XMLSerializerClass();
                result = xmlSer.SaveToString(xmlpo, null, null);
            }
            catch
            {
            }
            return result;
        }
        public static object DeSerialzedPersist(string serStr)
        {
            object obj = null;
            try
            {
                IXMLSerializer xmlSer = new XMLSerializerClass();
                // A string that does not load as a persisted-object wrapper gives null from the
                // as-cast. Reading Object then throws, the exception is caught, and the method
                // returns null.
                IXMLPersistedObject xmlpo = xmlSer.LoadFromString(serStr, null, null) as IXMLPersistedObject;
                obj = xmlpo.Object;
            }
            catch
            {
            }
            return obj;
        }
        #endregion
    }
}
