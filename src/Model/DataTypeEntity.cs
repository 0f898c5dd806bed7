/*
 * Describes one geodatabase field to be created: its esri type, name, alias, nullability, default
 * value, length and precision. Only the Length setter has logic, checking the value against a
 * maximum that depends on DataType, so DataType must be assigned before Length for the check to
 * apply.
 */
using System;
using ESRI.ArcGIS.Geodatabase;

namespace TALDAVEL.Framework.AE.Model
{
    public class DataTypeEntity
    {
        private int length;

        /// <summary>
        /// 数据类型
        /// </summary>
        public esriFieldType DataType { get; set; }

        /// <summary>
        /// 数据字段名
        /// </summary>
        public String DataName { get; set; }

        /// <summary>
        /// 数据字段别名
        /// </summary>
        public String FieldAliasName { get; set; }

        /// <summary>
        /// 是否允许该字段为空
        /// </summary>
        public bool AllowNull { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 数据长度
        /// </summary>
        public int Length
        {
            get { return length; }
            set
            {
                // The checks read DataType at the moment of assignment and test only an upper
                // bound, so a string of 255 throws while 254 is stored. Types other than string,
                // integer and double are stored at any length, as is a DataType still at its
                // default.
                if (this.DataType == esriFieldType.esriFieldTypeString && value > 254)
                {
                    throw new Exception("String类型长度最大值为254");
                }
                if (this.DataType == esriFieldType.esriFieldTypeInteger && value > 9)
                {
                    throw new Exception("Int类型长度最大值为9");
                }
                if (this.DataType == esriFieldType.esriFieldTypeDouble && value > 19)
                {
                    throw new Exception("Double类型长度最大值为19");
                }
                this.length = value;
            }
        }

        /// <summary>
        /// 数据粒度
        /// </summary>
        public int Precision { get; set; }
    }
}
