using ESRI.ArcGIS.Geodatabase;
using System.Collections.Generic;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// This wraps one table. Rows are removed by integer OID, and AddRows takes a whole DataTable
    /// at once.
    /// </summary>
    public interface ITableAPI
    {
        /// <summary>
        /// The property shares its name with the ITable type, so implementers may need to qualify
        /// the type name.
        /// </summary>
        ITable ITable { get; }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <returns></returns>
        void CloseTable();

        /// <summary>
        /// 添加行
        /// </summary>
        /// <param name="pTable"></param>
        /// <returns></returns>
        object AddRows(System.Data.DataTable pTable);

        /// <summary>
        /// 添加行
        /// </summary>
        /// <param name="pKV"></param>
        /// <returns></returns>
        object AddRow(Dictionary<string, object> pKV);

        /// <summary>
        /// 获取数据表数据
        /// </summary>
        /// <param name="pWhere"></param>
        /// <returns></returns>
        System.Data.DataTable GetData(string pWhere);

        /// <summary>
        /// 删除行
        /// </summary>
        /// <param name="OID"></param>
        /// <returns></returns>
        bool DelRow(int OID);
    }
}
