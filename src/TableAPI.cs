/*
 * Wraps the one ITable given to the constructor and does four kinds of work on it. AddRow copies
 * dictionary values into a new row buffer and inserts it through an insert cursor. AddRows turns
 * each DataRow into such a dictionary and calls AddRow once per row. GetData builds a DataTable
 * with one typed column per field and fills it from a search cursor. DelRow finds a row by OID and
 * deletes it. Each method releases the cursor it opened in its finally block, and CloseTable
 * releases the table itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// 属性表相关操作接口类
    /// </summary>
    public class TableAPI : ITableAPI
    {
        /// <summary>
        /// 声明属性表
        /// </summary>
        ITable _CurrentTable;

        /// <summary>
        /// 实例化属性表相关操作接口类
        /// </summary>
        /// <param name="pTable">属性表</param>
        public TableAPI(ITable pTable)
        {
            // The table is stored as given; with null, CloseTable does nothing, AddRow returns
            // null, AddRows returns 0, GetData returns an empty DataTable and DelRow returns
            // false.
            _CurrentTable = pTable;
        }

        /// <summary>
        /// 当前属性表
        /// </summary>
        public ITable ITable
        {
            get { return _CurrentTable; }
        }

        /// <summary>
        /// 关闭属性表
        /// </summary>
        public void CloseTable()
        {
            try
            {
                // _CurrentTable keeps its reference after the release, so later calls on this
                // instance still pass their null checks.
                if (ITable != null)
                {
                    ComReleaser.ReleaseCOMObject(ITable);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 添加行
        /// </summary>
        /// <param name="pKV">字段名-字段值</param>
        /// <returns>新行的OID</returns>
        public object AddRow(Dictionary<string, object> pKV)
        {
            object _Result = null;
            ICursor pCursor = null;
            try
            {
                // A null table or dictionary inserts nothing and returns null.
                if (ITable != null && pKV != null)
                {
                    IRowBuffer pRowBuffer = ITable.CreateRowBuffer();
                    foreach (string key in pKV.Keys)
                    {
                        // Keys with no matching field (FindField gives -1) and fields that are not
                        // editable, such as the OID field, are skipped without error; for
                        // {"OBJECTID": 5, "NAME": "A"} only NAME is written.
                        int index = pRowBuffer.Fields.FindField(key);
                        if (index != -1 && pRowBuffer.Fields.get_Field(index).Editable)
                        {
                            pRowBuffer.set_Value(index, pKV[key]);
                        }
                    }
                    // Insert(true) opens a buffering cursor, so Flush must run before the cursor
                    // is released in finally, or the buffered row may not be written; InsertRow
                    // returns the new row's OID, which AddRow returns.
                    pCursor = ITable.Insert(true);
                    _Result = pCursor.InsertRow(pRowBuffer);
                    pCursor.Flush();
                }
                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pCursor != null)
                {
                    ComReleaser.ReleaseCOMObject(pCursor);
                }
            }
        }

        /// <summary>
        /// 添加行，DataTable的列按名称对应字段
        /// </summary>
        /// <param name="pTable">数据</param>
        /// <returns>添加的行数</returns>
        public object AddRows(DataTable pTable)
        {
            int _Result = 0;
            if (ITable != null && pTable != null)
            {
                foreach (DataRow _DataRow in pTable.Rows)
                {
                    Dictionary<string, object> pKV = new Dictionary<string, object>();
                    foreach (DataColumn _Column in pTable.Columns)
                    {
                        // DBNull cells are left out of the dictionary, so those fields keep
                        // whatever value CreateRowBuffer gave them.
                        if (!(_DataRow[_Column] is DBNull))
                        {
                            pKV[_Column.ColumnName] = _DataRow[_Column];
                        }
                    }
                    // Each row opens and flushes its own insert cursor in AddRow. The count goes
                    // up whether or not a value came back. An exception stops the loop, and rows
                    // inserted before it stay in the table.
                    AddRow(pKV);
                    _Result++;
                }
            }
            return _Result;
        }

        /// <summary>
        /// 获取数据表数据
        /// </summary>
        /// <param name="pWhere">查询条件</param>
        /// <returns>每个字段一列的数据表</returns>
        public DataTable GetData(string pWhere)
        {
            DataTable pResult = new DataTable();
            ICursor pCursor = null;
            try
            {
                if (ITable != null)
                {
                    // Columns are added in field order, which the fill loop below relies on when
                    // it reads values by index.
                    for (int i = 0; i < ITable.Fields.FieldCount; i++)
                    {
                        IField pField = ITable.Fields.get_Field(i);
                        DataColumn _Column = new DataColumn(pField.Name);
                        _Column.Caption = pField.AliasName;
                        switch (pField.Type)
                        {
                            case esriFieldType.esriFieldTypeSmallInteger:
                                _Column.DataType = typeof(short);
                                break;
                            case esriFieldType.esriFieldTypeInteger:
                            case esriFieldType.esriFieldTypeOID:
                                _Column.DataType = typeof(int);
                                break;
                            case esriFieldType.esriFieldTypeSingle:
                                _Column.DataType = typeof(float);
                                break;
                            case esriFieldType.esriFieldTypeDouble:
                                _Column.DataType = typeof(double);
                                break;
                            case esriFieldType.esriFieldTypeDate:
                                _Column.DataType = typeof(DateTime);
                                break;
                            case esriFieldType.esriFieldTypeString:
                                _Column.DataType = typeof(string);
                                break;
                            // Geometry, Blob, Raster, GUID, GlobalID and XML fields fall here and
                            // become object columns.
                            default:
                                _Column.DataType = typeof(object);
                                break;
                        }
                        pResult.Columns.Add(_Column);
                    }

                    // A null filter makes Search return every row; a blank or whitespace-only
                    // condition therefore means no filtering.
                    IQueryFilter pQueryFilter = null;
                    if (!string.IsNullOrWhiteSpace(pWhere))
                    {
                        pQueryFilter = new QueryFilterClass();
                        pQueryFilter.WhereClause = pWhere;
                    }
                    // With recycling off, each NextRow call yields a separate row object.
                    pCursor = ITable.Search(pQueryFilter, false);
                    IRow pRow = null;
                    while ((pRow = pCursor.NextRow()) != null)
                    {
                        DataRow _DataRow = pResult.NewRow();
                        for (int i = 0; i < pResult.Columns.Count; i++)
                        {
                            // Index i addresses the same field in the row as column i in pResult,
                            // because both follow ITable.Fields in order.
                            object value = pRow.get_Value(i);
                            // A null value is not assigned, so the cell keeps the DataRow default
                            // of DBNull.
                            if (value != null)
                            {
                                _DataRow[i] = value;
                            }
                        }
                        pResult.Rows.Add(_DataRow);
                    }
                }
                return pResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pCursor != null)
                {
                    ComReleaser.ReleaseCOMObject(pCursor);
                }
            }
        }

        /// <summary>
        /// 删除行
        /// </summary>
        /// <param name="OID">行OID</param>
        /// <returns>删除成功返回true</returns>
        public bool DelRow(int OID)
        {
            bool _Result = false;
            ICursor pCursor = null;
            try
            {
                if (ITable != null)
                {
                    IQueryFilter pQueryFilter = new QueryFilterClass();
                    // The condition is built by concatenation, for example "OBJECTID = 12" when
                    // the OID field is OBJECTID and OID is 12.
                    pQueryFilter.WhereClause = ITable.OIDFieldName + " = " + OID;
                    pCursor = ITable.Search(pQueryFilter, false);
                    IRow pRow = pCursor.NextRow();
                    // Only the first matching row is deleted; if none matches, nothing is deleted
                    // and the method returns false.
                    if (pRow != null)
                    {
                        pRow.Delete();
                        _Result = true;
                    }
                }
                return _Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pCursor != null)
                {
                    ComReleaser.ReleaseCOMObject(pCursor);
                }
            }
        }
    }
}
