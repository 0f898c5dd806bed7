using ESRI.ArcGIS.Geodatabase;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// 字段信息
    /// </summary>
    public class K_Field
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 字段别名
        /// </summary>
        public string AliasName { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        public esriFieldType Type { get; set; }

        /// <summary>
        /// 字段值
        /// </summary>
        public object Value { get; set; }
    }
}
