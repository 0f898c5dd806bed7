/*
 * Pairs a source field name with a target field name, and holds the two field indexes found for
 * them. The names come from the two-argument constructor or the setters. The indexes are only
 * meaningful after a caller such as FieldMappingList.GetIndexOfByName writes them.
 */
namespace TALDAVEL.Framework.AE.Model
{
    public class FieldMapping
    {
        /// <summary>
        /// Both index fields start at 0, which is also a valid field position, so an unfilled
        /// mapping cannot be told apart from one that points at the first field.
        /// </summary>
        private int indexSourceField;
        private int indexTargetField;
        private string sourceFieldName;
        private string targetFieldName;

        /// <summary>
        /// 源数据对应的字段索引
        /// </summary>
        public int IndexSourceField { get { return indexSourceField; } set { indexSourceField = value; } }

        /// <summary>
        /// 输出类的对应字段的索引
        /// </summary>
        public int IndexTargetField { get { return indexTargetField; } set { indexTargetField = value; } }

        public string SourceFieldName { get { return sourceFieldName; } set { sourceFieldName = value; } }
        public string TargetFieldName { get { return targetFieldName; } set { targetFieldName = value; } }
 

        public FieldMapping()
        {
           
        }
        public FieldMapping(string _sourceFieldName,  string _targetFieldName)
        {
            sourceFieldName = _sourceFieldName;
            targetFieldName = _targetFieldName;
        }
    }
}
