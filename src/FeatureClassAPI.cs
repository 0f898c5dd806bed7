/*
 * Wraps one ArcObjects feature class, given to the constructor and exposed through FeatureClass,
 * with query, edit and schema helpers. Most of them read or change that class, and FcToFc copies
 * from it into a second class. Queries open a cursor with Search, copy the results into a list or
 * a DataTable, and then release the cursor through ComReleaser. Inserts fill a feature buffer by
 * matching field name and type, push it through a buffered insert cursor, and Flush it so the row
 * is written. Schema changes raise the class to an exclusive schema lock and lower it back to
 * shared in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using System.Data;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geometry;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// 要素信息类
    /// <remarks>
    /// ZLDWDM:地类代码
    /// QSDWDM:权属单位代码
    /// </remarks>
    /// </summary>
    internal class FeatureInfo
    {
        /// <summary>
        /// 地类代码
        /// </summary>
        public string ZLDWDM { get; set; }

        /// <summary>
        /// 权属单位代码
        /// </summary>
        public string QSDWDM { get; set; }

        /// <summary>
        /// Features grouped under the two codes above. This and GeometryList are settable lists
        /// that stay null until assigned, and the class has no behavior of its own.
        /// </summary>
        public List<IFeature> FeatureList { get; set; }

        public List<IGeometry> GeometryList { get; set; }
    }

    /// <summary>
    /// 矢量要素类相关操作接口类
    /// </summary>
    public class FeatureClassAPI : IFeatureClassAPI
    {
        /// <summary>
        /// 声明要素类
        /// </summary>
        IFeatureClass _CurrentFeatureClass;

        /// <summary>
        /// 实例化矢量要素类相关操作接口类
        /// </summary>
        /// <param name="pFeatureClass">要素类</param>
        public FeatureClassAPI(IFeatureClass pFeatureClass)
        {
            // The reference is stored as given, with no null check. Most members test FeatureClass
            // for null and return an empty or false result. GetFeature and AddIndex do not test
            // it.
            _CurrentFeatureClass = pFeatureClass;
        }

        /// <summary>
        /// 关闭要素类
        /// </summary>
        /// <returns></returns>
        public bool CloseFeatureClass()
        {
            try
            {
                if (FeatureClass != null)
                {
                    // Releases the COM reference this wrapper holds. The field itself is not
                    // cleared. The method returns true whether or not there was anything to
                    // release.
                    ComReleaser.ReleaseCOMObject(FeatureClass);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 当前要素类
        /// </summary>
        public IFeatureClass FeatureClass
        {
            get { return _CurrentFeatureClass; }
        }

        /// <summary>
        /// 查询要素
        /// </summary>
        /// <param name="pQueryFilter">查询过滤器</param>
        /// <returns>要素集</returns>
        public List<IFeature> QueryFeatures(IQueryFilter pQueryFilter)
        {
            List<IFeature> _Result = new List<IFeature>();
            try
            {
                // When no feature class is held, the empty list is returned.
                if (FeatureClass != null)
                {
                    // Recycling is off, so every NextFeature call yields a separate feature
                    // object; with recycling on, the list would hold one reused object. A null
                    // filter selects all features.
                    IFeatureCursor fCursor = FeatureClass.Search(pQueryFilter, false);
                    IFeature pFeature = fCursor.NextFeature();
                    while (pFeature != null)
                    {
                        _Result.Add(pFeature);

                        pFeature = fCursor.NextFeature();
                    }
                    // The cursor is released, but the features already collected are separate
                    // objects and are still returned to the caller.
                    ComReleaser.ReleaseCOMObject(fCursor);
                }

                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 空间查询要素
        /// </summary>
        /// <param name="pFilter">过滤器</param>
        /// <returns>要素集合</returns>
        public List<IFeature> SpatialFilterQueryFeatures(ISpatialFilter pFilter, bool IsCut = false)
        {
            List<IFeature> _Result = new List<IFeature>();
            try
            {
                if (FeatureClass != null)
                {
                    // pTopo is null when the filter geometry does not support
                    // ITopologicalOperator, and then no cutting happens even if IsCut is true.
                    // pFilter must not be null, since its Geometry is read before searching.
                    ITopologicalOperator pTopo = pFilter.Geometry as ITopologicalOperator;
                    IFeatureCursor fCursor = FeatureClass.Search(pFilter, false);
                    IFeature pFeature = fCursor.NextFeature();
                    while (pFeature != null)
                    {
                        if (IsCut && pTopo != null)
                        {
                            // Replaces the returned feature's shape with its overlap with the
                            // filter geometry, using the feature's own dimension so a polygon
                            // stays a polygon. Store is not called, so the change exists only on
                            // this in-memory feature unless the caller stores it.
                            pFeature.Shape = pTopo.Intersect(pFeature.ShapeCopy, pFeature.ShapeCopy.Dimension);
                            _Result.Add(pFeature);
                        }
                        else
                        {
                            _Result.Add(pFeature);
                        }

                        pFeature = fCursor.NextFeature();
                    }
                    ComReleaser.ReleaseCOMObject(fCursor);
                }

                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询要素集合返回DataTable
        /// </summary>
        /// <param name="pQueryFilter">查询过滤器</param>
        /// <returns>要素信息</returns>
        public int QueryFeaturesToDataTable(IQueryFilter pQueryFilter, int pQueryCount, out DataTable pResult, bool IsTrim = true)
        {
            // Counts the features read from the cursor, which equals the number of rows added to
            // pResult.
            int _Result = 0;
            try
            {
                pResult = new DataTable();
                if (FeatureClass != null)
                {
                    for (int i = 0; i < FeatureClass.Fields.FieldCount; i++)
                    {
                        IField pField = FeatureClass.Fields.get_Field(i);
                        // Any field whose upper-cased name contains SHAPE is left out, so names
                        // such as SHAPE_Length or SHAPE_Area are dropped along with the geometry
                        // field.
                        if (pField.Name.ToUpper().Contains("SHAPE")) { continue; }
                        DataColumn _Column = new DataColumn();
                        // The source field position is kept on the column because columns can be
                        // skipped or filtered out. Row filling reads values by this stored index,
                        // not by column position. Example: if field 1 is SHAPE, field 2 becomes
                        // column 1 carrying index 2.
                        _Column.ExtendedProperties.Add("index", i);
                        _Column.ColumnName = pField.Name;
                        _Column.Caption = pField.AliasName;

                        #region 设置字段的类型
                        // Unlisted types, and the geometry, blob, raster, GUID, GlobalID and XML
                        // cases, leave DataType at the DataColumn default, which is string.
                        switch (pField.Type)
                        {
                            case esriFieldType.esriFieldTypeSmallInteger://小整数型
                                _Column.DataType = typeof(short);
                                break;
                            case esriFieldType.esriFieldTypeInteger://整数型
                                _Column.DataType = typeof(int);
                                break;
                            case esriFieldType.esriFieldTypeDouble://双精度
                                _Column.DataType = typeof(System.Double);
                                break;
                            case esriFieldType.esriFieldTypeString:
                                _Column.DataType = typeof(string);
                                break;
                            case esriFieldType.esriFieldTypeDate:
                                _Column.DataType = typeof(DateTime);
                                break;
                            case esriFieldType.esriFieldTypeOID:
                                _Column.DataType = typeof(int);
                                break;
                            case esriFieldType.esriFieldTypeGeometry:
                            case esriFieldType.esriFieldTypeBlob:
                            case esriFieldType.esriFieldTypeRaster:
                            case esriFieldType.esriFieldTypeGUID:
                            case esriFieldType.esriFieldTypeGlobalID:
                            case esriFieldType.esriFieldTypeXML:
                                #endregion
                                break;
                        }
                        // The column's read-only flag mirrors the field's Editable flag, so the
                        // OID and other non-editable fields become read-only columns.
                        _Column.ReadOnly = !pField.Editable;
                        if (pQueryFilter != null)
                        {
                            // With a non-empty SubFields list, a column is kept only if its name
                            // matches one of the comma-separated names, compared upper-case after
                            // trimming. For example, SubFields "OBJECTID, Name" keeps the OBJECTID
                            // and Name columns whatever their case. A null filter or a blank
                            // SubFields keeps every non-shape column.
                            if (!string.IsNullOrWhiteSpace(pQueryFilter.SubFields))
                            {
                                if (pQueryFilter.SubFields.ToUpper().Split(',').Select(f => f.Trim()).Contains(_Column.ColumnName.ToUpper()))
                                {
                                    pResult.Columns.Add(_Column);
                                }
                            }
                            else
                            {
                                pResult.Columns.Add(_Column);
                            }
                        }
                        else
                        {
                            pResult.Columns.Add(_Column);
                        }

                        // Each field object is released once its column is built; the DataColumn
                        // holds only copied values.
                        ComReleaser.ReleaseCOMObject(pField);
                    }
                    // The same filter drives the search, so the rows cover exactly the features it
                    // selects, while SubFields has already limited which columns exist.
                    IFeatureCursor fCursor = FeatureClass.Search(pQueryFilter, false);//采用快速搜索方式
                    IFeature pFeature = null;
                    while ((pFeature = fCursor.NextFeature()) != null)
                    {
                        _Result++;

                        using (ComReleaser comReleaser = new ComReleaser())
                        {
                            // Each feature is released when its row is done, since the
                            // non-recycling cursor hands out a new object per row.
                            comReleaser.ManageLifetime(pFeature);

                            DataRow _DataRow = pResult.NewRow();
                            for (int i = 0; i < pResult.Columns.Count; i++)
                            {
                                object valeu = pFeature.get_Value((int)pResult.Columns[i].ExtendedProperties["index"]);
                                // A null value leaves the cell at its default, DBNull.
                                if (valeu == null) { continue; }
                                // A value whose text contains this fixed date string is stored as
                                // DBNull. The test uses the value's culture-formatted text, so it
                                // matches only when the current culture prints dates in this form.
                                if (valeu.ToString().Contains("1899/12/30 0:00:00"))
                                {
                                    valeu = DBNull.Value;
                                }
                                // With IsTrim, string values lose leading and trailing white
                                // space. Otherwise they pass through unchanged.
                                if (valeu is string)
                                {
                                    if (IsTrim)
                                    {
                                        valeu = (valeu as string).ToString().Trim();
                                    }
                                    else
                                    {
                                        valeu = (valeu as string);
                                    }

                                }
                                // An int column accepts a non-int value only if its text parses as
                                // an integer. A short or a numeric string is stored, while DBNull,
                                // whose text is empty, fails, so the cell stays empty instead of
                                // raising a conversion error.
                                if (pResult.Columns[i].DataType == typeof(int) && !(valeu is int))
                                {
                                    int flag = 0;
                                    if (int.TryParse(valeu.ToString(), out flag))
                                    {
                                        _DataRow[i] = valeu;
                                    }
                                }
                                else
                                {
                                    _DataRow[i] = valeu;
                                }
                            }
                            pResult.Rows.Add(_DataRow);

                        }
                    }
                    // Released after all rows are copied; the table holds plain .NET values and no
                    // COM references.
                    ComReleaser.ReleaseCOMObject(fCursor);
                }

                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取要素
        /// </summary>
        /// <param name="OID"></param>
        /// <returns></returns>
        public IFeature GetFeature(int OID)
        {
            // Passes the OID straight to the feature class. If no feature class is held this
            // raises NullReferenceException, and any lookup error propagates from ArcObjects.
            return FeatureClass.GetFeature(OID);
        }

        /// <summary>
        /// 添加要素
        /// </summary>
        /// <param name="pFeature">要素</param>
        /// <returns>成功添加OID</returns>
        public bool AddFeature(IFeature pFeature)
        {
            bool _Result = false;
            IFeatureCursor bufferCursor = null;
            try
            {
                if (FeatureClass != null)
                {
                    using (ComReleaser comReleaser = new ComReleaser())
                    {
                        IFeatureBuffer _FeatureBuffer = FeatureClass.CreateFeatureBuffer();
                        comReleaser.ManageLifetime(_FeatureBuffer);

                        // ShapeCopy gives the buffer its own geometry, so later edits to the
                        // source feature's shape do not reach the new row.
                        _FeatureBuffer.Shape = pFeature.ShapeCopy;
                        for (int i = 0; i < _FeatureBuffer.Fields.FieldCount; i++)
                        {
                            IField field1 = _FeatureBuffer.Fields.get_Field(i);
                            // Only editable fields are copied, which leaves the OID and other
                            // fields the class maintains to the target. SHAPE is skipped because
                            // the geometry was set just above.
                            if (field1.Editable && field1.Name.ToUpper() != "SHAPE")
                            {
                                int index = pFeature.Fields.FindField(field1.Name.ToString());
                                // A field is copied only when the source has a field with the same
                                // name and the same esriFieldType. For example, a target Integer
                                // field CODE stays at its default when the source CODE is a
                                // String.
                                if (index != -1 && pFeature.Fields.get_Field(index).Type == field1.Type)
                                {
                                    _FeatureBuffer.set_Value(i, pFeature.get_Value(index));
                                }
                            }
                        }
                        // Insert(true) opens a buffered cursor, so InsertFeature may only queue
                        // the row and Flush is what writes it. The ComReleaser frees both the
                        // buffer and the cursor when the using block ends, even on error.
                        bufferCursor = FeatureClass.Insert(true);
                        comReleaser.ManageLifetime(bufferCursor);

                        bufferCursor.InsertFeature(_FeatureBuffer);
                        pFeature = _FeatureBuffer as IFeature;
                        bufferCursor.Flush();

                        // True means the insert and the flush returned without error. False is
                        // returned only when no feature class is held.
                        _Result = true;
                    }
                }
                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 添加要素
        /// </summary>
        /// <param name="pFeature">要素</param>
        /// <returns>成功添加返回FEATURE</returns>
        public IFeature AddFeatureAndReturn(IFeature pFeature)
        {
            IFeature _Result = null;
            IFeatureCursor bufferCursor = null;
            try
            {
                if (FeatureClass != null)
                {
                    IFeatureBuffer _FeatureBuffer = FeatureClass.CreateFeatureBuffer();
                    // Simplify runs on the copy, so the source feature's geometry is left as it
                    // was. The copy must support ITopologicalOperator2 for the cast to succeed.
                    IGeometry m_geo = pFeature.ShapeCopy;
                    (m_geo as ITopologicalOperator2).Simplify();
                    _FeatureBuffer.Shape = m_geo;
                    for (int i = 0; i < _FeatureBuffer.Fields.FieldCount; i++)
                    {
                        IField field1 = _FeatureBuffer.Fields.get_Field(i);
                        if (field1.Editable && field1.Name.ToUpper() != "SHAPE")
                        {
                            int index = pFeature.Fields.FindField(field1.Name.ToString());
                            if (index != -1 && pFeature.Fields.get_Field(index).Type == field1.Type)
                            {
                                _FeatureBuffer.set_Value(i, pFeature.get_Value(index));
                            }
                        }
                    }
                    bufferCursor = FeatureClass.Insert(true);
                    // InsertFeature returns the new object ID as an object. Flush must come before
                    // GetFeature so the buffered row exists when it is read back.
                    var oid = bufferCursor.InsertFeature(_FeatureBuffer);
                    bufferCursor.Flush();
                    ComReleaser.ReleaseCOMObject(_FeatureBuffer);
                    // The returned feature is a fresh object read from the class, carrying the
                    // values the class assigned, such as the new OID, rather than the buffer
                    // itself.
                    _Result = FeatureClass.GetFeature(Convert.ToInt32(oid));
                }
                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The cursor is released in finally on both success and failure. The buffer is
                // released only on the success path.
                if (bufferCursor != null)
                {
                    ComReleaser.ReleaseCOMObject(bufferCursor);
                }
            }
        }

        /// <summary>
        /// 添加要素
        /// </summary>
        /// <param name="pDicData">字段数据</param>
        /// <returns></returns>
        public bool AddFeature(List<K_Field> pDicData)
        {
            bool _Result = false;
            IFeatureCursor bufferCursor = null;
            try
            {
                if (FeatureClass != null)
                {
                    IFeatureBuffer _FeatureBuffer = FeatureClass.CreateFeatureBuffer();
                    for (int i = 0; i < _FeatureBuffer.Fields.FieldCount; i++)
                    {
                        IField field = _FeatureBuffer.Fields.get_Field(i);
                        if (field.Editable)
                        {
                            // Fields are matched by name ignoring case; if the list holds
                            // duplicate names, the first entry wins.
                            K_Field data = pDicData.FirstOrDefault(e => e.Name.ToUpper() == field.Name.ToUpper());
                            if (data != null)
                            {
                                // The entry's Type must equal the field's esriFieldType exactly,
                                // and DBNull values are skipped, so those fields keep their buffer
                                // defaults. The shape field gets geometry only if an entry names
                                // it and carries the geometry type.
                                if (data.Type == field.Type)
                                {
                                    if (!(data.Value is DBNull))
                                        _FeatureBuffer.set_Value(i, data.Value);
                                }
                            }
                        }

                    }
                    // As in the other insert paths, Flush writes the buffered row before the
                    // cursor is released in finally.
                    bufferCursor = FeatureClass.Insert(true);
                    bufferCursor.InsertFeature(_FeatureBuffer);
                    bufferCursor.Flush();

                    _Result = true;
                }
                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (bufferCursor != null)
                {
                    ComReleaser.ReleaseCOMObject(bufferCursor);
                }
            }
        }

        /// <summary>
        /// 获取要素的字段信息
        /// </summary>
        /// <returns>字段信息</returns>
        public List<K_Field> GetFields()
        {
            List<K_Field> _Result = new List<K_Field>();
            try
            {
                if (FeatureClass != null)
                {
                    // Every field is listed in schema order, including the shape and OID fields,
                    // with its name, alias and type. No feature values are read.
                    for (int i = 0; i < FeatureClass.Fields.FieldCount; i++)
                    {
                        K_Field _Field = new K_Field()
                        {
                            Name = FeatureClass.Fields.get_Field(i).Name,
                            AliasName = FeatureClass.Fields.get_Field(i).AliasName,
                            Type = FeatureClass.Fields.get_Field(i).Type,
                        };
                        _Result.Add(_Field);
                    }
                }

                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 更新要素
        /// </summary>
        /// <param name="pFeature">要素</param>
        /// <returns></returns>
        public bool UpdateFeature(IFeature pFeature)
        {
            bool _Result = false;
            try
            {
                // The update runs only when pFeature.Class is this very feature class object. The
                // comparison is by reference, so a feature whose Class is any other object makes
                // the method return false without changes.
                if (FeatureClass != null &&
                    pFeature != null &&
                    FeatureClass == pFeature.Class)
                {
                    // The stored row is fetched again by OID and the incoming values are copied
                    // onto it, so pFeature itself is never stored. Fields follow the same
                    // editable, same-name, same-type rule as AddFeature.
                    IFeature _DefFeature = GetFeature(pFeature.OID);

                    _DefFeature.Shape = pFeature.ShapeCopy;
                    for (int i = 0; i < _DefFeature.Fields.FieldCount; i++)
                    {
                        IField field1 = _DefFeature.Fields.get_Field(i);
                        if (field1.Editable && field1.Name.ToUpper() != "SHAPE")
                        {
                            int index = pFeature.Fields.FindField(field1.Name.ToString());
                            if (index != -1 && pFeature.Fields.get_Field(index).Type == field1.Type)
                            {
                                _DefFeature.set_Value(i, pFeature.get_Value(index));
                            }
                        }
                    }
                    // Store writes the refetched feature's new shape and copied fields together.
                    _DefFeature.Store();

                    _Result = true;
                }

                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 删除要素
        /// </summary>
        /// <param name="OID">要素OID</param>
        /// <returns></returns>
        public bool DelFeatures(int OID)
        {
            bool _Result = false;
            try
            {
                if (FeatureClass != null)
                {
                    // The feature is fetched by OID and deleted. A failed lookup or delete
                    // propagates as an exception, so false only means no feature class is held.
                    IFeature _Feature = FeatureClass.GetFeature(OID);
                    _Feature.Delete();
                    _Feature.Store();

                    _Result = true;
                }

                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 添加字段
        /// </summary>
        /// <param name="pField">字段信息集合</param>
        /// <returns>如果数据已经存在，则添加fasle</returns>
        public bool AddField(IField pField)
        {
            // Without ISchemaLock support the method returns false and changes nothing.
            ISchemaLock pSchemaLock = FeatureClass as ISchemaLock;
            try
            {
                if (pSchemaLock == null) { return false; }
                pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                // If a field with this name already exists, the schema is left unchanged and the
                // result is still true. So true means the field is present afterwards.
                if (FeatureClass.Fields.FindField(pField.Name) == -1)
                {
                    FeatureClass.AddField(pField);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The lock is returned to shared on every path that obtained a lock interface,
                // including when the exclusive request or AddField throws.
                if (pSchemaLock != null)
                {
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                }
            }
        }

        /// <summary>
        /// 添加字段
        /// </summary>
        /// <param name="pFieldName">字段名</param>
        /// <param name="pFieldType">字段类型</param>
        /// <param name="pAliasName">字段简称</param>
        /// <returns>如果数据已经存在，则添加fasle</returns>
        public bool AddField(string pFieldName, esriFieldType pFieldType, string pAliasName)
        {
            ISchemaLock pSchemaLock = FeatureClass as ISchemaLock;
            try
            {
                // A blank name returns false before any lock is taken.
                if (pSchemaLock == null || string.IsNullOrWhiteSpace(pFieldName)) { return false; }
                if (FeatureClass.Fields.FindField(pFieldName) == -1)
                {
                    IFieldEdit pField = new Field() as IFieldEdit;
                    pField.Name_2 = pFieldName;
                    pField.AliasName_2 = pAliasName;
                    pField.Type_2 = pFieldType;
                    // The exclusive lock is taken only when the field is missing and about to be
                    // added. The finally block still sets a shared lock even when no exclusive
                    // lock was requested.
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                    FeatureClass.AddField(pField);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pSchemaLock != null)
                {
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                }
            }
        }

        /// <summary>
        /// 重命名要素类
        /// </summary>
        /// <param name="newName">新名称</param>
        /// <returns></returns>
        public bool RenameFeatureClass(string newName)
        {
            bool _Result = false;
            ISchemaLock pSchemaLock = null;
            try
            {
                if (FeatureClass == null) { return _Result; }

                IDataset pDs = FeatureClass as IDataset;
                // When the dataset cannot be renamed, the method returns false without touching
                // locks.
                if (pDs != null && pDs.CanRename())
                {
                    pSchemaLock = FeatureClass as ISchemaLock;
                    if (pSchemaLock != null)
                    {
                        pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                    }


                    // Rename runs under the exclusive lock, which the finally block lowers back to
                    // shared after the return.
                    pDs.Rename(newName);
                    return true;
                }
                return _Result;
            }
            catch (Exception ex)
            {
                // Failures are rethrown as a new Exception whose message holds the current browse
                // name, the requested name and the original message. The original exception object
                // is not attached.
                throw new Exception("重命名要素类(" + (FeatureClass as IDataset).BrowseName + "-" + newName + ")失败：" + ex.Message);
            }
            finally
            {
                if (pSchemaLock != null)
                {
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                }
            }
        }

        /// <summary>
        /// 删除字段
        /// </summary>
        /// <param name="pFieldName">字段名</param>
        /// <returns> 如果数据不存在则返回false</returns>
        public bool DeleteField(string pFieldName)
        {
            ISchemaLock pSchemaLock = FeatureClass as ISchemaLock;
            try
            {
                if (pSchemaLock == null) { return false; }
                pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                // A missing field counts as success: true is returned, and the lock is still
                // lowered in finally.
                int fieldIndex = FeatureClass.FindField(pFieldName);
                if (fieldIndex == -1) { return true; }
                FeatureClass.DeleteField(FeatureClass.Fields.get_Field(fieldIndex));
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pSchemaLock != null)
                {
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                }
            }
        }

        /// <summary>
        /// 要素类数据复制-当前要素类到要素类
        /// </summary>
        /// <param name="pFc">要素集</param>
        /// <param name="pIsCut">是否裁剪</param>
        /// <returns></returns>
        public bool FcToFc(IFeatureClass pFc, IQueryFilter pFilter, bool pIsCut)
        {
            IFeatureCursor pSearch = null;
            IFeatureCursor pInsert = null;
            try
            {
                if (FeatureClass == null || pFc == null) { return false; }

                //获取目标要素类的字段对应源要素类的Index
                Dictionary<int, int> targetFieldToIn_FeaClsFieldIndex = new Dictionary<int, int>();
                // The map runs from target field index (key) to source field index (value). A
                // target field is skipped if it is the shape field, if its name contains the shape
                // field's name (for example SHAPE_Length when the shape field is SHAPE), if it is
                // the OID field, or if it is not editable.
                for (int i = 0; i < pFc.Fields.FieldCount; i++)
                {
                    IField pField = pFc.Fields.get_Field(i);
                    if (pField.Name == pFc.ShapeFieldName || pField.Name.Contains(pFc.ShapeFieldName) || pField.Name == pFc.OIDFieldName || !pField.Editable) { continue; }
                    int index = FeatureClass.Fields.FindField(pField.Name);
                    // A target field with no namesake in the source can still map through its
                    // alias. For example, a target field whose alias is "Code" maps to a source
                    // field with that same alias. No type check is made when mapping.
                    if (index == -1) { index = FeatureClass.Fields.FindFieldByAliasName(pField.AliasName); }
                    if (index == -1) { continue; }
                    targetFieldToIn_FeaClsFieldIndex.Add(i, index);
                }

                IFeatureClassLoad pFeaClassLoad = pFc as IFeatureClassLoad;
                if (pFeaClassLoad != null)
                {
                    // Load-only mode is set on the target before inserting and turned off after
                    // flushing. The catch block also turns it off, so a failure does not leave the
                    // target in that mode.
                    pFeaClassLoad.LoadOnlyMode = true;
                }
                // A recycling cursor is used. Each feature's values are copied into the buffer and
                // inserted before the next NextFeature call replaces them.
                pSearch = FeatureClass.Search(pFilter, true);
                IFeature pFeature = null;
                // One buffer serves every insert. The shape and the mapped fields are overwritten
                // for each feature, while unmapped fields keep their initial values.
                IFeatureBuffer pBuffer = pFc.CreateFeatureBuffer();
                pInsert = pFc.Insert(true);
                while ((pFeature = pSearch.NextFeature()) != null)
                {
                    //复制字段信息到pBuffer
                    pBuffer.Shape = pFeature.ShapeCopy;
                    // Cutting applies only when the filter is spatial and pIsCut is true. Features
                    // for which FeatureAPI.IsInterSect returns false are skipped, and the rest get
                    // the shape returned by FeatureAPI.InterSect instead of the full copy.
                    if (pFilter is ISpatialFilter && pIsCut)
                    {
                        if (!FeatureAPI.IsInterSect((pFilter as ISpatialFilter).Geometry, pFeature.ShapeCopy))
                        {
                            continue;
                        }
                        pBuffer.Shape = FeatureAPI.InterSect(pFeature.ShapeCopy, (pFilter as SpatialFilter).Geometry);
                    }

                    foreach (int fieldIndex in targetFieldToIn_FeaClsFieldIndex.Keys)
                    {
                        pBuffer.set_Value(fieldIndex, pFeature.get_Value(targetFieldToIn_FeaClsFieldIndex[fieldIndex]));
                    }
                    pInsert.InsertFeature(pBuffer);
                }
                // Flush writes the buffered inserts, and load-only mode is cleared only after it.
                pInsert.Flush();
                ComReleaser.ReleaseCOMObject(pBuffer);

                if (pFeaClassLoad != null)
                {
                    pFeaClassLoad.LoadOnlyMode = false;
                }

                return true;
            }
            catch (Exception)
            {
                if (pFc is IFeatureClassLoad)
                {
                    (pFc as IFeatureClassLoad).LoadOnlyMode = false;
                }
                // The exception is rethrown unchanged once load-only mode has been cleared.
                throw;
            }
            finally
            {
                // Both cursors are released on every exit path, including the early false return
                // where neither was opened.
                ComReleaser.ReleaseCOMObject(pSearch);
                ComReleaser.ReleaseCOMObject(pInsert);
            }
        }

        /// <summary>
        /// 重建空间索引
        /// </summary>
        /// <returns></returns>
        public void AddIndex()
        {
            try
            {
                //快速搜索模式会利用索引，重建索引会消除删除的无效数据(尤其是分幅数据)
                IIndex pIndex = this._CurrentFeatureClass.Indexes.FindIndexesByFieldName(_CurrentFeatureClass.ShapeFieldName).Next();
                // The same IIndex object is dropped and then added back, so the rebuilt index
                // keeps its definition. Dropping it first is what forces the rebuild.
                this._CurrentFeatureClass.DeleteIndex(pIndex);
                this._CurrentFeatureClass.AddIndex(pIndex);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
