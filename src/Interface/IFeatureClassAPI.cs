using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using System.Data;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// This wraps one IFeatureClass, exposed through FeatureClass, and addresses single features by
    /// integer OID.
    /// </summary>
    public interface IFeatureClassAPI
    {
         IFeatureClass FeatureClass { get; }
     
        /// <summary>
        /// 关闭要素类
        /// </summary>
        /// <returns></returns>
         bool CloseFeatureClass();

        /// <summary>
        /// 查询获取要素集合
        /// </summary>
        /// <param name="pQueryFilter"></param>
        /// <returns></returns>
         List<IFeature> QueryFeatures(IQueryFilter pQueryFilter);

        /// <summary>
        /// IsCut defaults to false, so existing calls keep their current behaviour when it is
        /// omitted.
        /// </summary>
        List<IFeature> SpatialFilterQueryFeatures(ISpatialFilter pFilter, bool IsCut = false);

        /// <summary>
        /// 查询Feature
        /// </summary>
        /// <param name="pQueryFilter"></param>
        /// <param name="pResult"></param>
        /// <returns>受影响行数</returns>
        int QueryFeaturesToDataTable(IQueryFilter pQueryFilter, int pQueryCount, out DataTable pResult,bool IsTrim=true);

        /// <summary>
        /// 通过OID查询
        /// </summary>
        /// <param name="OID"></param>
        /// <returns></returns>
         IFeature GetFeature(int OID);

        /// <summary>
        /// 添加要素
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        bool AddFeature(IFeature pFeature);
        

        /// <summary>
        /// 添加要素并返回IFeature
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns>null:添加失败</returns>
         IFeature AddFeatureAndReturn(IFeature pFeature);

        /// <summary>
        /// 添加要素
        /// </summary>
        /// <param name="pDicData"></param>
        /// <returns></returns>
         bool AddFeature(List<K_Field> pDicData);

        /// <summary>
        /// 获取所有字段
        /// </summary>
        /// <returns></returns>
         List<K_Field> GetFields();

        /// <summary>
        /// 修改要素
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
         bool UpdateFeature(IFeature pFeature);

        /// <summary>
        /// 删除要素
        /// </summary>
        /// <param name="OID"></param>
        /// <returns></returns>
         bool DelFeatures(int OID);
        /// <summary>
        /// 添加字段
        /// </summary>
        /// <param name="pField"></param>
        /// <returns></returns>
        bool AddField(IField pField);

        /// <summary>
        /// 添加字段
        /// </summary>
        /// <param name="pFieldName"></param>
        /// <param name="pFieldType"></param>
        /// <param name="pAliasName"></param>
        /// <returns></returns>
        bool AddField(string pFieldName, esriFieldType pFieldType, string pAliasName);

        /// <summary>
        /// 删除字段
        /// </summary>
        /// <param name="pFieldName"></param>
        /// <returns></returns>
        bool DeleteField(string pFieldName);

       

        /// <summary>
        /// 重命名要素类名称
        /// </summary>
        /// <param name="newName"></param>
        /// <returns></returns>
        bool RenameFeatureClass(string newName);

        /// <summary>
        /// This copies features from pFc, filtered by pFilter. pIsCut has no default here, unlike
        /// IsCut on SpatialFilterQueryFeatures.
        /// </summary>
        bool FcToFc(IFeatureClass pFc, IQueryFilter pFilter, bool pIsCut);

        void AddIndex();
      
         
    }
}
