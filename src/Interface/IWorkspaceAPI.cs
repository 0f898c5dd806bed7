using ESRI.ArcGIS.Geometry;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// 二次开发接口基础类
    /// </summary>
    public interface IWorkspaceAPI
    {
        /// <summary>
        /// 获取Workspace
        /// </summary>
        IWorkspace CurrentWorkspace { get; }

        /// <summary>
        /// 打开要素类
        /// </summary>
        IFeatureClassAPI OpenFeatureClass(string pFeatureClassName);

        /// <summary>
        /// This has the same parameter and return type as OpenFeatureClass. Call sites can tell the
        /// two apart only by name.
        /// </summary>
        IFeatureClassAPI OpenFeatureClass2(string pFeatureClassName);


        /// <summary>
        /// 打开要素表
        /// </summary>
        ITableAPI OpenTable(string pTableName);

        /// <summary>
        /// 关闭Workspace
        /// </summary>
        /// <param name="compactAccess">是否释放锁</param>
        /// <returns></returns>
        bool CloseWorkspace(bool compactAccess=true);


        /// <summary>
        /// 创建本地文件空间
        /// </summary>
        /// <param name="pPath"></param>
        /// <returns></returns>
        IWorkspace CreateLocalWorkspace(string pPath);

        /// <summary>
        /// The new() constraint lets the implementation construct the factory itself, so T alone
        /// picks the data format. For example, FileGDBWorkspaceFactoryClass opens a .gdb folder and
        /// ShapefileWorkspaceFactoryClass opens a shapefile directory. The result is a plain
        /// IWorkspace, not an IWorkspaceAPI.
        /// </summary>
        IWorkspace GetWorkspace<T>(string sFilePath) where T : IWorkspaceFactory, new();

        /// <summary>
        /// 删除本地工作空间
        /// </summary>
        /// <param name="pPath"></param>
        /// <returns></returns>
        bool DeleteLocalWorkspace(string pPath);

        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="pFeatureClassName">要素类名称</param>
        /// <param name="pFeatureDataset">数据集(为NULL时，则建在工作空间下)</param>
        /// <param name="pSpatialReference">空间索引</param>
        /// <param name="esriGeoType">建立的要素类型</param>
        /// <param name="pFields">字段（为NULL时，则赋空值）</param>
        IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, IFeatureDataset pFeatureDataset, ISpatialReference pSpatialReference, esriGeometryType esriGeoType = esriGeometryType.esriGeometryPolygon, IFields pFields = null);
        

        /// <summary>
        /// 在工作空间根目录下创建要素类
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        /// <param name="pSpatialReference"></param>
        /// <param name="pFields"></param>
        /// <returns></returns>
        IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, ISpatialReference pSpatialReference, IFields pFields);


        /// <summary>
        /// 创建默认要素类（只包含ESRI默认字段）
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        /// <param name="pSpatialReference"></param>
        /// <param name="pGeometryType"></param>
        /// <returns></returns>
        IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, ISpatialReference pSpatialReference, esriGeometryType pGeometryType);
     

        /// <summary>
        /// 创建要素表
        /// </summary>
        /// <param name="pTableName"></param>
        /// <param name="pFields"></param>
        /// <returns></returns>
        ITableAPI CreateTable(string pTableName, IFields pFields);


        /// <summary>
        /// 获取类型为pDatasetType的要素类名称（根目录下的要素类）
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        Dictionary<string, string> GetFeatureClassName(esriDatasetType pDatasetType);


        /// <summary>
        /// 获取类型为pDatasetType的数据集的名称 及其要素类名称（数据集中的要素类）
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        Dictionary<string, string> GetDataSetAndFeatureClassName(esriDatasetType pDatasetType);

        /// <summary>
        /// 获取对应类型的表名称
        /// </summary>
        /// <param name="pDatasetType">esriDatasetType.esriDTTable</param>
        /// <returns></returns>
        Dictionary<string, string> GetPropertyTable(esriDatasetType pDatasetType);

        /// <summary>
        /// 获取所有要素类
        /// </summary>
        /// <param name="pDatasetType">esriDatasetType.esriDTTable</param>
        /// <returns></returns>
        List<IFeatureClass> GetAllFeatureClass(esriDatasetType pDatasetType);


        /// <summary>
        /// 删除要素类
        /// </summary>
        /// <param name="featureClassName"></param>
        /// <returns></returns>
        bool DeleteFeatureClass(string featureClassName);


        /// <summary>
        /// 存在要素类
        /// </summary>
        /// <param name="featureClassName"></param>
        /// <returns></returns>
        bool ExistFeatureClass(string featureClassName);
    }
}
