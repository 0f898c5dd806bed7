/*
 * Wraps one ArcGIS geodatabase workspace and the factory that opened it, so callers can list,
 * open, create and delete feature classes and tables through one object. The constructors check
 * the path or connection string, pick a workspace factory for the WorkspaceTypeEnum value, and
 * open the workspace from the property set built by propertySet. That property reads StrConn,
 * _workSpaceType and wsFactory, so those three must be assigned before it is read. The listing,
 * open and create methods then work against _CurrentWorkspace. CloseWorkspace releases the COM
 * objects for the workspace and the factory.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesGDB;
using System.IO;
using TALDAVEL.Framework.AE.Enum;

namespace TALDAVEL.Framework.AE
{
    public class WorkspaceAPI : IWorkspaceAPI
    {

        #region 成员变量
        /// <summary>
        /// Raw connection input: a file or folder path for local types, a "key=value;..." string
        /// for SDEConn, or a connection file path for SDEFile. It stays null when the instance is
        /// built from an existing IWorkspace or with no arguments.
        /// </summary>
        string StrConn;
        private WorkspaceTypeEnum _workSpaceType;
        /// <summary>
        /// Set by the constructors and by CreateLocalWorkspace; every listing, open and create
        /// method reads it, so it must be non-null before they run.
        /// </summary>
        private IWorkspace _CurrentWorkspace = null;
        #endregion

        #region 成员属性
        /// <summary>
        /// Only the string-based constructors assign this. It stays null for instances built from
        /// an IWorkspace, which matters because propertySet needs it for the SDEFile case.
        /// </summary>
        public IWorkspaceFactory2 wsFactory { get; private set; }


        /// <summary>
        ///  工作空间类型
        /// </summary>
        public WorkspaceTypeEnum workSpaceType
        {
            get
            {
                return this._workSpaceType;
            }
            set
            {
                // Changing the type after construction changes how propertySet interprets StrConn
                // on its next read, but the workspace already opened is not reopened.
                this._workSpaceType = value;
            }
        }

        /// <summary>
        /// 当前工作空间
        /// </summary>
        public IWorkspace CurrentWorkspace
        {
            get
            {
                return this._CurrentWorkspace;
            }
        }
        #endregion

        #region 辅助属性
        /// <summary>
        /// Rebuilt on every read, so each access returns a new IPropertySet. It returns null when
        /// StrConn is blank, which covers instances that never opened a workspace from a string.
        /// </summary>
        IPropertySet propertySet
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(StrConn))
                {
                    IPropertySet ips = new PropertySetClass();
                    if (_workSpaceType == WorkspaceTypeEnum.SDEConn)
                    {
                        // For example, "SERVER=srv;INSTANCE=5151;USER=u" becomes three properties:
                        // SERVER, INSTANCE and USER.
                        Dictionary<string, string> dic = GetConn(this.StrConn);
                        foreach (var item in dic.Keys)
                        {
                            ips.SetProperty(item, dic[item]);
                        }
                    }
                    else if (_workSpaceType == WorkspaceTypeEnum.SDEFile)
                    {
                        // Here ips is replaced by what the factory reads from the connection file,
                        // so wsFactory must already be assigned before this property is read.
                        ips = wsFactory.ReadConnectionPropertiesFromFile(StrConn);
                    }
                    else
                    {
                        // 添加连接参数
                        ips.SetProperty("DATABASE", StrConn);
                    }
                    // The else branch covers MDBFile, GDBFile and any other type: the whole string
                    // is passed as the DATABASE property.
                    return ips;
                }
                return null;
            }
        }
        /// <summary>
        /// Splits a semicolon-separated "key=value" string into a dictionary that preserves the
        /// original key order and case.
        /// </summary>
        private Dictionary<string, string> GetConn(string pStrConn)
        {
            Dictionary<string, string> dicResult = new Dictionary<string, string>();
            try
            {
                // Empty segments from doubled or trailing semicolons are dropped, so "A=1;;B=2;"
                // yields two items.
                string[] items = pStrConn.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string conn in items)
                {
                    // The count of 2 keeps everything after the first '=' in the value, so
                    // "PWD=a=b" gives key "PWD" and value "a=b".
                    string[] kv = conn.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    // An item with no value, such as "KEY" or "KEY=", produces a one-element array
                    // and throws IndexOutOfRangeException here. A repeated key throws from Add.
                    dicResult.Add(kv[0], kv[1]);
                }
                return dicResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数，根据工作空间类型、连接串创建工作空间类
        /// </summary>
        /// <param name="pStrConnection"></param>
        /// <param name="pWorkspaceType"></param>
        public WorkspaceAPI(string pStrConnection, WorkspaceTypeEnum pWorkspaceType)
        {
            // A missing .mdb file or .gdb folder makes the constructor return without an
            // exception, leaving CurrentWorkspace null. Callers have to check CurrentWorkspace to
            // see whether the open worked.
            try
            {
                if (pWorkspaceType == WorkspaceTypeEnum.MDBFile)
                {
                    if (!File.Exists(pStrConnection))
                    {
                        return;
                    }
                }
                else if (pWorkspaceType == WorkspaceTypeEnum.GDBFile)
                {
                    if (!Directory.Exists(pStrConnection))
                    {
                        return;
                    }
                }

                // This check comes after the File/Directory checks, so for MDBFile and GDBFile an
                // empty path has already returned through those checks.
                if (string.IsNullOrWhiteSpace(pStrConnection)||pWorkspaceType== WorkspaceTypeEnum.Default)
                {
                    return;
                }

                // The order matters: StrConn and the type are set before the factory, and the
                // factory is set before propertySet is read on the Open line.
                this.StrConn = pStrConnection;
                this.workSpaceType = pWorkspaceType;
                wsFactory = WorkspaceFactory.GetWorkspaceFactory(pWorkspaceType);
                if (wsFactory != null && !string.IsNullOrWhiteSpace(this.StrConn))
                {
                    // The second argument of Open is the window handle; 0 means no parent window.
                    _CurrentWorkspace = wsFactory.Open(this.propertySet, 0);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the factory or Open, is rethrown as a plain
                // Exception. Only the inner message text is kept in the new message.
                throw new Exception("打开工作空间失败！" + ex.Message);
            }
        }
        /// <summary>
        /// Same flow as the two-argument constructor. The difference is that IsGDB together with
        /// GDBFile creates the file geodatabase factory through its COM ProgID instead of through
        /// WorkspaceFactory.GetWorkspaceFactory.
        /// </summary>
        public WorkspaceAPI(string pStrConnection, WorkspaceTypeEnum pWorkspaceType, bool IsGDB = false)
        {
            try
            {
                if (pWorkspaceType == WorkspaceTypeEnum.MDBFile)
                {
                    if (!File.Exists(pStrConnection))
                    {
                        return;
                    }
                }
                else if (pWorkspaceType == WorkspaceTypeEnum.GDBFile)
                {
                    if (!Directory.Exists(pStrConnection))
                    {
                        return;
                    }
                }

                if (string.IsNullOrWhiteSpace(pStrConnection) || pWorkspaceType == WorkspaceTypeEnum.Default)
                {
                    return;
                }

                this.StrConn = pStrConnection;
                this.workSpaceType = pWorkspaceType;
                // The type t is null unless both conditions hold. Otherwise it is the COM type
                // registered under the file geodatabase factory ProgID.
                Type t = IsGDB && pWorkspaceType == WorkspaceTypeEnum.GDBFile ? Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory") : null;
                object factoryObj = t == null ? WorkspaceFactory.GetWorkspaceFactory(pWorkspaceType) : Activator.CreateInstance(t);


                // If the created object does not implement IWorkspaceFactory2, wsFactory ends up
                // null and no workspace is opened; no exception is thrown in that case.
                wsFactory = factoryObj as IWorkspaceFactory2;
                if (wsFactory != null && !string.IsNullOrWhiteSpace(this.StrConn))
                {
                    _CurrentWorkspace = wsFactory.Open(this.propertySet, 0);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("打开工作空间失败！" + ex.Message);
            }
        }
        /// <summary>
        /// 根据一个工作环境创建一个工作环境类
        /// </summary>
        /// <param name="pWorkspace"></param>
        public WorkspaceAPI(IWorkspace pWorkspace)
        {
            // Adopts an already open workspace. StrConn, wsFactory and the type stay unset, so
            // propertySet returns null for this instance.
            _CurrentWorkspace = pWorkspace;
        }
        /// <summary>
        /// Leaves every field unset; CreateLocalWorkspace can then assign a workspace afterwards.
        /// </summary>
        public WorkspaceAPI()
        {

        }
        #endregion



        #region 公共方法
        /// <summary>
        /// Builds an alias-to-name map. The key is the feature class alias, or the browse name for
        /// non-feature datasets. The value is the browse name, falling back to Name. Top-level
        /// datasets are added unless the requested type is esriDTFeatureDataset, and feature
        /// classes inside each dataset's Subsets are always added.
        /// </summary>
        public Dictionary<string, string> GetFeatureClassName(esriDatasetType pDatasetType)
        {
            Dictionary<string, string> dicResult = new Dictionary<string, string>();
            IEnumDataset pEnumDataset = _CurrentWorkspace.get_Datasets(pDatasetType);
            if (pEnumDataset == null)
                return dicResult;
            pEnumDataset.Reset();
            IDataset pDataset = pEnumDataset.Next();
            while (pDataset != null)
            {
                if (pDatasetType != esriDatasetType.esriDTFeatureDataset)
                {
                    IFeatureClass pFClass = pDataset as IFeatureClass;
                    // For example, a feature class with alias "道路" and browse name "ROAD" adds the
                    // entry "道路" → "ROAD".
                    string AliasName = (pFClass == null) ? pDataset.BrowseName : pFClass.AliasName;
                    // When two items share a key, the first one found is kept and later ones are
                    // skipped, so no exception is thrown for duplicates.
                    if (!dicResult.Keys.Contains(AliasName))
                        dicResult.Add(AliasName, !string.IsNullOrWhiteSpace(pDataset.BrowseName) ? pDataset.BrowseName : pDataset.Name);
                }

                // Only feature classes from the subsets are added; other child datasets are
                // ignored.
                IEnumDataset subSetDataset = pDataset.Subsets;
                if (subSetDataset != null)
                {
                    IDataset temp = subSetDataset.Next();
                    while (temp != null)
                    {
                        IFeatureClass pFClass = temp as IFeatureClass;
                        if (pFClass != null)
                        {
                            string AliasName = (pFClass == null) ? temp.BrowseName : pFClass.AliasName;
                            if (!dicResult.Keys.Contains(AliasName))
                                dicResult.Add(AliasName, !string.IsNullOrWhiteSpace(temp.BrowseName) ? temp.BrowseName : temp.Name);
                        }
                        temp = subSetDataset.Next();
                    }
                }
                pDataset = pEnumDataset.Next();
            }
            return dicResult;
        }
        /// <summary>
        /// Unlike GetFeatureClassName, this method does not descend into Subsets and uses Add
        /// without checking for an existing key. Two datasets with the same key therefore throw
        /// ArgumentException. For esriDTFeatureDataset, each dataset's browse name becomes both the
        /// key and the value.
        /// </summary>
        public Dictionary<string, string> GetDataSetAndFeatureClassName(esriDatasetType pDatasetType)
        {
            Dictionary<string, string> dicResult = new Dictionary<string, string>();
            IEnumDataset pEnumDataset = _CurrentWorkspace.get_Datasets(pDatasetType);
            if (pEnumDataset == null)
                return dicResult;
            pEnumDataset.Reset();
            IDataset pDataset = pEnumDataset.Next();
            while (pDataset != null)
            {
                if (pDatasetType != esriDatasetType.esriDTFeatureDataset)
                {
                    IFeatureClass pFClass = pDataset as IFeatureClass;
                    dicResult.Add((pFClass == null) ? pDataset.BrowseName : pFClass.AliasName, !string.IsNullOrWhiteSpace(pDataset.BrowseName) ? pDataset.BrowseName : pDataset.Name);
                }
                else
                    dicResult.Add(pDataset.BrowseName, pDataset.BrowseName);
                pDataset = pEnumDataset.Next();
            }
            return dicResult;
        }

        /// <summary>
        /// Returns browse name → browse name pairs, but only when the requested type is
        /// esriDTTable. For any other type the enumeration still runs and the result stays empty. A
        /// repeated browse name throws from Add.
        /// </summary>
        public Dictionary<string, string> GetPropertyTable(esriDatasetType pDatasetType)
        {
            Dictionary<string, string> dicResult = new Dictionary<string, string>();
            var pEnumDataset = _CurrentWorkspace.get_Datasets(pDatasetType);
            if (pEnumDataset == null)
                return dicResult;
            pEnumDataset.Reset();
            IDataset pDataset = null;
            while ((pDataset = pEnumDataset.Next()) != null)
            {
                if (pDatasetType == esriDatasetType.esriDTTable)
                {
                    dicResult.Add(pDataset.BrowseName, pDataset.BrowseName);
                }
            }

            return dicResult;
        }
        /// <summary>
        /// 返回所有要素类名称，默认工作空间中有要素数据集的情况
        /// </summary>
        /// <returns></returns>
        public List<IFeatureClass> GetAllFeatureClass(esriDatasetType pDatasetType)
        {
            // Follows the same traversal as GetFeatureClassName but collects the IFeatureClass
            // objects themselves. For esriDTFeatureDataset only the classes inside each dataset
            // are returned. Nothing is deduplicated, so a class reachable twice appears twice.
            List<IFeatureClass> list = new List<IFeatureClass>();
            IEnumDataset pEnumDataset = _CurrentWorkspace.get_Datasets(pDatasetType);
            if (pEnumDataset == null)
                return list;
            pEnumDataset.Reset();
            IDataset pDataset = pEnumDataset.Next();
            while (pDataset != null)
            {
                if (pDatasetType != esriDatasetType.esriDTFeatureDataset)
                {
                    IFeatureClass pFClass = pDataset as IFeatureClass;
                    if (pFClass != null)
                        list.Add(pFClass);
                }

                IEnumDataset subSetDataset = pDataset.Subsets;
                if (subSetDataset != null)
                {
                    IDataset temp = subSetDataset.Next();
                    while (temp != null)
                    {
                        IFeatureClass pFClass = temp as IFeatureClass;
                        if (pFClass != null)
                            list.Add(pFClass);
                        temp = subSetDataset.Next();
                    }
                }
                pDataset = pEnumDataset.Next();
            }
            return list;

        }
        #endregion

        #region 打开数据集
        /// <summary>
        /// 要素类名称
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        public IFeatureClassAPI OpenFeatureClass(string pFeatureClassName)
        {
            // First checks that a workspace is open, then checks by name through
            // GeoDBAPI.ExistsObjectClass. Each failure becomes an exception with a Chinese
            // message, and it propagates through the catch block that rethrows it.
            try
            {
                if (this.CurrentWorkspace != null)
                {
                    // The cast yields null when the workspace does not implement
                    // IFeatureWorkspace; what ExistsObjectClass does with null is decided in
                    // GeoDBAPI.
                    if (GeoDBAPI.ExistsObjectClass(this.CurrentWorkspace as IFeatureWorkspace, pFeatureClassName))
                    {
                        IFeatureClass pFeatureClass = (this.CurrentWorkspace as IFeatureWorkspace).OpenFeatureClass(pFeatureClassName);
                        return new FeatureClassAPI(pFeatureClass);
                    }
                    else
                    {
                        throw new Exception("指定的要素类不存在！");
                    }

                }
                else
                {
                    throw new Exception("打开要素类前，必须先打开对应的工作空间！");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 请慎用该方法
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        /// <returns></returns>
        public IFeatureClassAPI OpenFeatureClass2(string pFeatureClassName)
        {
            // Same as OpenFeatureClass, except a missing feature class returns null instead of
            // throwing. A missing workspace still throws.
            try
            {
                if (this.CurrentWorkspace != null)
                {
                    if (GeoDBAPI.ExistsObjectClass(this.CurrentWorkspace as IFeatureWorkspace, pFeatureClassName))
                    {
                        IFeatureClass pFeatureClass = (this.CurrentWorkspace as IFeatureWorkspace).OpenFeatureClass(pFeatureClassName);
                        return new FeatureClassAPI(pFeatureClass);
                    }
                }
                else
                {
                    throw new Exception("打开要素类前，必须先打开对应的工作空间！");
                }
                // Reached only when a workspace is open but the name was not found.
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据表名称
        /// </summary>
        /// <param name="pTableName"></param>
        public ITableAPI OpenTable(string pTableName)
        {
            // Works like OpenFeatureClass, but for non-spatial tables, and wraps the result in
            // TableAPI.
            try
            {
                if (this.CurrentWorkspace != null)
                {
                    if (GeoDBAPI.ExistsObjectClass(this.CurrentWorkspace as IFeatureWorkspace, pTableName))
                    {
                        ITable theTable = (this.CurrentWorkspace as IFeatureWorkspace).OpenTable(pTableName);
                        return new TableAPI(theTable);
                    }
                    else
                    {
                        throw new Exception("指定的表不存在！");
                    }

                }
                else
                {
                    throw new Exception("打开表前，必须先打开对应的工作空间！");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion





        #region 其他方法

        /// <summary>
        /// Releases the workspace and then the factory through ComReleaser. The compactAccess
        /// argument is not read. Exceptions from the release are rethrown.
        /// </summary>
        public bool CloseWorkspace(bool compactAccess = true)
        {
            try
            {
                if (_CurrentWorkspace != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(_CurrentWorkspace);

                if (wsFactory != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(wsFactory);

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 创建本地工作空间（文件地理数据库或个人地理数据库）。参数工作空间的路径，根据后缀判断创建哪种类型工作空间。
        /// <para>示例:workspace = CreateLocalWorkspace(@"E:\temp\demToraster.gdb");</para>
        /// 如果创建文件地理数据库，你可以在地理数据库中添加FeatureDataset或Table。| 如果创建个人地理数据库,你应该在个人地理数据库添加空间Feature。
        /// </summary>
        /// <param name="pPath">指定本地工作空间的路径</param>
        public IWorkspace CreateLocalWorkspace(string pPath)
        {
            // The extension is lowercased, so "D:\data\Parcels.GDB" also selects the file
            // geodatabase factory. Any other extension returns null and leaves CurrentWorkspace
            // unchanged.
            string fileExtension = Path.GetExtension(pPath).ToLower();

            switch (fileExtension)
            {
                case ".gdb":
                    // The new workspace replaces CurrentWorkspace, so later create and open calls
                    // on this instance act on it.
                    this._CurrentWorkspace = this.CreateWorkspace<FileGDBWorkspaceFactoryClass>(pPath);
                    return this._CurrentWorkspace;
                case ".mdb":
                    this._CurrentWorkspace = this.CreateWorkspace<AccessWorkspaceFactoryClass>(pPath);
                    return this._CurrentWorkspace;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 创建本地工作空间（文件地理数据库或个人地理数据库）。参数工作空间的路径。需要指定创建工作空间的类型。
        /// <para>示例:workspace = CreateWorkspace<FileGDBWorkspaceFactoryClass>(@"E:\temp\demToraster.gdb");</para>
        /// 如果创建文件地理数据库，你可以在地理数据库中添加FeatureDataset或Table。| 如果创建个人地理数据库,你应该在个人地理数据库添加空间Feature。
        /// </summary>
        /// <typeparam name="T">工作空间类型</typeparam>
        /// <param name="pPath">指定本地工作空间的路径</param>  
        public IWorkspace CreateWorkspace<T>(string pPath) where T : IWorkspaceFactory, new()
        {
            // Creates the workspace on disk and then opens it. Unlike CreateLocalWorkspace, this
            // method does not change CurrentWorkspace.
            if (string.IsNullOrEmpty(pPath)) return null;

            try
            {
                // For example, "D:\data\demo.gdb" is split into parent folder "D:\data" and name
                // "demo.gdb", which are the two arguments Create expects.
                string strPath = Path.GetDirectoryName(pPath);
                string strName = Path.GetFileName(pPath);

                IWorkspaceFactory workspaceFact = new T();
                // The null property set and 0 window handle request default creation options and
                // no parent window.
                IWorkspaceName workspaceName = workspaceFact.Create(strPath, strName, null, 0);

                if (workspaceName == null) return null;
                IName name = workspaceName as IName;
                // IWorkspaceName is only a name object, so it must be opened through IName to get
                // a live workspace.
                return name.Open() as IWorkspace;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 通过文件路径创建并获取工作空间。需要指定创建的工作空间的类型。
        /// <para>示例:IWorkspace workspace = GetWorkspace<FileGDBWorkspaceFactoryClass>(@"E:\temp\demToraster.gdb");</para>
        /// </summary>
        /// <typeparam name="T">工作空间类型</typeparam>
        /// <param name="sFilePath">工作空间文件路径</param>
        /// <returns></returns>
        public IWorkspace GetWorkspace<T>(string sFilePath) where T : IWorkspaceFactory, new()
        {
            // Opens an existing workspace from a path with the factory type T. It returns the
            // workspace without storing it in CurrentWorkspace, and returns null for an empty
            // path.
            if (string.IsNullOrEmpty(sFilePath)) return null;

            IWorkspaceFactory workspaceFact;
            try
            {
                workspaceFact = new T();
                return workspaceFact.OpenFromFile(sFilePath, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 通过文件路径创建并获取工作空间。
        /// <para>根据后缀确定创建工作空间的类型，不需要再传入创建工作空间的类型。</para>
        /// </summary>
        /// <param name="sFilePath">工作空间文件路径</param>
        /// <returns></returns>
        public IWorkspace GetWorkspaceByPath(string sFilePath)
        {
            // Lowercases the extension and chooses the factory type for GetWorkspace. Only ".gdb"
            // and ".mdb" are recognised; anything else returns null.
            string fileExtension = Path.GetExtension(sFilePath).ToLower();

            switch (fileExtension)
            {
                case ".gdb":
                    return this.GetWorkspace<FileGDBWorkspaceFactoryClass>(sFilePath);
                case ".mdb":
                    return this.GetWorkspace<AccessWorkspaceFactoryClass>(sFilePath);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 删除本地工作空间（文件地理数据库或个人地理数据库）。参数工作空间的路径，根据后缀判断创建哪种类型工作空间。
        /// </summary>
        /// <param name="pPath">指定本地工作空间的路径</param>
        public bool DeleteLocalWorkspace(string pPath)
        {
            // Deletes the workspace through IDataset.Delete.
            try
            {
                IWorkspace workspace = null;

                // An open CurrentWorkspace takes precedence, in which case pPath is not used. The
                // path is opened only when this instance holds no workspace.
                if (this._CurrentWorkspace != null)
                {
                    workspace = this._CurrentWorkspace;
                }
                else
                {
                    workspace = this.GetWorkspaceByPath(pPath);
                }

                // An unrecognised extension yields no workspace, and the method still reports
                // true.
                if (workspace == null) return true;

                IDataset pDataset = workspace as IDataset;
                pDataset.Delete();

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 创建要素类。
        /// <para>如果pFields为NULL，则方法内部调用GeoDBAPI.CreateMainField方法创建字段</para>
        /// </summary>
        /// <param name="pFeatureClassName">要素类名称</param>
        /// <param name="pFeatureDataset">要素数据集</param>  
        /// <param name="pSpatialReference">空间坐标系统</param>
        /// <param name="esriGeoType">要素类几何类型，例如点，线，面</param>
        /// <param name="pFields">字段集</param>    
        public IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, IFeatureDataset pFeatureDataset, ISpatialReference pSpatialReference, esriGeometryType esriGeoType = esriGeometryType.esriGeometryPolygon, IFields pFields = null)
        {
            // Creates a simple feature class inside the given feature dataset. Null or empty
            // required arguments return null instead of throwing.
            try
            {
                if (string.IsNullOrEmpty(pFeatureClassName) || pFeatureDataset == null || pSpatialReference == null) return null;
                // When no fields are given, GeoDBAPI.CreateMainField fills in the default field
                // set for the chosen geometry type, which is polygon unless another type is
                // passed.
                if (pFields == null)
                {
                    pFields = new FieldsClass();
                    GeoDBAPI.CreateMainField(pFields as IFieldsEdit, pSpatialReference, esriGeoType);
                }
                // The shape field name passed here is "Shape". The workspace-level overloads below
                // pass "SHAPE".
                return new FeatureClassAPI(pFeatureDataset.CreateFeatureClass(pFeatureClassName, pFields, null, null, esriFeatureType.esriFTSimple, "Shape", ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 创建要素类。
        /// </summary>
        /// <param name="pFeatureClassName">要素类名称</param>
        /// <param name="pSpatialReference">空间坐标系统</param>
        /// <param name="pFields">字段集</param>    
        public IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, ISpatialReference pSpatialReference, IFields pFields)
        {
            // Creates a simple feature class at the root of CurrentWorkspace. It returns null when
            // the name or spatial reference is missing, or when the workspace does not implement
            // IFeatureWorkspace.
            try
            {
                if (String.IsNullOrEmpty(pFeatureClassName) || pSpatialReference == null)
                    return null;

                // With no fields supplied, the default field set is always built for polygons; use
                // the overload that takes esriGeometryType to get another geometry type.
                if (pFields == null)
                {
                    pFields = new FieldsClass();
                    GeoDBAPI.CreateMainField(pFields as IFieldsEdit, esriGeometryType.esriGeometryPolygon, pSpatialReference);
                }

                // The workspace check comes after the field set is built, so a default field set
                // may be made and then left unused.
                IFeatureWorkspace fws = CurrentWorkspace as IFeatureWorkspace;
                if (fws == null)
                    return null;
                else
                {
                    return new FeatureClassAPI(fws.CreateFeatureClass(pFeatureClassName, pFields, null, null, esriFeatureType.esriFTSimple, "SHAPE", ""));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 创建要素类。
        /// </summary>
        /// <param name="pFeatureClassName">要素类名称</param>
        /// <param name="pSpatialReference">空间坐标系统</param>
        /// <param name="pGeometryType">几何类型</param>    
        public IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, ISpatialReference pSpatialReference, esriGeometryType pGeometryType)
        {
            // Always builds its own field set through GeoDBAPI.CreateMainField for pGeometryType,
            // then creates the class at the workspace root as the previous overload does.
            try
            {
                if (String.IsNullOrEmpty(pFeatureClassName) || pSpatialReference == null)
                    return null;
                IFields pFields = new FieldsClass();
                GeoDBAPI.CreateMainField(pFields as IFieldsEdit, pGeometryType, pSpatialReference);
                IFeatureWorkspace fws = CurrentWorkspace as IFeatureWorkspace;
                if (fws == null)
                    return null;
                else
                {
                    return new FeatureClassAPI(fws.CreateFeatureClass(pFeatureClassName, pFields, null, null, esriFeatureType.esriFTSimple, "SHAPE", ""));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 创建独立表。
        /// </summary>
        /// <param name="pTableName">表名称</param> 
        /// <param name="pFields">字段集</param> 
        public ITableAPI CreateTable(string pTableName, IFields pFields)
        {
            // Creates a stand-alone table at the workspace root using the given fields. It returns
            // null for an empty name or a workspace that does not implement IFeatureWorkspace.
            try
            {
                if (String.IsNullOrEmpty(pTableName)) return null;
                IFeatureWorkspace pFWS = CurrentWorkspace as IFeatureWorkspace;
                if (pFWS != null) return new TableAPI(pFWS.CreateTable(pTableName, pFields, null, null, ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return null;
        }


        /// <summary>
        /// 移除要素类
        /// </summary>
        /// <returns></returns>
        public bool DeleteFeatureClass(string featureClassName)
        {
            // Returns true once the search and the SQL cleanup have run, even when no dataset
            // matched the name. It returns false for a missing workspace or name, and when the
            // enumeration or a delete throws.
            if (this.CurrentWorkspace == null || String.IsNullOrEmpty(featureClassName))
            {
                return false;
            }

            try
            {
                IFeatureWorkspace featureWorkspace = this.CurrentWorkspace as IFeatureWorkspace;
                // The enumeration may yield feature dataset names as well as feature class names,
                // so the loop below checks each item's Type and descends into feature datasets.
                IEnumDatasetName pEnumDatasetName = CurrentWorkspace.get_DatasetNames(esriDatasetType.esriDTFeatureClass);
                pEnumDatasetName.Reset();
                IDatasetName datasetName = pEnumDatasetName.Next();//featureClass
                while (datasetName != null)
                {
                    if (datasetName.Type == esriDatasetType.esriDTFeatureDataset)//要素数据集
                    {
                        IEnumDatasetName subFeatureClasss = (datasetName as IFeatureDatasetName).FeatureClassNames;
                        IDatasetName subFeatureClass = subFeatureClasss.Next();
                        while (subFeatureClass != null)
                        {
                            // Name matching here ignores case under the current culture. For
                            // example, "roads" matches a feature class named "ROADS".
                            if (subFeatureClass.Name.Equals(featureClassName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                DeleteByName(featureWorkspace, subFeatureClass);
                                // The break stops searching only the current feature dataset; the
                                // outer loop continues, so a match in another dataset is also
                                // deleted.
                                break;
                            }
                            subFeatureClass = subFeatureClasss.Next();
                        }
                    }
                    //选择出来的要素就是要素类 FileGeodatabase
                    else if (datasetName.Name.Equals(featureClassName, StringComparison.CurrentCultureIgnoreCase))//要素类
                    {
                        // Top-level matches do not break, so every top-level name equal to the
                        // argument is deleted.
                        DeleteByName(featureWorkspace, datasetName);
                    }
                    datasetName = pEnumDatasetName.Next();
                }


                try
                {
                    // Single quotes in the name are doubled, so O'Brien becomes 'O''Brien' inside
                    // the SQL literal.
                    CurrentWorkspace.ExecuteSQL(string.Format("DELETE FROM GDB_GeomColumns WHERE TableName='{0}'", featureClassName.Replace("'", "''")));
                    // The DROP statements run only for names made entirely of letters, digits and
                    // underscores. For "Roads" they drop "RoadsSHAPE_Index" and then "Roads". A
                    // name with a space or a dot skips both statements.
                    if (featureClassName.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
                    {
                        CurrentWorkspace.ExecuteSQL("Drop Table " + featureClassName + "SHAPE_Index");
                        CurrentWorkspace.ExecuteSQL("Drop Table " + featureClassName);
                    }
                }
                catch (Exception)
                {

                }
                // Errors from the SQL steps are swallowed by the inner catch block, so they never
                // change this result.
                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ExistFeatureClass(string featureClassName)
        {
            // Returns false rather than throwing for a missing workspace, a missing name, a null
            // enumeration or any exception raised during the search.
            if (this.CurrentWorkspace == null || String.IsNullOrEmpty(featureClassName))
            {
                return false;
            }
            IEnumDatasetName pEnumDatasetName = null;
            IDatasetName datasetName = null;
            try
            {

                // Uses the same name enumeration as DeleteFeatureClass and stops at the first
                // match.
                pEnumDatasetName = this.CurrentWorkspace.get_DatasetNames(esriDatasetType.esriDTFeatureClass);
                if (pEnumDatasetName == null)
                {
                    return false;
                }
                pEnumDatasetName.Reset();
                while ((datasetName = pEnumDatasetName.Next()) != null)
                {
                    if (datasetName.Type == esriDatasetType.esriDTFeatureDataset)//要素数据集
                    {
                        IEnumDatasetName subFeatureClasss = (datasetName as IFeatureDatasetName).FeatureClassNames;
                        if (subFeatureClasss != null)
                        {
                            subFeatureClasss.Reset();
                            IDatasetName subFeatureClass = null;
                            while ((subFeatureClass = subFeatureClasss.Next()) != null)
                            {
                                // Inside feature datasets the comparison ignores case under the
                                // current culture. The top-level comparison just below uses the
                                // default ordinal Equals, which is case-sensitive.
                                if (featureClassName.Equals(subFeatureClass.Name, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (datasetName.Name.Equals(featureClassName))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void DeleteByName(IFeatureWorkspace pFeaWorkspace, IDatasetName pDatasetName)
        {
            // Deletes by dataset name without opening the dataset. The cast assumes the workspace
            // implements IFeatureWorkspaceManage; if it does not, the call throws and
            // DeleteFeatureClass returns false.
            IFeatureWorkspaceManage pFWM = pFeaWorkspace as IFeatureWorkspaceManage;
            pFWM.DeleteByName(pDatasetName);

        }
        #endregion

    }
}
