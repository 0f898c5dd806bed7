/*
 * Wraps common geodatabase tasks: choosing a workspace factory for a storage kind, creating
 * feature and annotation classes, and bracketing edits. CreateFeatureClass replaces any class with
 * the same name, starts from a description's required fields, copies in the input shape definition
 * plus a filtered set of input fields with names cut to 10 characters, then creates the class.
 * CreateFeatureClassAnno validates fields and creates an annotation class, adding a default symbol
 * and label properties when none are given. BeginEdit and EndEdit are called in pairs on the same
 * dataset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using TALDAVEL.Framework.AE.Enum;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Carto;
using stdole;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// 数据库存储模式工厂
    /// </summary>
    public class WorkspaceFactory
    {
        /// <summary>
        /// Returns a new factory instance on every call. SDEConn and SDEFile share the SDE factory,
        /// and RasterConn and RasterFile share the raster factory. Any value without a case returns
        /// null, so callers must check the result.
        /// </summary>
        public static IWorkspaceFactory2 GetWorkspaceFactory(WorkspaceTypeEnum c)
        {
            switch (c)
            {
                case WorkspaceTypeEnum.SDEConn:
                    return new SdeWorkspaceFactoryClass();
                case WorkspaceTypeEnum.ShapeFile:
                    return new ShapefileWorkspaceFactoryClass();
                case WorkspaceTypeEnum.CADFile:
                    return new CadWorkspaceFactoryClass();
                case WorkspaceTypeEnum.MDBFile:
                    return new AccessWorkspaceFactoryClass();
                case WorkspaceTypeEnum.GDBFile:
                    return new FileGDBWorkspaceFactoryClass();
                case WorkspaceTypeEnum.RasterConn:
                    return new RasterWorkspaceFactoryClass();
                case WorkspaceTypeEnum.SDEFile:
                    return new SdeWorkspaceFactoryClass();
                case WorkspaceTypeEnum.RasterFile:
                    return new RasterWorkspaceFactoryClass();
                case WorkspaceTypeEnum.SQLite:
                    return new SqlWorkspaceFactoryClass();
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// 创建ArcGIS矢量数据
        /// </summary>
        /// <param name="pFeatureWorkspace">数据工作空间</param>
        /// <param name="pFeatureDataSet">数据集所在的数据集</param>
        /// <param name="pFields">数据集中字段(没有Objectid，Shape，Area，Length字段)</param>
        /// <param name="sFeatureClassName">要创建的数据集的名称</param>
        /// <param name="format">数据文件类型（目前支持CAD和GDB）</param>
        public IFeatureClass CreateFeatureClass(IFeatureWorkspace pFeatureWorkspace, IFeatureDataset pFeatureDataSet, IFields pFields, string sFeatureClassName, WorkspaceTypeEnum format)
        {
            // With no workspace or no fields, returns null before touching any data; the class
            // name itself is not checked.
            if (pFeatureWorkspace == null || pFields == null)
                return null;

            //1.判断数据库中是否存在该要素类，如果存在则删除
            var ws = pFeatureWorkspace as IWorkspace2;
            IFeatureClass oldFClass;
            // An existing feature class with the same name is deleted together with its data,
            // before the new definition is built; the check only runs when the workspace supports
            // IWorkspace2.
            if (ws != null && IsExistFeatureClass(ws, sFeatureClassName, out oldFClass))
            {
                (oldFClass as IDataset).Delete();
            }
            //2.要素类定义
            IFeatureClassDescription pFeatureClassDes = new FeatureClassDescriptionClass();
            // The description supplies the required fields, the instance and extension CLSIDs and
            // the shape field name, all of which the final create call uses.
            IObjectClassDescription pOCDescription = (IObjectClassDescription)pFeatureClassDes;

            //3.使用字段校验器验证字段集中的字段合法性
            //如果字段不合法，需要对字段进行剪裁或别的处理    
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            IFields inFields = null, pValidatedFields = null;
            pFieldChecker.ValidateWorkspace = pFeatureWorkspace as IWorkspace;
            inFields = pFields;
            // The new class's field set is the description's own required-field set, edited in
            // place through IFieldsEdit; copied input fields are appended to it.
            pValidatedFields = pOCDescription.RequiredFields; ;
            IFieldsEdit esriFieldEdit = pValidatedFields as IFieldsEdit;
            //AddField shap
            List<string> fieldNameArray = new List<string>();
            // Position 1 of the required fields is expected to be the geometry field, and the type
            // test guards that before its definition is replaced.
            IField pField = pValidatedFields.get_Field(1);
            if (pField.Type == esriFieldType.esriFieldTypeGeometry)
            {
                // The input fields must contain a field named Shape; its geometry type and spatial
                // reference are copied into a new geometry definition for the output shape field.
                var tempField = (inFields.get_Field(inFields.FindField("Shape"))) as IFieldEdit;
                (pField as IFieldEdit).Name_2 = "Shape";
                (pField as IFieldEdit).Type_2 = esriFieldType.esriFieldTypeGeometry;
                IFieldEdit pGeomFieldEdit = pField as IFieldEdit;
                IGeometryDef gemtryDef = new GeometryDefClass();
                (gemtryDef as IGeometryDefEdit).GeometryType_2 = tempField.GeometryDef.GeometryType;
                (gemtryDef as IGeometryDefEdit).SpatialReference_2 = tempField.GeometryDef.SpatialReference;
                pGeomFieldEdit.GeometryDef_2 = gemtryDef;
            }

            // An input field is copied only if no field with the same name, ignoring case, is
            // already in the output set and its alias has no dot.
            for (int i = 0; i < inFields.FieldCount; i++)
            {
                IField pTempField = inFields.get_Field(i);
                //优化判断是否存在字段
                if (IsExist(pTempField.Name, pValidatedFields) == false && !pTempField.AliasName.Contains("."))
                {
                    //如果创建数据源为文件数据库或个人数据库则不能用原有的Shape字段，
                    //创建为Cad数据源的话可以用原有的Shape字段，不然Cad出来的数据的图形范围会不正确
                    if (!((format == WorkspaceTypeEnum.MDBFile || format == WorkspaceTypeEnum.GDBFile) && pTempField.Name.ToUpper().Contains("SHAPE")))
                    {
                        //1、FID字段禁止导入; 
                        //2、SE_ANNO_CAD_DATA字段禁止导入; 
                        //3、Geometry字段禁止导入
                        if (!pTempField.Name.ToUpper().Contains("FID") && !pTempField.Name.ToUpper().Contains("SE_ANNO_CAD_DATA") && pTempField.Type != esriFieldType.esriFieldTypeGeometry && pTempField.Name.ToUpper() != "LAST_EDITED_USER")
                        {
                            // The field is cloned so that renaming and the length change act on
                            // the copy, not on the input field set.
                            IFieldEdit fldTemp = (pTempField as IClone).Clone() as IFieldEdit;
                            fldTemp.Length_2 = pTempField.Length;
                            // Names longer than 10 characters are cut to 10, and a counter
                            // replaces the tail until the name is not among those already added.
                            // Example: ROAD_NAME_CN becomes ROAD_NAME_; a later ROAD_NAME_EN also
                            // cuts to ROAD_NAME_, which is taken, so it becomes ROAD_NAME1, and a
                            // third would become ROAD_NAME2.
                            if (pTempField.Name.Length > 10)
                            {
                                string temp = pTempField.Name.Substring(0, 10);
                                int i_temp = 1;
                                while (fieldNameArray.Contains(temp))
                                {
                                    string i_str = i_temp.ToString();
                                    // The counter's digit count decides how much is removed: at 10
                                    // the name keeps 8 characters and gets 10 appended, so the
                                    // result stays 10 characters long.
                                    temp = temp.Remove(10 - i_str.Length) + i_str;
                                    i_temp++;
                                }
                                fldTemp.Name_2 = temp;
                            }
                            else
                            {
                                fldTemp.Name_2 = pTempField.Name;
                            }
                            // The test is case-sensitive and uses the possibly shortened name; a
                            // field that is left out is also not recorded in fieldNameArray for
                            // later clash checks.
                            if (!fldTemp.Name.Contains("st_area") && !fldTemp.Name.Contains("st_length"))//要素类中不允许出现STArea及STLength名称
                            {
                                fieldNameArray.Add(fldTemp.Name);
                                esriFieldEdit.AddField(fldTemp);
                            }


                        }
                    }

                }
            }

            //4.创建
            IFeatureClass pFeatureClass = null;
            // A given dataset takes precedence over the workspace, and the class is created as a
            // simple feature type with an empty configuration keyword.
            if (pFeatureDataSet != null)
            {
                pFeatureClass = pFeatureDataSet.CreateFeatureClass(sFeatureClassName, pValidatedFields, pOCDescription.InstanceCLSID,
                    pOCDescription.ClassExtensionCLSID, esriFeatureType.esriFTSimple, pFeatureClassDes.ShapeFieldName, "");
            }
            else if (pFeatureDataSet == null && pFeatureWorkspace != null)
            {
                pFeatureClass = pFeatureWorkspace.CreateFeatureClass(sFeatureClassName, pValidatedFields, pOCDescription.InstanceCLSID,
                    pOCDescription.ClassExtensionCLSID, esriFeatureType.esriFTSimple, pFeatureClassDes.ShapeFieldName, "");
            }
            return pFeatureClass;
        }
        /// <summary>
        /// 检查制定数据集是否存在
        /// </summary>
        /// <param name="pWorkspace">数据空间</param>
        /// <param name="sFeatureClassName">数据集名称</param>
        /// <returns>存在返回true</returns>
        private bool IsExistFeatureClass(IWorkspace2 pWorkspace, string sFeatureClassName, out IFeatureClass pFeatureClass)
        {
            // Only feature-class names are checked; on a match the class is opened and handed back
            // through the out parameter, otherwise the out value is null.
            bool bExisting = pWorkspace.get_NameExists(esriDatasetType.esriDTFeatureClass, sFeatureClassName);
            if (bExisting)
            {
                var pFeaWorkspace = pWorkspace as IFeatureWorkspace;
                pFeatureClass = pFeaWorkspace.OpenFeatureClass(sFeatureClassName);
                return bExisting;
            }
            else
            {
                pFeatureClass = null;
                return bExisting;
            }
        }

        private bool IsExist(string name, IFields fields)
        {
            // A case-insensitive linear search that returns true at the first matching name and
            // false for an empty field set.
            for (int i = 0; i < fields.FieldCount; i++)
            {
                if (name.Equals(fields.get_Field(i).Name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                else
                {
                    continue;
                }

            }
            return false;
        }
        #region 创建注记用的方法
        /// <summary>
        /// 创建ArcGIS注记数据
        /// </summary>
        /// <param name="pWorkspace">数据工作空间</param>
        /// <param name="pFeatureDataSet">数据集所在的数据集</param>
        /// <param name="pFields">数据集中字段(没有Objectid，Shape，Area，Length字段)</param>
        /// <param name="pAnnoFeatureClassName">要创建的数据集的名称</param>
        public IFeatureClass CreateFeatureClassAnno(IWorkspace pWorkspace, IFeatureDataset pFeatureDataSet, IFeatureClass pFeatureClassRelated, IFields pFields,
            ISpatialReference pSpatialReference, double pScale, string pAnnoFeatureClassName, ISymbolCollection symbolCollection, IAnnotateLayerPropertiesCollection annoPropsColl)
        {
            // Returns null when there is no workspace or no name. The workspace must support
            // IFeatureWorkspaceAnno, or the cast that follows throws.
            if (pWorkspace == null || String.IsNullOrEmpty(pAnnoFeatureClassName))
                return null;
            IFeatureWorkspaceAnno pFWA = (IFeatureWorkspaceAnno)pWorkspace;
            IGraphicsLayerScale pGraphicLayerScale = new GraphicsLayerScaleClass();
            IGeoDataset pGeoDataSet = (IGeoDataset)pFeatureDataSet;
            //pGraphicLayerScale属性赋值
            pGraphicLayerScale.Units = esriUnits.esriMeters;
            // This reference scale, in meters, is shared by the new class and by any default label
            // properties built below.
            pGraphicLayerScale.ReferenceScale = pScale;
            // A missing symbol collection is replaced by one holding the default text symbol at ID
            // 0, which is the SymbolID the default label properties refer to.
            if (symbolCollection == null)
            {
                symbolCollection = new SymbolCollectionClass();
                symbolCollection.set_Symbol(0, (ISymbol)CreateDefaultTextSymbol());
            }
            // Missing label properties are replaced by a single default class built from the same
            // graphics layer scale.
            if (annoPropsColl == null)
            {
                annoPropsColl = new AnnotateLayerPropertiesCollectionClass();
                annoPropsColl.Add(CreateDefaultAnnotationLayerPro(pGraphicLayerScale));
            }
            IFeatureClassDescription pFCDescription = new AnnotationFeatureClassDescriptionClass();
            IObjectClassDescription pOCDescription = (IObjectClassDescription)pFCDescription;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            IEnumFieldError ppEnumFieldError = null;
            IFields pValidatedFields = null;
            // Field validation runs against the dataset's workspace when the class goes into a
            // dataset, otherwise against the given workspace.
            if (pFeatureDataSet != null)
            {
                pFieldChecker.ValidateWorkspace = pFeatureDataSet.Workspace;
            }
            else
            {
                pFieldChecker.ValidateWorkspace = pWorkspace;
            }

            // Validate produces a corrected copy of pFields plus an error list. The errors are not
            // read, and only a null result stops creation.
            pFieldChecker.Validate(pFields, out ppEnumFieldError, out pValidatedFields);
            if (pValidatedFields == null)
                return null;
            IFeatureClass pFeatureClass = null;
            // Creates the annotation class in the given dataset, tied to pFeatureClassRelated; any
            // exception from the call is rethrown unchanged to the caller.
            try
            {
                pFeatureClass = pFWA.CreateAnnotationClass(pAnnoFeatureClassName, pValidatedFields,
                pOCDescription.InstanceCLSID, pOCDescription.ClassExtensionCLSID, pFCDescription.ShapeFieldName, "",
                pFeatureDataSet, pFeatureClassRelated, annoPropsColl, pGraphicLayerScale, symbolCollection, true);
            }
            catch (Exception ex)
            {
                throw;
            }
            return pFeatureClass;
        }

        /// <summary>
        /// 创建默认的符号
        /// </summary>
        /// <returns></returns>
        private ITextSymbol CreateDefaultTextSymbol()
        {
            //字体设置
            TextSymbolClass pTextSymbol = new TextSymbolClass();
            // Default symbol: 9-point Courier New in RGB 150,0,0, unrotated, left to right,
            // baseline and full alignment, character spacing 200, normal case.
            IFontDisp pFont = new StdFontClass() as IFontDisp;
            pFont.Name = "Courier New";
            pFont.Size = 9;
            pTextSymbol.Font = pFont;
            //颜色设置
            IRgbColor pRgbColor = new RgbColorClass();
            pRgbColor.Red = 150;
            pRgbColor.Green = 0;
            pRgbColor.Blue = 0;
            pTextSymbol.Color = pRgbColor;
            //角度
            pTextSymbol.Angle = 0;
            //从左到右
            pTextSymbol.RightToLeft = false;
            //垂直位置
            pTextSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVABaseline;
            //水平位置
            pTextSymbol.HorizontalAlignment = esriTextHorizontalAlignment.esriTHAFull;
            //字符间距
            pTextSymbol.CharacterSpacing = 200;
            //大小写
            pTextSymbol.Case = esriTextCase.esriTCNormal;
            return pTextSymbol;
        }
        /// <summary>
        /// 创建注记图层属性
        /// </summary>
        /// <param name="graphicLayerScale"></param>
        /// <returns></returns>
        private IAnnotateLayerProperties CreateDefaultAnnotationLayerPro(IGraphicsLayerScale graphicLayerScale)
        {
            // Default label properties for feature-linked annotation: labels are displayed, and
            // unplaced labels are created as elements but not added to the graphics container.
            LabelEngineLayerPropertiesClass pLableEngineLayerPro = new LabelEngineLayerPropertiesClass();
            pLableEngineLayerPro.FeatureLinked = true;
            pLableEngineLayerPro.AddUnplacedToGraphicsContainer = false;
            pLableEngineLayerPro.CreateUnplacedElements = true;
            pLableEngineLayerPro.DisplayAnnotation = true;
            pLableEngineLayerPro.UseOutput = true;
            //类别为”Annotation Class 1“        
            IAnnotateLayerProperties pAnnoProp = pLableEngineLayerPro;
            pAnnoProp.Class = "Annotation Class 1";
            //建立保存注记引擎类，可以保存前台显示的VB.NET表达式
            IAnnotationExpressionEngine pAnnoExpressionEng = new AnnotationVBScriptEngineClass();
            ILabelEngineLayerProperties pLabelProp = pAnnoProp as ILabelEngineLayerProperties;
            //将labelengeine的类属性设为我们刚才实例化的AnnotationVBScript的类
            pLabelProp.ExpressionParser = pAnnoExpressionEng;
            // Label text is the DESCRIPTION field read through the VBScript engine, so the related
            // class needs a field by that name for labels to have text.
            pLabelProp.Expression = "[DESCRIPTION]";

            //表达式是否为简单表达式
            pLabelProp.IsExpressionSimple = true;
            pLabelProp.Offset = 0;
            //符号ID为0
            pLabelProp.SymbolID = 0;
            //写符号属性
            pLabelProp.Symbol = this.CreateDefaultTextSymbol();
            IAnnotateLayerTransformationProperties pAnnoTranProps = pAnnoProp as IAnnotateLayerTransformationProperties;
            // Reference scale and units are copied from the graphics layer scale, so the labels
            // and the class share one reference scale.
            pAnnoTranProps.ReferenceScale = graphicLayerScale.ReferenceScale;
            pAnnoTranProps.Units = graphicLayerScale.Units;
            pAnnoTranProps.ScaleRatio = 1;
            return pAnnoProp;
        }
        #endregion
        /// <summary>
        /// 开始编辑操作
        /// </summary>
        /// <param name="pDataSet"></param>
        /// <returns></returns>
        public static bool BeginEdit(IDataset pDataset)
        {
            // Opens an edit session when none is running, then opens an edit operation. Returns
            // false when the dataset has no workspace or no session could be started.
            IWorkspace pWorkspace = pDataset.Workspace;
            if (pWorkspace == null)
                return false;

            // The workspace must support IWorkspaceEdit; the result of this cast is used without a
            // null test.
            IWorkspaceEdit pWorkspaceEdit = (pWorkspace as IFeatureWorkspace) as IWorkspaceEdit;
            if (!pWorkspaceEdit.IsBeingEdited())
            {
                //判断数据版本是否注册，如果数据没注册，那么写操作不要另起一个写Session，这样效率更高
                IVersionedObject pVersionedObject = pDataset as IVersionedObject;
                // Versioned data gets a plain edit session, started without undo and redo (false).
                if (pVersionedObject != null && pVersionedObject.IsRegisteredAsVersioned)
                {
                    pWorkspaceEdit.StartEditing(false);
                }
                else
                {
                    //数据没有注册的话则执行一编辑下列代码只为删除连接属性为UserInstance=True标志(也是拿此作为判断依据)
                    IMultiuserWorkspaceEdit pMultiuserWorkspaceEdit = pWorkspaceEdit as IMultiuserWorkspaceEdit;
                    if (pMultiuserWorkspaceEdit != null)
                    {
                        // Unversioned data first tries a multiuser non-versioned session; when the
                        // interface is absent, the mode is not supported or the call throws, a
                        // plain session is started instead.
                        if (pMultiuserWorkspaceEdit.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                        {
                            try
                            {
                                pMultiuserWorkspaceEdit.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                            }
                            catch (Exception ex)
                            {
                                pWorkspaceEdit.StartEditing(false);
                            }
                        }
                        else
                        {
                            pWorkspaceEdit.StartEditing(false);
                        }
                    }
                    else
                    {
                        pWorkspaceEdit.StartEditing(false);
                    }
                }
                //判断编辑是否开始了
                if (!pWorkspaceEdit.IsBeingEdited())
                {
                    return false;

                }
            }
            // An edit operation is opened on every successful call, even when a session was
            // already running, so each BeginEdit needs a matching EndEdit.
            pWorkspaceEdit.StartEditOperation();
            return true;
        }

        /// <summary>
        /// 结束编辑操作
        /// </summary>
        /// <param name="pDataset"></param>
        /// <returns></returns>
        public static bool EndEdit(IDataset pDataset)
        {
            IWorkspace pWorkspace = pDataset.Workspace;
            if (pWorkspace == null)
                return false;

            IWorkspaceEdit pWorkspaceEdit = null;
            pWorkspaceEdit = (pWorkspace as IFeatureWorkspace) as IWorkspaceEdit;
            // Stops the open edit operation and ends the session with edits saved. Any exception
            // from these calls yields false; with no session open nothing is done and true is
            // returned.
            if (pWorkspaceEdit.IsBeingEdited())
            {
                try
                {
                    pWorkspaceEdit.StopEditOperation();
                    pWorkspaceEdit.StopEditing(true);
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Works like EndEdit(IDataset), except that isSave chooses whether the session's edits are
        /// kept (true) or discarded (false).
        /// </summary>
        public static bool EndEdit(IDataset pDataset, bool isSave)
        {
            IWorkspace pWorkspace = pDataset.Workspace;
            if (pWorkspace == null)
                return false;

            IWorkspaceEdit pWorkspaceEdit = null;
            pWorkspaceEdit = (pWorkspace as IFeatureWorkspace) as IWorkspaceEdit;
            if (pWorkspaceEdit.IsBeingEdited())
            {
                try
                {
                    pWorkspaceEdit.StopEditOperation();
                    pWorkspaceEdit.StopEditing(isSave);
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
    }

}
