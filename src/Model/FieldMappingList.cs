/*
 * Groups a source feature class, an output feature class and the list of field-name pairs that
 * link them. GetIndexOfByName looks up each pair's names in the two classes' field sets and writes
 * the positions back into the same FieldMapping objects. It must run before IndexSourceField or
 * IndexTargetField are read, and only after all three members are set, because it dereferences
 * each of them.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using TALDAVEL.Framework.AE.Model;

namespace TALDAVEL.Framework.AE.Model
{
    public class FieldMappingList
    {
        private IFeatureClass inputFeatureClass;//源数据
        private IFeatureClass outputFeatureClass;//输出类
        private List<FieldMapping> fieldMappings;//字段匹配关系
        /// <summary>
        /// 源数据
        /// </summary>
        public IFeatureClass InputFeatureClass { get { return inputFeatureClass; } set { inputFeatureClass = value; } }
        /// <summary>
        /// 输出类
        /// </summary>
        public IFeatureClass OutputFeatureClass { get { return outputFeatureClass; } set { outputFeatureClass = value; } }
        /// <summary>
        /// 字段匹配关系List
        /// </summary>
        public List<FieldMapping> FieldMappings { get { return fieldMappings; } set { fieldMappings = value; } }


        public FieldMappingList()
        { }
        public FieldMappingList(IFeatureClass input, IFeatureClass output, List<FieldMapping> fields)
        {
            try
            {
                inputFeatureClass = input;
                outputFeatureClass = output;
                // The list is kept by reference, so the caller's later changes to it, or to its
                // items, are seen here and by GetIndexOfByName.
                fieldMappings = fields;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// 获取字段名对应的索引
        /// </summary>
        public void GetIndexOfByName()
        {
            try
            {
                // FindField returns -1 for a name the field set does not contain, so a pair whose
                // field is missing on either side ends up with -1 instead of raising an error.
                foreach (FieldMapping fd in fieldMappings)
                {
                    fd.IndexSourceField = inputFeatureClass.Fields.FindField(fd.SourceFieldName);
                    fd.IndexTargetField = outputFeatureClass.Fields.FindField(fd.TargetFieldName);
                }
            }
            catch (Exception)
            {

                throw;
            }

        }
    }
}
