/*
 * Wraps standard ArcGIS geoprocessing tools as static methods: export, coverage conversion,
 * overlay, buffer, dissolve, selection, table export, projection and geometry repair, plus two
 * tools loaded by name from toolbox files under the application's Resource folder. Each wrapper
 * fills a tool object's parameters, runs it synchronously or through the blocking asynchronous
 * Execute, and turns a null or non-succeeded result into an Exception whose text is the
 * geoprocessor's messages. The message text is usually built by ReturnMessages. Most overlay
 * wrappers read their inputs from a GPParamClass, choosing for each side the first usable feature
 * class object, path or layer in a method-specific priority. When IsGetOutPutFeature is set, they
 * decode the tool's first output into a new feature layer through GetOutPutFeatureClass.
 * ExcuteInGDB maps a tool-name string onto these wrappers. The asynchronous Execute shares the
 * static result field and reset event with the ToolExecuted handler.
 */
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataInteroperabilityTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.esriSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using ESRI.ArcGIS.DataManagementTools;

namespace TALDAVEL.Framework.AE.GPHelper
{
    /// <summary>
    /// Every member is static. The two static fields are the only state kept between calls, and
    /// they are touched only by ExecuteNoAsync, Execute and MGP_ToolExecuted. Every other method
    /// keeps its geoprocessor and result in locals, and the locals named tGeoResult shadow the
    /// field.
    /// </summary>
    public class GeoprocessorHelper
    {
        /// <summary>
        /// Starts unsignaled. Execute resets it before each asynchronous run and then blocks on it,
        /// and MGP_ToolExecuted sets it when the tool reports completion. As an AutoResetEvent, it
        /// releases one waiting thread and then returns to unsignaled on its own.
        /// </summary>
        private static AutoResetEvent myResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Holds the result of the latest ExecuteNoAsync or Execute run. On the asynchronous path
        /// it first holds the object returned by ExecuteAsync, and MGP_ToolExecuted then replaces
        /// it with the result carried by the ToolExecuted event.
        /// </summary>
        private static IGeoProcessorResult tGeoResult = null;

        /// <summary>
        ///数据转换工具
        /// </summary>
        /// <param name="pInput">输入（图层、数据集、路径）</param>
        /// <param name="pOutputFilePath">输出参数</param>
        /// <param name="pOutputFileType">输出类型,要素输出参数设为“Feature”，栅格数据输出参数设为“RFORMAT”</param>
        /// <exception cref="System.Exception"></exception>
        public static void ExportData(object pInput, string pOutputFilePath
             , string pOutputFileType)
        {
            try
            {
                // A new geoprocessor per call means the overwrite setting and the message log
                // belong to this export alone, so ReturnMessages below reads only this tool's
                // messages.
                Geoprocessor geoprocessor = new Geoprocessor();
                QuickExport pExport = new QuickExport();

                pExport.Input = pInput;
                // QuickExport takes its destination as a single "type,path" string. For
                // pOutputFileType "Feature" and pOutputFilePath C:\out\roads.shp, the Output
                // becomes "Feature,C:\out\roads.shp".
                pExport.Output = string.Format("{0},{1}", pOutputFileType, pOutputFilePath);

                // Allows the export to replace a dataset already present at the destination
                // instead of stopping because the output exists.
                geoprocessor.OverwriteOutput = true;

                IGeoProcessorResult tGeoResult =
                       (IGeoProcessorResult)geoprocessor.Execute(pExport, null);
                // A null result and any status other than succeeded are both treated as failure,
                // and the exception text is the full message log in the "$message" layout of
                // ReturnMessages.
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(geoprocessor));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        ///要素类转Coverage工具
        /// </summary>
        /// <param name="pInputFeautres">输入要素集，图层名或者文件路径</param>
        /// <param name="pOutputPath">输出要素集</param>
        /// <exception cref="System.Exception"></exception>
        public static void FeatureClassToCoverage(object pInputFeautres, string pOutputPath)
        {
            try
            {
                Geoprocessor geoprocessor = new Geoprocessor();
                // Uses the managed Geoprocessor with a tool object. Unlike ExportData,
                // OverwriteOutput is not set on it here.
                FeatureclassToCoverage tool = new FeatureclassToCoverage();

                tool.in_features = pInputFeautres;
                tool.out_cover = pOutputPath;
                // Coordinates are always written with DOUBLE precision; callers have no parameter
                // to change it.
                tool.precision = "DOUBLE";


                IGeoProcessorResult tGeoResult =
                           (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    string msgs = ReturnMessages(geoprocessor);
                    // ReturnMessages puts "$" before each message and two newlines after it, so
                    // splitting on "$" and dropping empty pieces leaves one entry per message. For
                    // messages A, B and C, "$A\n\n$B\n\n$C\n\n" splits into "A\n\n", "B\n\n" and
                    // "C\n\n".
                    List<string> listMsg = msgs.Split(new[] { "$" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // With three or more messages only the third is reported, with its newlines
                    // stripped, so the example above throws "C". With fewer than three messages
                    // the whole joined log is thrown instead.
                    if (listMsg.Count >= 3)
                    {
                        throw new Exception(listMsg[2].Replace("\n", ""));
                    }
                    else
                    {
                        throw new Exception(msgs);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        ///线转多边形工具
        /// </summary>
        /// <param name="pXZDWPath">输入线要素集，图层名或者文件路径</param>
        /// <param name="pDLTBPath">地类图斑要素集，图层名或者文件路径</param>
        /// <param name="spinMinKD">线最小宽度</param>
        /// <param name="pQSGXSJPath">权属挂接数据要素集，图层名或者文件路径</param>
        /// <param name="pKCBL">是否拐角处理</param>
        /// <param name="pResultWorkspacePath">输出要素集所在文件夹，不能是GDB文件夹本身：如/DEF/abc.gdb/ABC 是错误的</param>
        /// <exception cref="System.Exception"></exception>
        public static void XZDWToPolygon(string pXZDWPath, string pDLTBPath, double spinMinKD, string pQSGXSJPath
            , bool pKCBL, string pResultWorkspacePath)
        {
            object myerror = null;
            // Uses the COM IGeoProcessor, which runs a tool by name with a variant array of
            // arguments. ReturnMessages accepts only the managed Geoprocessor, so the failure text
            // is built inline below in the same layout.
            IGeoProcessor geoProcessor = new GeoProcessorClass();
            try
            {
                geoProcessor.OverwriteOutput = true;

                #region 添加工具箱
                // The toolbox is located from the application's base directory, not the current
                // working directory, so the file has to be deployed in the Resource folder beside
                // the executable.
                string baseDic = AppDomain.CurrentDomain.BaseDirectory;
                if (!baseDic.EndsWith("\\"))
                {
                    baseDic = baseDic + "\\";
                }
                string path = Path.Combine(baseDic, "Resource\\KINGOSD_Tools.tbx");
                // Checking for the file first gives a clear exception before AddToolbox runs. That
                // exception passes through the catch below unchanged in text.
                if (!File.Exists(path))
                {
                    throw new Exception("未找到线状地物转面工具！");
                }
                // AddToolbox has to come before Execute, because Execute finds "XZDWToPolygon"
                // only among the toolboxes added to this geoprocessor instance.
                geoProcessor.AddToolbox(path);
                #endregion

                // The variant array carries the tool's arguments by position only, so the order of
                // the Add calls below is the contract with the tool.
                IVariantArray parameters = new VarArrayClass();

                // The order is the DLTB dataset, then the XZDW lines, the result workspace, the
                // minimum width, the end keyword and finally the QSGXSJ dataset. The first two are
                // in the reverse order of this method's own parameters.
                parameters.Add(pDLTBPath);
                parameters.Add(pXZDWPath);

                parameters.Add(pResultWorkspacePath);
                parameters.Add(spinMinKD);
                // pKCBL reaches the tool as a keyword string: true becomes ROUND and false becomes
                // FLAT.
                if (pKCBL) parameters.Add("ROUND");
                else parameters.Add("FLAT");
                parameters.Add(pQSGXSJPath);
                // The tool name given here must match the tool name defined inside the toolbox,
                // not this method's name.
                IGeoProcessorResult tGeoResult = (IGeoProcessorResult)geoProcessor.Execute("XZDWToPolygon", parameters, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    string err = "";
                    // Builds the same "$message\n\n" sequence as ReturnMessages. When the
                    // geoprocessor has no messages, the exception text is an empty string.
                    if (geoProcessor.MessageCount > 0)
                    {
                        for (int Count = 0; Count <= geoProcessor.MessageCount - 1; Count++)
                        {
                            err = err + "$" + geoProcessor.GetMessage(Count) + "\n\n";
                        }
                    }
                    throw new Exception(err);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (geoProcessor.MessageCount > 0)
                    geoProcessor.GetMessages(ref myerror).ToString();
            }
        }

        /// <summary>
        ///图斑预处理
        /// </summary>
        /// <param name="paramClass">参数类：第一个图层、第二个图层、叠加容限、临时GDB路径</param>
        /// <exception cref="System.Exception"></exception>
        public static void BGTBYCL(GPParamClass paramClass)
        {
            object myerror = null;
            // Follows the same pattern as XZDWToPolygon: the base-directory lookup, existence
            // check, AddToolbox-before-Execute order and inline message building all apply in the
            // same way.
            IGeoProcessor geoProcessor = new GeoProcessorClass();
            try
            {
                geoProcessor.OverwriteOutput = true;

                #region 添加工具箱
                string baseDic = AppDomain.CurrentDomain.BaseDirectory;
                if (!baseDic.EndsWith("\\"))
                {
                    baseDic = baseDic + "\\";
                }
                // A different toolbox file from XZDWToPolygon. Both must sit in the same Resource
                // folder under the base directory.
                string path = Path.Combine(baseDic, "Resource\\ZLDatabaseTool.tbx");
                if (!File.Exists(path))
                {
                    throw new Exception("未找到图斑预处理工具！");
                }
                // Registers the toolbox on this geoprocessor only. Because each call creates its
                // own geoprocessor, every call adds the toolbox again.
                geoProcessor.AddToolbox(path);
                #endregion
                IVariantArray parameters = new VarArrayClass();
                // Four positional arguments in the order BGTB_YCL expects: first layer, second
                // layer, tolerance and temporary GDB path. Values go in exactly as stored in
                // paramClass, with no null or format checks here.
                parameters.Add(paramClass.FirstFeatureLayer);
                parameters.Add(paramClass.SecondFeatureLayer);
                parameters.Add(paramClass.Tolerance);
                parameters.Add(paramClass.TempGDBPath);

                IGeoProcessorResult tGeoResult = (IGeoProcessorResult)geoProcessor.Execute("BGTB_YCL", parameters, null);
                // Any status other than succeeded throws with every logged message, each prefixed
                // by "$".
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    string err = "";
                    if (geoProcessor.MessageCount > 0)
                    {
                        for (int Count = 0; Count <= geoProcessor.MessageCount - 1; Count++)
                        {
                            err = err + "$" + geoProcessor.GetMessage(Count) + "\n\n";
                        }
                    }
                    throw new Exception(err);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (geoProcessor.MessageCount > 0)
                    geoProcessor.GetMessages(ref myerror).ToString();
            }
        }
        /// <summary>
        ///要素类转一般要素类
        /// </summary>
        /// <param name="inputFeatureLayer">输入要素集，图层名或者文件路径</param>
        /// <param name="outFeatureClassPath">输出要素集</param>
        /// <param name="fileNme">输出要素名称</param>
        /// <param name="where">筛选条件</param>
        public static void FeatureClassToFeatureClass(object inputFeatureLayer, string outFeatureClassPath, string fileNme, string where = "")
        {
            try
            {
                // OverwriteOutput is on, so an existing class with the same name in the target
                // workspace is replaced.
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                FeatureClassToFeatureClass tool = new FeatureClassToFeatureClass();
                tool.in_features = inputFeatureLayer;
                // out_path is the containing workspace or folder and out_name the new class name,
                // so a full output path has to be split by the caller. ExcuteInGDB does this split
                // for the GPParamClass overload.
                tool.out_path = outFeatureClassPath;
                tool.out_name = fileNme;
                // The empty default is handed to the tool as the where clause, so by default every
                // feature is copied.
                tool.where_clause = where;
                // Execution is synchronous; the call returns only once the tool has finished or
                // failed.
                IGeoProcessorResult tGeoResult = (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(geoprocessor));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        ///要素类转一般要素类
        /// </summary>
        /// <param name="inputFeatureLayer">输入要素集，图层名或者文件路径</param>
        /// <param name="outFeatureClassPath">输出要素集</param>
        /// <param name="fileNme">输出要素名称</param>
        /// <param name="where">筛选条件</param>
        public static IFeatureLayer FeatureClassToFeatureClass2(object inputFeatureLayer, string outFeatureClassPath, string fileNme, string where = "")
        {
            try
            {
                // Builds and runs exactly the same tool as FeatureClassToFeatureClass; only the
                // return value differs.
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                FeatureClassToFeatureClass tool = new FeatureClassToFeatureClass();
                tool.in_features = inputFeatureLayer;
                tool.out_path = outFeatureClassPath;
                tool.out_name = fileNme;
                tool.where_clause = where;
                IGeoProcessorResult tGeoResult = (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(geoprocessor));
                }
                // On success the tool's first output is decoded into a new feature layer, so the
                // caller gets the written class without opening the workspace.
                return GetOutPutFeatureClass(tGeoResult);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        ///获取生成的要素类
        /// </summary>
        /// <param name="tGeoResult"></param>
        /// <returns></returns>
        private static IFeatureLayer GetOutPutFeatureClass(IGeoProcessorResult tGeoResult)
        {
            // GPUtilities converts the geoprocessing output value back into ArcObjects. Output 0
            // is decoded into the feature class the tool wrote, together with any query filter
            // attached to that value.
            IGPUtilities pGPUtilities = new GPUtilitiesClass();
            IFeatureClass outPutFeatureClass = null;
            IQueryFilter outPutQueryFilter = null;

            try
            {
                //解码获取生成的shp对象
                pGPUtilities.DecodeFeatureLayer(
                     (IGPValue)tGeoResult.GetOutput(0), out outPutFeatureClass, out outPutQueryFilter);
                FeatureLayerClass pfl = new FeatureLayerClass();
                pfl.FeatureClass = outPutFeatureClass;
                // A new FeatureLayerClass wraps the decoded class and takes its alias as the layer
                // name, so every call returns a separate layer object even for the same output.
                pfl.Name = outPutFeatureClass.AliasName;
                return pfl;
            }
            catch (Exception ex)
            {
                // Any decode failure, including a null class reaching AliasName, is rethrown as a
                // new Exception whose text is the prefix plus the original message.
                throw new Exception("获取生成图层异常：" + ex.Message);
            }
            finally
            {
                // Only the query filter is released. The feature class is still referenced by the
                // returned layer, and releasing it here would hand the caller a released COM
                // object.
                if (outPutQueryFilter != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(outPutQueryFilter);
                }
            }
        }
        /// <summary>
        ///相交分析
        /// </summary>
        /// <param name="paramClass"></param>
        public static void IntersectAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer, string cluster_tolerance = "0.0001")
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                Intersect tool = new Intersect();
                // When both paths are filled, they override any class or layer objects and are
                // sent as one quoted multivalue string. For C:\a.shp and C:\b.shp, the input
                // becomes "'C:\a.shp';'C:\b.shp';", with a trailing semicolon.
                if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath) && !string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                {
                    tool.in_features = "'" + paramClass.FirstFeatureClassPath + "';'" + paramClass.SecondFeatureClassPath + "';";
                }
                else
                {
                    // Otherwise a value table takes one row per input, so objects as well as paths
                    // can be passed. It is declared with two columns, but each AddRow below
                    // supplies only the dataset.
                    IGpValueTableObject valueTable = new GpValueTableObjectClass();
                    valueTable.SetColumns(2);
                    object ofeature1 = null;
                    // Each side picks feature class, then path, then layer. A path is used only
                    // when no class object is set, so with just one path filled that side may
                    // still use an object.
                    if (paramClass.FirstFeatureClass != null)
                    {
                        ofeature1 = paramClass.FirstFeatureClass;
                    }
                    else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                    {
                        ofeature1 = paramClass.FirstFeatureClassPath;
                    }
                    else if (paramClass.FirstFeatureLayer != null)
                    {
                        ofeature1 = paramClass.FirstFeatureLayer;
                    }
                    else
                    {
                        // Either side lacking all three inputs stops the method before the
                        // geoprocessor runs.
                        throw new Exception("缺少图层");
                    }
                    object ofeature2 = null;
                    if (paramClass.SecondFeatureClass != null)
                    {
                        ofeature2 = paramClass.SecondFeatureClass;
                    }
                    else if (!string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                    {
                        ofeature2 = paramClass.SecondFeatureClassPath;
                    }
                    else if (paramClass.SecondFeatureLayer != null)
                    {
                        ofeature2 = paramClass.SecondFeatureLayer;
                    }
                    else
                    {
                        throw new Exception("缺少图层");
                    }
                    // The first row added becomes the first input of the intersect, so the row
                    // order follows the First and Second members.
                    valueTable.AddRow(ref ofeature1);
                    valueTable.AddRow(ref ofeature2);
                    tool.in_features = valueTable;
                }

                tool.out_feature_class = paramClass.OutFeatureClassPath;
                // ALL carries every attribute of both inputs into the result. INPUT makes the
                // output geometry match the lowest-dimension input, so a polygon and a line layer
                // yield lines.
                tool.join_attributes = "ALL";
                tool.output_type = "INPUT";
                // The parameter, "0.0001" by default, is applied first, and a non-blank
                // paramClass.Tolerance then overwrites it, so a Tolerance of "0.001" wins. With
                // both blank, the tool keeps its own default.
                if (!string.IsNullOrWhiteSpace(cluster_tolerance))
                {
                    tool.cluster_tolerance = cluster_tolerance;
                }
                if (!string.IsNullOrWhiteSpace(paramClass.Tolerance))
                {
                    tool.cluster_tolerance = paramClass.Tolerance;
                }

                IGeoProcessorResult tGeoResult = null;
                try
                {
                    // An exception thrown by Execute itself is replaced by one carrying the
                    // geoprocessor's message string. That string comes from GetMessages rather
                    // than ReturnMessages, so it has no "$" markers.
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                // A result that returns without succeeding is reported separately, as the
                // intersect prefix followed by the ReturnMessages text.
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("相交发生异常：" + ReturnMessages(geoprocessor));
                }
                // pFeatureLayer is assigned only when IsGetOutPutFeature is set. Otherwise it
                // keeps the value the caller passed in, even after a successful run.
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        ///相交分析
        /// </summary>
        /// <param name="paramClass"></param>
        public static void IntersectAnalysis2(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer, string cluster_tolerance = "0.0001"
            , string output_type = "INPUT", string join_attributes = "ALL")
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                Intersect tool = new Intersect();
                // Input selection, value-table building and the tolerance precedence are identical
                // to IntersectAnalysis.
                if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath) && !string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                {
                    tool.in_features = "'" + paramClass.FirstFeatureClassPath + "';'" + paramClass.SecondFeatureClassPath + "';";
                }
                else
                {
                    IGpValueTableObject valueTable = new GpValueTableObjectClass();
                    valueTable.SetColumns(2);
                    object ofeature1 = null;
                    if (paramClass.FirstFeatureClass != null)
                    {
                        ofeature1 = paramClass.FirstFeatureClass;
                    }
                    else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                    {
                        ofeature1 = paramClass.FirstFeatureClassPath;
                    }
                    else if (paramClass.FirstFeatureLayer != null)
                    {
                        ofeature1 = paramClass.FirstFeatureLayer;
                    }
                    else
                    {
                        throw new Exception("缺少图层");
                    }
                    object ofeature2 = null;
                    if (paramClass.SecondFeatureClass != null)
                    {
                        ofeature2 = paramClass.SecondFeatureClass;
                    }
                    else if (!string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                    {
                        ofeature2 = paramClass.SecondFeatureClassPath;
                    }
                    else if (paramClass.SecondFeatureLayer != null)
                    {
                        ofeature2 = paramClass.SecondFeatureLayer;
                    }
                    else
                    {
                        throw new Exception("缺少图层");
                    }
                    valueTable.AddRow(ref ofeature1);
                    valueTable.AddRow(ref ofeature2);
                    tool.in_features = valueTable;
                }

                tool.out_feature_class = paramClass.OutFeatureClassPath;
                // Unlike IntersectAnalysis, the join and output-type keywords come from the
                // caller. With the defaults "ALL" and "INPUT", the two methods configure the same
                // tool.
                tool.join_attributes = join_attributes;
                tool.output_type = output_type;
                if (!string.IsNullOrWhiteSpace(cluster_tolerance))
                {
                    tool.cluster_tolerance = cluster_tolerance;
                }
                if (!string.IsNullOrWhiteSpace(paramClass.Tolerance))
                {
                    tool.cluster_tolerance = paramClass.Tolerance;
                }

                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    // Execution failures are reported with the raw GetMessages text, while a
                    // non-succeeded status gets the intersect prefix and ReturnMessages text.
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("相交发生异常：" + ReturnMessages(geoprocessor));
                }
                // Output decoding follows the same IsGetOutPutFeature rule as the other overlay
                // wrappers.
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 数组要素 图层相交
        /// </summary>
        /// <param name="fcList"></param>
        /// <param name="pOutFcName"></param>
        /// <param name="pTempGDBPath"></param>
        /// <returns></returns>
        public static IFeatureLayer GetIntersectLayer(object[] fcList, string pOutFcName, string pTempGDBPath
            , string cluster_tolerance = "0.0001")
        {
            try
            {
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                // The output goes inside pTempGDBPath under pOutFcName without its extension:
                // "C:\tmp\t.gdb" with "result.shp" gives "C:\tmp\t.gdb\result".
                string tempLcovFcname = Path.Combine(pTempGDBPath
                    , Path.GetFileNameWithoutExtension(pOutFcName));
                Intersect tool = new Intersect();
                IGpValueTableObject valueTable = new GpValueTableObjectClass();
                valueTable.SetColumns(2);
                // Only the first two entries of fcList are intersected. An array with fewer than
                // two entries raises IndexOutOfRangeException before any tool runs.
                object ofeature1 = fcList[0];
                object ofeature2 = fcList[1];
                valueTable.AddRow(ref ofeature1);
                valueTable.AddRow(ref ofeature2);
                tool.in_features = valueTable;
                tool.out_feature_class = tempLcovFcname;
                tool.join_attributes = "ALL";
                tool.output_type = "INPUT";
                // Only the method's own tolerance applies here, since there is no GPParamClass
                // whose Tolerance could override it.
                if (!string.IsNullOrWhiteSpace(cluster_tolerance))
                {
                    tool.cluster_tolerance = cluster_tolerance;
                }
                IGeoProcessorResult tGeoResult =
                 (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(geoprocessor));
                }
                // The layer is always decoded and returned, with no IsGetOutPutFeature switch as
                // in the GPParamClass wrappers.
                return GetOutPutFeatureClass(tGeoResult);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 合并/联合   XZD、DLTB结果须为面图层
        /// </summary>
        /// <param name="paramClass">输入参数类</param>
        /// <param name="pFeatureLayer">输出图层</param>
        /// <param name="cluster_tolerance">容差</param>
        /// <exception cref="System.Exception"></exception>
        public static void UnionAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer, string cluster_tolerance = "0.0001")
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                Union tool = new Union();
                // Three input forms in priority order: both paths as one quoted string, then the
                // ListInFeatureClassPath list, then a two-row value table built from class, path
                // or layer objects.
                if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath) && !string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                {
                    tool.in_features = "'" + paramClass.FirstFeatureClassPath + "';'" + paramClass.SecondFeatureClassPath + "';";
                }
                else
                {
                    // in_features starts unset, and each item appends "'item';". So
                    // ["C:\a.shp","C:\b.shp","C:\c.shp"] becomes
                    // "'C:\a.shp';'C:\b.shp';'C:\c.shp';", because string concatenation treats the
                    // initial null as empty.
                    if (paramClass.ListInFeatureClassPath != null && paramClass.ListInFeatureClassPath.Count > 0)
                    {
                        foreach (var item in paramClass.ListInFeatureClassPath)
                        {
                            tool.in_features += "'" + item + "';";
                        }
                    }
                    else
                    {
                        // This value-table branch is reached only when neither both paths nor a
                        // non-empty list is available. It uses the same class, path, layer order
                        // as IntersectAnalysis.
                        IGpValueTableObject valueTable = new GpValueTableObjectClass();
                        valueTable.SetColumns(2);
                        object ofeature1 = null;
                        if (paramClass.FirstFeatureClass != null)
                        {
                            ofeature1 = paramClass.FirstFeatureClass;
                        }
                        else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                        {
                            ofeature1 = paramClass.FirstFeatureClassPath;
                        }
                        else if (paramClass.FirstFeatureLayer != null)
                        {
                            ofeature1 = paramClass.FirstFeatureLayer;
                        }
                        else
                        {
                            throw new Exception("缺少图层");
                        }
                        object ofeature2 = null;
                        if (paramClass.SecondFeatureClass != null)
                        {
                            ofeature2 = paramClass.SecondFeatureClass;
                        }
                        else if (!string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                        {
                            ofeature2 = paramClass.SecondFeatureClassPath;
                        }
                        else if (paramClass.SecondFeatureLayer != null)
                        {
                            ofeature2 = paramClass.SecondFeatureLayer;
                        }
                        else
                        {
                            throw new Exception("缺少图层");
                        }
                        valueTable.AddRow(ref ofeature1);
                        valueTable.AddRow(ref ofeature2);
                        tool.in_features = valueTable;
                    }

                }



                // A blank Join_Attributes falls back to ALL; any other value is passed to the tool
                // unchecked.
                if (string.IsNullOrWhiteSpace(paramClass.Join_Attributes)) //是否需要关注 (连接后的要素值)
                {
                    tool.join_attributes = "ALL";
                }
                else
                {
                    tool.join_attributes = paramClass.Join_Attributes;
                }

                // The output path is passed without a blank check, unlike BufferAnalysis.
                tool.out_feature_class = paramClass.OutFeatureClassPath;
                if (!string.IsNullOrWhiteSpace(cluster_tolerance))
                {
                    tool.cluster_tolerance = cluster_tolerance;
                }
                // Same precedence as IntersectAnalysis: a non-blank paramClass.Tolerance overrides
                // the method parameter.
                if (!string.IsNullOrWhiteSpace(paramClass.Tolerance))
                {
                    tool.cluster_tolerance = paramClass.Tolerance;
                }

                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                // A non-succeeded status is reported with the union prefix and every logged
                // message.
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("联合/合并分析发生异常：" + ReturnMessages(geoprocessor));
                }
                // The decoded layer replaces the caller's reference only when requested.
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);

                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Dispatches a tool name to one of the wrappers after writing outPath and
        /// isGetOutFeatureClass into paramClass. The caller's paramClass is therefore changed by
        /// the call, and the wrappers run with their default optional arguments.
        /// </summary>
        public static IFeatureLayer ExcuteInGDB(string gptype, GPParamClass paramClass, string outPath, bool isGetOutFeatureClass = false)
        {
            IFeatureLayer layer = null;
            EnumGPType type;
            // Parsing ignores case, so "intersect" selects Intersect. A name that fails to parse
            // becomes EnumGPType.Default, which has no case below and so ends in the
            // unsupported-tool exception.
            if (!System.Enum.TryParse(gptype, true, out type)) type = EnumGPType.Default;
            // These two assignments override whatever the caller had already stored in paramClass
            // for output path and output retrieval.
            paramClass.OutFeatureClassPath = outPath;
            paramClass.IsGetOutPutFeature = isGetOutFeatureClass;
            switch (type)
            {
                case EnumGPType.Dissolve: DissolveAnalysis(paramClass, ref layer); break;
                case EnumGPType.Union: UnionAnalysis(paramClass, ref layer); break;
                // The copy tool needs a workspace and a name, not a full path, so outPath is
                // split: "C:\data\out.gdb\roads" gives OutFeatureClassPath "C:\data\out.gdb" and
                // FcName "roads".
                case EnumGPType.FcToFc:
                    paramClass.OutFeatureClassPath = Path.GetDirectoryName(outPath);
                    paramClass.FcName = Path.GetFileName(outPath);
                    FeatureClassToFeatureClass(paramClass, ref layer); break;
                case EnumGPType.Intersect: IntersectAnalysis(paramClass, ref layer); break;
                case EnumGPType.Erase: EraseAnalysis(paramClass, ref layer); break;
                case EnumGPType.PolygonToLine: PolygonToLine(paramClass, ref layer); break;
                case EnumGPType.UnsplitLine: UnsplitLine(paramClass, ref layer); break;
                case EnumGPType.SelectLayerByLocation: SelectLayerByLocationAnalysis(paramClass, ref layer); break;
                // Select by attribute changes the selection on the input layer rather than writing
                // a dataset. The returned layer is therefore the input itself: FirstFeatureLayer2
                // when set, otherwise FirstFeatureLayer.
                case EnumGPType.SelectLayerByAttribute:
                    SelectLayerByAttributeAnalysis(paramClass);
                    if (isGetOutFeatureClass) layer = paramClass.FirstFeatureLayer2 ?? paramClass.FirstFeatureLayer;
                    break;
                case EnumGPType.MultipartToSinglePath: MultipartToSinglePath(paramClass, ref layer); break;
                case EnumGPType.SpatialJoin: SpatialJoinAnalysis(paramClass, ref layer); break;
                // Any parsed value without a case above, including Default, ends here with the
                // original gptype text in the message.
                default: throw new Exception("不支持的地理处理工具：" + gptype);
            }
            // layer stays null when isGetOutFeatureClass is false, because every wrapper called
            // above leaves its ref argument untouched in that case.
            return layer;
        }

        /// <summary>
        /// 执行并获取执行结果
        /// 不要异步执行的工具需要调用此方法，如RepairGeometry工具
        /// </summary>
        /// <param name="geoprocessor">geoprocessor对象</param>
        /// <param name="gpProcess">工具</param>
        /// <returns>工具执行结果</returns>
        public static IGeoProcessorResult ExcuteGeoprocessor(Geoprocessor geoprocessor, IGPProcess gpProcess)
        {
            // Runs a tool the caller has already configured, on the caller's geoprocessor, without
            // changing OverwriteOutput or any environment setting.
            IGeoProcessorResult tGeoResult = null;
            try
            {
                tGeoResult =
                 (IGeoProcessorResult)geoprocessor.
                 Execute(gpProcess, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // This failure message is fixed text and carries none of the geoprocessor's
                    // messages. Those remain readable on the geoprocessor the caller passed in.
                    throw new Exception("调用工具异常！");
                }
                return tGeoResult;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取执行工具时的错误信息
        /// </summary>
        /// <param name="gp">geoprocessor对象</param>
        /// <returns>返回错误信息</returns>
        private static string ReturnMessages(Geoprocessor gp)
        {
            // Each message gets a "$" prefix and a trailing blank line: messages "Start" and
            // "Failed" give "$Start\n\n$Failed\n\n". FeatureClassToCoverage relies on this layout
            // when splitting. With no messages, the result is an empty string.
            string err = "";
            if (gp.MessageCount > 0)
            {
                for (int Count = 0; Count <= gp.MessageCount - 1; Count++)
                {
                    // Messages are read by index from 0 to MessageCount - 1, so they appear in the
                    // order the tool logged them.
                    err = err + "$" + gp.GetMessage(Count) + "\n\n";
                }
            }
            return err;
        }
        /// <summary>
        /// 缓冲分析
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <param name="dissolve_option"></param>
        /// <param name="dissolve_field"></param>
        /// <param name="line_side"></param>
        /// <param name="line_end_type"></param>
        /// <exception cref="Exception"></exception>
        public static void BufferAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer
            , string dissolve_option = "", string dissolve_field = "", string line_side = ""
            , string line_end_type = ""
           )
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                ESRI.ArcGIS.AnalysisTools.Buffer tool = new ESRI.ArcGIS.AnalysisTools.Buffer();
                // Input priority is feature class, then path, then layer. Having none of them
                // throws before the output check.
                if (paramClass.FirstFeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else if (paramClass.FirstFeatureLayer != null)
                {
                    tool.in_features = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("缓冲分析输入图层为空");
                }

                // A blank output path is rejected here instead of being left to the tool.
                if (!string.IsNullOrWhiteSpace(paramClass.OutFeatureClassPath))
                {
                    tool.out_feature_class = paramClass.OutFeatureClassPath;
                }
                else
                {
                    throw new Exception("缓冲分析输出图层路径为空");
                }
                //缓冲距离
                int reuslt = 0;
                // An integer Tolerance is read as meters, so "50" becomes "50 Meters". Anything
                // that does not parse as an int, such as "12.5", "5 Kilometers" or a field name,
                // is passed through unchanged. A null Tolerance leaves the distance null.
                if (int.TryParse(paramClass.Tolerance, out reuslt))
                {
                    tool.buffer_distance_or_field = paramClass.Tolerance + " Meters";
                }
                else
                {
                    tool.buffer_distance_or_field = paramClass.Tolerance;
                }


                //溶解输出要素 NONE、ALL、LIST
                tool.dissolve_option = "ALL";
                // Dissolve defaults to ALL, merging every buffer into one feature, and a non-blank
                // dissolve_option replaces it. dissolve_field is set only when given and is used
                // by the tool with the LIST option.
                if (!string.IsNullOrWhiteSpace(dissolve_option))
                {
                    tool.dissolve_option = dissolve_option;
                }
                //溶解可以根据相同属性溶解
                if (!string.IsNullOrWhiteSpace(dissolve_field))
                {
                    tool.dissolve_field = dissolve_field;
                }
                //对点和线缓冲的结果进行控制 LEFT, RIGHT, FULL, OUTSIDE_ONLY
                tool.line_side = "FULL";
                // Line side defaults to FULL and end type to ROUND. Each default is replaced only
                // by a non-blank argument.
                if (!string.IsNullOrWhiteSpace(line_side))
                {
                    tool.line_side = line_side;
                }
                //对线进行缓冲的输出结果 ROUND, FLAT
                tool.line_end_type = "ROUND";
                if (!string.IsNullOrWhiteSpace(line_end_type))
                {
                    tool.line_end_type = line_end_type;
                }



                IGeoProcessorResult tGeoResult = (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("缓冲异常：" + ReturnMessages(geoprocessor));
                }
                // The buffer output is decoded into a layer only when IsGetOutPutFeature is set.
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch (Exception ex)
            {
                // Every failure inside the method, including the validation exceptions above, is
                // wrapped with the buffer prefix plus ex.ToString(). The text therefore also
                // contains the inner exception's type and stack trace.
                throw new Exception("缓冲区建立失败:" + ex);
            }
        }

        /// <summary>
        /// 空间连接
        /// </summary>
        /// <param name="paramClass">参数类</param>
        /// <param name="onlyOutputOIDCOPY">只输出目标图层</param>
        /// <param name="pFeatureLayer">输出结果图层</param>
        /// <exception cref="Exception"></exception>
        public static void SpatialJoinAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer, bool onlyOutputOIDCOPY = true)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                SpatialJoin tool = new SpatialJoin();
                // The target comes from class, path or layer, in that order.
                if (paramClass.FirstFeatureClass != null)
                {
                    tool.target_features = paramClass.FirstFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.target_features = paramClass.FirstFeatureClassPath;
                }
                else if (paramClass.FirstFeatureLayer != null)
                {
                    tool.target_features = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("目标图层为空");
                }
                // The join side accepts only a class or a path, so a join given only as
                // SecondFeatureLayer throws here.
                if (paramClass.SecondFeatureClass != null)
                {
                    tool.join_features = paramClass.SecondFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                {
                    tool.join_features = paramClass.SecondFeatureClassPath;
                }
                else
                {
                    throw new Exception("源图层为空");
                }

                //匹配属性
                tool.join_type = paramClass.Join_type;//INTERSECT
                //匹配方式
                if (paramClass.JOIN_ONE_TO_ONE)
                {
                    // True writes one output row per target feature; false writes one row per
                    // matching target and join pair.
                    tool.join_operation = "JOIN_ONE_TO_ONE";
                }
                else
                {
                    tool.join_operation = "JOIN_ONE_TO_MANY";
                }
                //输出路径
                tool.out_feature_class = paramClass.OutFeatureClassPath;

                //搜索半径
                if (!string.IsNullOrWhiteSpace(paramClass.Search_radius))
                {
                    // A non-blank Search_radius gets " Meters" appended, so "10" becomes "10
                    // Meters". A blank value leaves the tool's default radius.
                    tool.search_radius = paramClass.Search_radius + " Meters";
                }
                //匹配条件
                if (!string.IsNullOrWhiteSpace(paramClass.Match_option))
                {
                    // Match_option is passed only when non-blank; otherwise the tool's default
                    // match rule applies.
                    tool.match_option = paramClass.Match_option;
                }

                //执行
                IGeoProcessorResult tGeoResult = (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("空间赋值发生异常：" + ReturnMessages(geoprocessor));
                }
                // The joined output is decoded only when IsGetOutPutFeature is set.
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 溶解
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <param name="multi_part"></param>
        /// <param name="quxiaoxianfenge"></param>
        /// <exception cref="Exception"></exception>
        public static void DissolveAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer, bool multi_part = false, bool quxiaoxianfenge = false)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                Dissolve tool = new Dissolve();
                // Input priority here is path, then feature class, then layer. This differs from
                // the class-first order used by the overlay wrappers.
                if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else if (paramClass.FirstFeatureClass != null)//如果shp为空 则获取输入图层中 shp路径
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (paramClass.FirstFeatureLayer != null)
                {
                    tool.in_features = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("输入要素类参数为空！");
                }
                // The output path is passed without a blank check.
                tool.out_feature_class = paramClass.OutFeatureClassPath;
                if (paramClass.ListDissolveFiledName != null && paramClass.ListDissolveFiledName.Count > 0)
                {
                    // Fields are joined with semicolons, so ["A","B"] becomes "A;B". With no
                    // fields listed, the tool dissolves all features together.
                    tool.dissolve_field = string.Join(";", paramClass.ListDissolveFiledName);
                }
                tool.statistics_fields = paramClass.Statistics_Fields;
                //是否允许输入要素为多部件
                tool.multi_part = "SINGLE_PART";
                // The output defaults to SINGLE_PART, giving one feature per part; multi_part true
                // keeps multipart features.
                if (multi_part)
                {
                    tool.multi_part = "MULTI_PART";
                }
                //是否取消线分割
                if (quxiaoxianfenge)
                {
                    // DISSOLVE_LINES is set only when quxiaoxianfenge is true; otherwise the
                    // tool's own line setting applies.
                    tool.unsplit_lines = "DISSOLVE_LINES";
                }
                //统计方式
                if (paramClass.Statistics_Fields != null)
                {
                    tool.statistics_fields = paramClass.Statistics_Fields;
                }

                IGeoProcessorResult tGeoResult = null;

                try
                {
                    // Exceptions from Execute are replaced by one carrying the GetMessages text.
                    tGeoResult =
                         (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(geoprocessor));
                }

                // The output is decoded only on request. Any failure has already thrown above, so
                // reaching this point means the run succeeded.
                if (paramClass.IsGetOutPutFeature && tGeoResult != null && tGeoResult.Status == esriJobStatus.esriJobSucceeded)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 图层
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <exception cref="Exception"></exception>
        public static void MakeFeatureLayer(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                MakeFeatureLayer tool = new MakeFeatureLayer();
                // Same path, class, layer priority as DissolveAnalysis.
                if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else if (paramClass.FirstFeatureClass != null)//如果shp为空 则获取输入图层中 shp路径
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (paramClass.FirstFeatureLayer != null)
                {
                    tool.in_features = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("输入要素类参数为空！");
                }
                // OutFeatureClassPath is used as the name of the layer the tool creates. With
                // IsGetOutPutFeature, that output is decoded and wrapped in a new
                // FeatureLayerClass like the other outputs.
                tool.out_layer = paramClass.OutFeatureClassPath;
                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(geoprocessor));
                }

                // The decode happens only after the status check has passed and output was
                // requested.
                if (paramClass.IsGetOutPutFeature && tGeoResult != null && tGeoResult.Status == esriJobStatus.esriJobSucceeded)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 要素类转要素类(导出要素类)
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <exception cref="Exception"></exception>
        public static void FeatureClassToFeatureClass(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                FeatureClassToFeatureClass tool = new FeatureClassToFeatureClass();
                // Input priority is path, then FirstFeatureLayer2, then feature class, then
                // FirstFeatureLayer. The two layers are used only when they hold a feature class,
                // so an empty layer object falls through to the next choice or to the exception.
                if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else if (paramClass.FirstFeatureLayer2 != null && paramClass.FirstFeatureLayer2.FeatureClass != null)//如果shp为空 则获取输入图层中 shp路径
                {
                    tool.in_features = paramClass.FirstFeatureLayer2;
                }
                else if (paramClass.FirstFeatureClass != null)//如果shp为空 则获取输入图层中 shp路径
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (paramClass.FirstFeatureLayer != null && paramClass.FirstFeatureLayer.FeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("请输入图层！");
                }
                // OutFeatureClassPath is the target workspace or folder and FcName the new name,
                // matching the split that ExcuteInGDB performs for FcToFc.
                tool.out_path = paramClass.OutFeatureClassPath;
                tool.out_name = paramClass.FcName;

                // Where_clause filters which features are copied and is passed to the tool as
                // stored.
                tool.where_clause = paramClass.Where_clause;
                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("导出要素类失败：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 裁剪分析 FirstFeatureClassPath为输入图层，SecondFeatureClassPath为裁剪图层
        /// </summary>
        public static void ClipAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                Clip tool = new Clip();
                // Class, then path, then a layer holding a feature class; the clip side below uses
                // the same order.
                if (paramClass.FirstFeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else if (paramClass.FirstFeatureLayer != null && paramClass.FirstFeatureLayer.FeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("缺少图层");
                }
                // The clip features bound the output; only input features inside them are written.
                if (paramClass.SecondFeatureClass != null)
                {
                    tool.clip_features = paramClass.SecondFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                {
                    tool.clip_features = paramClass.SecondFeatureClassPath;
                }
                else if (paramClass.SecondFeatureLayer != null && paramClass.SecondFeatureLayer.FeatureClass != null)
                {
                    tool.clip_features = paramClass.SecondFeatureLayer;
                }
                else
                {
                    throw new Exception("缺少图层");
                }

                tool.out_feature_class = paramClass.OutFeatureClassPath;
                // Tolerance is assigned even when blank, so an empty value goes to the tool as is
                // rather than being replaced by a default.
                tool.cluster_tolerance = paramClass.Tolerance;
                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("裁剪发生异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 要素类添加到gdb
        /// </summary>
        /// <param name="listFeatureClass">要素类可以用;分隔添加多个</param>
        /// <param name="outputGeodatabasePath">输出地理数据库路径</param>
        /// <param name="spatialReference">空间参考</param>
        /// <exception cref="Exception"></exception>
        public static void FeatureClassToGeodatabase(List<string> listFeatureClass, string outputGeodatabasePath, string spatialReference = null)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                FeatureClassToGeodatabase tool = new FeatureClassToGeodatabase();
                // Items are wrapped in single quotes and joined with semicolons, so
                // ["C:\a.shp","C:\b.shp"] becomes "'C:\a.shp';'C:\b.shp'". An empty list gives
                // "''".
                tool.Input_Features = "'" + string.Join("';'", listFeatureClass) + "'";
                tool.Output_Geodatabase = outputGeodatabasePath;
                if (spatialReference != null)
                {
                    // With a spatial reference, the XY resolution is fixed at 0.00005 m and the XY
                    // tolerance at 0.0001 m, twice the resolution, and the output coordinate
                    // system is set. These environments live only on this fresh geoprocessor.
                    geoprocessor.SetEnvironmentValue("XYResolution", "0.00005 Meters");
                    geoprocessor.SetEnvironmentValue("XYTolerance", "0.0001 Meters");
                    geoprocessor.SetEnvironmentValue("outputCoordinateSystem", spatialReference);
                }
                // All listed classes are copied in one tool run. A single failure throws with the
                // full message log.
                IGeoProcessorResult tGeoResult =
                 (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(geoprocessor));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 要素类到shp文件
        /// </summary>
        /// <param name="listFeatureClass">要素类可以用;分隔添加多个</param>
        /// <param name="outputGeodatabasePath">输出文件夹路径</param>
        /// <param name="spatialReference">空间参考</param>
        /// <exception cref="Exception"></exception>
        public static void FeatureClassToSHPfile(List<string> listFeatureClass, string outputGeodatabasePath, string spatialReference = null)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                FeatureClassToShapefile tool = new FeatureClassToShapefile();
                // Uses the same quoting as FeatureClassToGeodatabase. outputGeodatabasePath serves
                // as the destination folder for the shapefiles.
                tool.Input_Features = "'" + string.Join("';'", listFeatureClass) + "'";
                tool.Output_Folder = outputGeodatabasePath;
                if (spatialReference != null)
                {
                    // Only the output coordinate system is set here; unlike
                    // FeatureClassToGeodatabase, no XY resolution or tolerance environment is
                    // applied.
                    geoprocessor.SetEnvironmentValue("outputCoordinateSystem", spatialReference);
                }
                IGeoProcessorResult tGeoResult =
                 (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(geoprocessor));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies every listed table into the geodatabase in one tool run, quoting and joining the
        /// paths the same way as FeatureClassToGeodatabase. Failure throws the joined tool
        /// messages.
        /// </summary>
        public static void TableToGeodatabase(List<string> listTable, string outputGeodatabasePath)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                TableToGeodatabase tool = new TableToGeodatabase();
                // ["C:\t1.dbf","C:\t2.dbf"] becomes "'C:\t1.dbf';'C:\t2.dbf'".
                tool.Input_Table = "'" + string.Join("';'", listTable) + "'";
                tool.Output_Geodatabase = outputGeodatabasePath;

                IGeoProcessorResult tGeoResult =
                 (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(geoprocessor));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Exports each table in turn with its own geoprocessor. A failure on one entry stops the
        /// loop, and workbooks already written for earlier entries stay in place.
        /// </summary>
        public static void TableToExcel(List<string> listFeatureClass, string outputGeodatabasePath, string spatialReference = null)
        {
            try
            {
                for (int i = 0; i < listFeatureClass.Count(); i++)
                {
                    //初始化工具
                    Geoprocessor geoprocessor = new Geoprocessor();
                    // OverwriteOutput lets a rerun replace a workbook of the same name.
                    geoprocessor.OverwriteOutput = true;
                    TableToExcel tool = new TableToExcel();
                    // string.Join over a one-element array returns that element unchanged, so the
                    // input is the bare path without quotes.
                    tool.Input_Table = string.Join("';'", new[] { listFeatureClass[i] }) ?? "";
                    // The workbook name is the last path segment plus "_Excel.xls" inside the
                    // output folder: "C:\d.gdb\parcels" with "C:\out" gives
                    // "C:\out\parcels_Excel.xls".
                    tool.Output_Excel_File = outputGeodatabasePath + "\\" + Path.GetFileName(listFeatureClass[i]) + "_Excel.xls";
                    IGeoProcessorResult tGeoResult =
                       (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                    // Only the current table's messages are reported, because each iteration has
                    // its own geoprocessor.
                    if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                    {
                        // 获得失败信息
                        throw new Exception(ReturnMessages(geoprocessor));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 投影文件
        /// </summary>
        /// <param name="gp"></param>
        /// <param name="inFeatures"></param>
        /// <param name="outFeature"></param>
        /// <param name="spatial"></param>
        /// <param name="pSpatialReference"></param>
        public static void ProjectGP(Geoprocessor gp, object inFeatures, object outFeature, object spatial, object pSpatialReference)
        {
            // Runs on the caller's geoprocessor. ExecuteNoAsync switches OverwriteOutput on for
            // it, and that setting stays on the object after this call.
            try
            {
                Project project = new Project();
                project.in_dataset = inFeatures;
                // in_coor_system receives pSpatialReference, the source system, and
                // out_coor_system receives spatial, the target. The parameter names alone do not
                // show this pairing.
                project.in_coor_system = pSpatialReference;
                project.out_dataset = outFeature;
                project.out_coor_system = spatial;

                string gpMsg = string.Empty;
                // Runs synchronously through ExecuteNoAsync, which also stores the result in the
                // static field.
                IGeoProcessorResult tGeoResult = ExecuteNoAsync(gp, project, null, out gpMsg);
                // The thrown text is rebuilt from the geoprocessor with ReturnMessages, so it
                // matches what ExecuteNoAsync put in gpMsg.
                if (tGeoResult == null ||
                     tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(gp));
                }

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// 范围图层转点工具
        /// </summary>
        /// <param name="gp"></param>
        /// <param name="inFeatures"></param>
        /// <param name="outFeature"></param>
        /// <param name="point_location"></param>
        public static void FeatureToPointGP(Geoprocessor gp, object inFeatures, object outFeature
            , string point_location = null)
        {
            try
            {
                // The tool object is new per call, while the geoprocessor, with any environment
                // the caller set, is shared with the caller.
                FeatureToPoint featureToPoint = new FeatureToPoint();
                featureToPoint.in_features = inFeatures;
                featureToPoint.out_feature_class = outFeature;
                // point_location is set only when given; otherwise the tool's default placement is
                // kept.
                if (point_location != null)
                {
                    featureToPoint.point_location = point_location;
                }
                string gpMsg = string.Empty;
                // Uses the asynchronous Execute, which blocks until ToolExecuted reports
                // completion, so this method still returns only after the tool has finished.
                IGeoProcessorResult tGeoResult = Execute(gp, featureToPoint, null, out gpMsg);
                if (tGeoResult == null ||
                     tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(gp));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 添加xy坐标
        /// </summary>
        /// <param name="gp"></param>
        /// <param name="inTable"></param>
        /// <param name="isExecuteAsync"></param>
        public static void AddXYCoordinates(Geoprocessor gp, object inTable, bool isExecuteAsync = false)
        {
            try
            {
                AddXY addXYCoor = new AddXY();
                // AddXY writes coordinate fields into inTable itself. There is no output dataset,
                // so only the status is checked.
                addXYCoor.in_features = inTable;
                string gpMsg;
                IGeoProcessorResult tGeoResult = null;
                // isExecuteAsync chooses the route only. Both routes wait for the tool before
                // returning, the asynchronous one through the reset event.
                if (isExecuteAsync)
                {
                    tGeoResult = Execute(gp, addXYCoor, null, out gpMsg);
                }
                else
                {
                    tGeoResult = ExecuteNoAsync(gp, addXYCoor, null, out gpMsg);
                }

                // On either route, a null or non-succeeded result throws the caller geoprocessor's
                // full message log.
                if (tGeoResult == null ||
                     tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception(ReturnMessages(gp));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The synchronous counterpart of Execute: it turns OverwriteOutput on for the caller's
        /// geoprocessor, runs the tool, and returns the result through the static tGeoResult field.
        /// On success, the joined message log goes into gpMsg.
        /// </summary>
        private static IGeoProcessorResult ExecuteNoAsync(Geoprocessor mGP, IGPProcess process, ITrackCancel TC
            , out string gpMsg)
        {
            // This assigns the static field, not a local, so the field's previous value is cleared
            // before the run.
            tGeoResult = null;
            mGP.OverwriteOutput = true;
            try
            {
                //同步方式执行
                tGeoResult = (IGeoProcessorResult)mGP.Execute(process, null);
                // Messages are gathered after Execute returns, so gpMsg includes every message the
                // tool logged.
                gpMsg = ReturnMessages(mGP);
            }
            catch (Exception ex)
            {
                gpMsg = ReturnMessages(mGP);
                throw ex;
            }
            return tGeoResult;
        }


        /// <summary>
        /// Runs a tool asynchronously but blocks the calling thread until it finishes. Handlers are
        /// attached, the event is reset, ExecuteAsync starts the tool, and WaitOne waits for
        /// MGP_ToolExecuted to store the final result and signal.
        /// </summary>
        private static IGeoProcessorResult Execute(Geoprocessor mGP, IGPProcess process, ITrackCancel TC
            , out string gpMsg)
        {
            tGeoResult = null;
            mGP.OverwriteOutput = true;
            try
            {
                //设置工具进度条回调
                mGP.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(gpProgressChanged);
                // Resetting before the tool starts clears any signal left from an earlier run, so
                // WaitOne cannot return before this tool's own completion event.
                myResetEvent.Reset();
                //默认异步方式执行
                mGP.ToolExecuted += new EventHandler<ToolExecutedEventArgs>(MGP_ToolExecuted);
                // ToolExecuted is subscribed before ExecuteAsync, so a tool that finishes quickly
                // still reaches MGP_ToolExecuted. The value returned here is kept only until the
                // handler overwrites it.
                tGeoResult = mGP.ExecuteAsync(process);
                // WaitOne has no timeout, so this call returns only after ToolExecuted has fired.
                myResetEvent.WaitOne();
                gpMsg = ReturnMessages(mGP);
            }
            catch (Exception ex)
            {
                gpMsg = ReturnMessages(mGP);
                throw ex;
            }
            finally
            {
                //取消回调
                mGP.ToolExecuted -= new EventHandler<ToolExecutedEventArgs>(MGP_ToolExecuted);
                mGP.ProgressChanged -= gpProgressChanged;
            }
            return tGeoResult;
        }

        #region 工具执行事件
        /// <summary>
        /// Public and static, so Execute can attach and detach the same method on any geoprocessor.
        /// The cast on its first line requires e.GPResult to implement IGeoProcessorResult2, or the
        /// handler throws InvalidCastException.
        /// </summary>
        public static void gpProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            IGeoProcessorResult2 gpResult = (IGeoProcessorResult2)e.GPResult;
            switch (e.ProgressChangedType)
            {
                case ProgressChangedType.Failed:
                case ProgressChangedType.Progress:
                case ProgressChangedType.Succeeded:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Stores the finished tool's result before setting the event, so the thread waiting in
        /// Execute reads the final result as soon as WaitOne returns.
        /// </summary>
        private static void MGP_ToolExecuted(object sender, ToolExecutedEventArgs e)
        {
            tGeoResult = e.GPResult;
            myResetEvent.Set();
        }
        #endregion

        /// <summary>
        /// 要素转线
        /// </summary>
        /// <param name="paramClass">参数类</param>
        /// <param name="pFeatureLayer">输出结果图层</param>
        /// <exception cref="Exception"></exception>
        public static void FeatureToLine(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            // Created outside the try so the catch can inspect its messages.
            Geoprocessor geoprocessor = new Geoprocessor();
            try
            {
                // Validation comes before any tool setup. Because the geoprocessor has no messages
                // yet, the catch passes these texts through unchanged.
                if (string.IsNullOrWhiteSpace(paramClass.OutFeatureClassPath))
                {
                    throw new Exception("请添加输出路径");
                }

                if (paramClass.ListInFeatureClassPath == null || paramClass.ListInFeatureClassPath.Count <= 0)
                {
                    throw new Exception("请添加输入要素");
                }

                //初始化工具
                geoprocessor.OverwriteOutput = true;
                FeatureToLine tool = new FeatureToLine();
                //输入要素
                if (paramClass.ListInFeatureClassPath.Count > 1)
                {
                    // Both branches give the same quoted form: ["a","b"] becomes "'a';'b'" and
                    // ["a"] becomes "'a'".
                    tool.in_features = "'" + string.Join("';'", paramClass.ListInFeatureClassPath) + "'";
                }
                else
                {
                    tool.in_features = "'" + paramClass.ListInFeatureClassPath[0] + "'";
                }
                tool.out_feature_class = paramClass.OutFeatureClassPath;
                //拆分相邻要素的簇容差
                if (!string.IsNullOrWhiteSpace(paramClass.Tolerance))
                {
                    // Tolerance is set only when non-blank; otherwise the tool's default cluster
                    // tolerance applies.
                    tool.cluster_tolerance = paramClass.Tolerance;
                }
                //属性
                if (!string.IsNullOrWhiteSpace(paramClass.PreserveAttributes))
                {
                    // Any non-blank PreserveAttributes value, even "false", selects ATTRIBUTES.
                    // Only null, empty or whitespace gives NO_ATTRIBUTES.
                    tool.attributes = "ATTRIBUTES";
                }
                else
                {
                    tool.attributes = "NO_ATTRIBUTES";
                }
                IGeoProcessorResult tGeoResult = (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("要素转线异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch (Exception ex)
            {
                // Every failure is replaced by a new exception carrying text only. Logged tool
                // messages take precedence over ex.Message.
                throw new Exception(geoprocessor.MessageCount > 0 ? ReturnMessages(geoprocessor) : ex.Message);
            }
        }

        /// <summary>
        /// 面转线
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <exception cref="Exception"></exception>
        public static void PolygonToLine(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            Geoprocessor geoprocessor = new Geoprocessor();
            try
            {
                //初始化工具
                geoprocessor.OverwriteOutput = true;
                // Input priority is path, class, then a layer holding a feature class. The output
                // path is checked only after an input has been found, so a missing input is
                // reported first.
                PolygonToLine tool = new PolygonToLine();
                //输入要素
                if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else if (paramClass.FirstFeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (paramClass.FirstFeatureLayer != null && paramClass.FirstFeatureLayer.FeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("请输入要素！");
                }
                // A blank output path is rejected before the tool runs.
                if (string.IsNullOrWhiteSpace(paramClass.OutFeatureClassPath))
                {
                    throw new Exception("请添加输出路径");
                }
                tool.out_feature_class = paramClass.OutFeatureClassPath;
                IGeoProcessorResult tGeoResult = (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("面转线异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch (Exception ex)
            {
                // Same message choice as FeatureToLine: tool messages when any exist, otherwise
                // the original text.
                throw new Exception(geoprocessor.MessageCount > 0 ? ReturnMessages(geoprocessor) : ex.Message);
            }
        }
        /// <summary>
        /// 取消线分割
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        public static void UnsplitLine(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            Geoprocessor geoprocessor = new Geoprocessor();
            try
            {
                //初始化工具
                geoprocessor.OverwriteOutput = true;
                // Input priority and the output check match PolygonToLine.
                UnsplitLine tool = new UnsplitLine();
                //输入要素
                if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else if (paramClass.FirstFeatureClass != null)//如果shp为空 则获取输入图层中 shp路径
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (paramClass.FirstFeatureLayer != null && paramClass.FirstFeatureLayer.FeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("请输入图层！");
                }
                if (string.IsNullOrWhiteSpace(paramClass.OutFeatureClassPath))
                {
                    throw new Exception("请添加输出路径");
                }
                tool.out_feature_class = paramClass.OutFeatureClassPath;
                // Lines merge only where they share values in every listed field, joined as "A;B".
                // With no fields listed, connected lines may merge regardless of attributes.
                if (paramClass.ListDissolveFiledName != null && paramClass.ListDissolveFiledName.Count > 0)
                {
                    tool.dissolve_field = string.Join(";", paramClass.ListDissolveFiledName);
                }
                IGeoProcessorResult tGeoResult = (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("取消线分割异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch (Exception ex)
            {
                // Same message choice as FeatureToLine and PolygonToLine.
                throw new Exception(geoprocessor.MessageCount > 0 ? ReturnMessages(geoprocessor) : ex.Message);
            }
        }
        /// <summary>
        /// 相减分析 FirstFeatureClassPath为输入图层，SecondFeatureClassPath为相减图层
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <exception cref="Exception"></exception>
        public static void EraseAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                Erase tool = new Erase();
                // The input side prefers class, then layer, then path, and takes the layer without
                // checking for a feature class.
                if (paramClass.FirstFeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (paramClass.FirstFeatureLayer != null)
                {
                    tool.in_features = paramClass.FirstFeatureLayer;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else
                {
                    throw new Exception("相减分析输入图层为空");
                }
                // The erase side prefers class, then path, then layer, which is a different order
                // from the input side.
                if (paramClass.SecondFeatureClass != null)
                {
                    tool.erase_features = paramClass.SecondFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                {
                    tool.erase_features = paramClass.SecondFeatureClassPath;
                }
                else if (paramClass.SecondFeatureLayer != null)
                {
                    tool.erase_features = paramClass.SecondFeatureLayer;
                }
                else
                {
                    throw new Exception("相减分析输入图层为空");
                }

                tool.out_feature_class = paramClass.OutFeatureClassPath;
                // Tolerance goes to the tool as stored, blank or not.
                tool.cluster_tolerance = paramClass.Tolerance;
                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("相减分析发生异常：" + ReturnMessages(geoprocessor));
                }
                // The remaining output is decoded only when requested.
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 拆分多部件
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <exception cref="Exception"></exception>
        public static void MultipartToSinglePath(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                MultipartToSinglepart tool = new MultipartToSinglepart();
                // Only a feature class object or a path is accepted; a layer alone reaches the
                // exception.
                if (paramClass.FirstFeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else
                {
                    throw new Exception("拆分多部件输入图层为空");
                }

                // The output path is passed without a blank check.
                tool.out_feature_class = paramClass.OutFeatureClassPath;
                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("拆分多部件发生异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Repairs inFC's geometry in place with a new geoprocessor and no try block, so Execute
        /// exceptions reach the caller unchanged.
        /// </summary>
        public static void RepairGeo(IFeatureClass inFC, bool IsDeleteNullData)
        {
            Geoprocessor gPTool = new Geoprocessor();
            RepairGeometry repair = new RepairGeometry();
            repair.in_features = inFC;
            // true maps to "TRUE", which deletes features with empty geometry; false maps to
            // "FALSE", which keeps them.
            repair.delete_null = IsDeleteNullData == true ? "TRUE" : "FALSE";

            // OverwriteOutput is not set, since the tool modifies its input rather than creating
            // an output.
            IGeoProcessorResult gpResult = (IGeoProcessorResult)gPTool.Execute(repair, null);
            if (gpResult == null || gpResult.Status != esriJobStatus.esriJobSucceeded)
            {
                // 获得失败信息
                throw new Exception(ReturnMessages(gPTool));
            }
        }

        /// <summary>
        /// 相交取反分析 FirstFeatureClassPath为输入图层，SecondFeatureClassPath为相交取反图层
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <exception cref="Exception"></exception>
        public static void SymmetricalDifferenceAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                SymDiff tool = new SymDiff();
                // Both sides accept only a feature class or a path, class first; layer members are
                // not considered.
                if (paramClass.FirstFeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else
                {
                    throw new Exception("相交取反分析输入图层为空");
                }
                if (paramClass.SecondFeatureClass != null)
                {
                    tool.update_features = paramClass.SecondFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                {
                    tool.update_features = paramClass.SecondFeatureClassPath;
                }
                else
                {
                    throw new Exception("相交取反分析输入图层为空");
                }
                // ALL keeps both inputs' attributes on the output pieces. Tolerance is passed as
                // stored.
                tool.join_attributes = "ALL";
                tool.out_feature_class = paramClass.OutFeatureClassPath;
                tool.cluster_tolerance = paramClass.Tolerance;
                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("相交取反分析发生异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 标识分析 FirstFeatureClassPath为输入图层，SecondFeatureClassPath为标识图层
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <exception cref="Exception"></exception>
        public static void IdentifyAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                Identity tool = new Identity();
                // Both the input side and the identity side use class, then path, then layer.
                if (paramClass.FirstFeatureClass != null)
                {
                    tool.in_features = paramClass.FirstFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.FirstFeatureClassPath))
                {
                    tool.in_features = paramClass.FirstFeatureClassPath;
                }
                else if (paramClass.FirstFeatureLayer != null)
                {
                    tool.in_features = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("标识分析输入图层为空");
                }
                if (paramClass.SecondFeatureClass != null)
                {
                    tool.identity_features = paramClass.SecondFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                {
                    tool.identity_features = paramClass.SecondFeatureClassPath;
                }
                else if (paramClass.SecondFeatureLayer != null)
                {
                    tool.identity_features = paramClass.SecondFeatureLayer;
                }
                else
                {
                    throw new Exception("标识分析输入图层为空");
                }
                // ALL carries every identity attribute onto the split input features. Tolerance is
                // passed as stored.
                tool.join_attributes = "ALL";
                tool.out_feature_class = paramClass.OutFeatureClassPath;
                tool.cluster_tolerance = paramClass.Tolerance;
                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("标识分析发生异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 按位置选取要素工具
        /// </summary>
        /// <param name="paramClass"></param>
        public static void SelectLayerByLocationAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                SelectLayerByLocation tool = new SelectLayerByLocation();
                // The tool works on a layer, so only layer objects are accepted for in_layer:
                // FirstFeatureLayer2 first, then FirstFeatureLayer.
                if (paramClass.FirstFeatureLayer2 != null)
                {
                    tool.in_layer = paramClass.FirstFeatureLayer2;
                }
                else if (paramClass.FirstFeatureLayer != null)
                {
                    tool.in_layer = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("空间选取输入图层为空");
                }
                //选取图层
                if (paramClass.SecondFeatureClass != null)
                {
                    // The selecting side accepts class, path or layer, in that order.
                    tool.select_features = paramClass.SecondFeatureClass;
                }
                else if (!string.IsNullOrWhiteSpace(paramClass.SecondFeatureClassPath))
                {
                    tool.select_features = paramClass.SecondFeatureClassPath;
                }
                else if (paramClass.SecondFeatureLayer != null)
                {
                    tool.select_features = paramClass.SecondFeatureLayer;
                }
                else
                {
                    throw new Exception("空间选取输入图层为空");
                }
                // Overlap_type is passed as stored. NEW_SELECTION replaces any selection already
                // on the layer, and Tolerance serves as the search distance.
                tool.out_layer_or_view = paramClass.OutFeatureClassPath;
                //选取规则
                tool.overlap_type = paramClass.Overlap_type;
                //选取方式 NEW_SELECTION、ADD_TO_SELECTION、REMOVE_FROM_SELECTION、SUBSET_SELECTION
                tool.selection_type = "NEW_SELECTION";
                //缓冲范围
                tool.search_distance = paramClass.Tolerance;

                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("空间选取发生异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 按属性选取
        /// </summary>
        /// <param name="paramClass"></param>
        public static void SelectLayerByAttributeAnalysis(GPParamClass paramClass)
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                SelectLayerByAttribute tool = new SelectLayerByAttribute();
                // Selects in place on FirstFeatureLayer2, or else FirstFeatureLayer, with
                // NEW_SELECTION and Where_clause, and returns nothing. ExcuteInGDB hands that same
                // layer back as its result.
                if (paramClass.FirstFeatureLayer2 != null)
                {
                    tool.in_layer_or_view = paramClass.FirstFeatureLayer2;
                }
                else if (paramClass.FirstFeatureLayer != null)
                {
                    tool.in_layer_or_view = paramClass.FirstFeatureLayer;
                }
                else
                {
                    throw new Exception("输入图层为空");
                }
                //选取方式 NEW_SELECTION、ADD_TO_SELECTION、REMOVE_FROM_SELECTION、SUBSET_SELECTION
                tool.selection_type = "NEW_SELECTION";
                //选取条件
                tool.where_clause = paramClass.Where_clause;

                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("空间选取发生异常：" + ReturnMessages(geoprocessor));
                }

            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 合并分析
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <param name="cluster_tolerance"></param>
        /// <exception cref="Exception"></exception>
        public static void MergeAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer, string cluster_tolerance = "0.0001")
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                Merge tool = new Merge();

                // Inputs are joined as "path;" per item, without quotes and with a trailing
                // semicolon: ["C:\a.shp","C:\b.shp"] gives "C:\a.shp;C:\b.shp;". A null list
                // throws NullReferenceException in the loop.
                string inputStr = "";
                foreach (string item in paramClass.ListInFeatureClassPath)
                {
                    inputStr += item + ";";
                }
                tool.inputs = inputStr;
                // Merge writes one new dataset at OutFeatureClassPath containing the features of
                // every input.
                tool.output = paramClass.OutFeatureClassPath;

                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("合并分析发生异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);

                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 追加分析
        /// </summary>
        /// <param name="paramClass"></param>
        /// <param name="pFeatureLayer"></param>
        /// <param name="cluster_tolerance"></param>
        /// <exception cref="Exception"></exception>
        public static void AppendAnalysis(GPParamClass paramClass, ref IFeatureLayer pFeatureLayer, string cluster_tolerance = "0.0001")
        {
            try
            {
                //初始化工具
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                Append tool = new Append();

                string inputStr = "";
                // Builds the same unquoted "path;" list as MergeAnalysis.
                foreach (string item in paramClass.ListInFeatureClassPath)
                {
                    inputStr += item + ";";
                }
                tool.inputs = inputStr;
                tool.output = paramClass.OutFeatureClassPath;
                // The target is the existing dataset at OutFeatureClassPath, which receives the
                // appended rows.
                tool.target = paramClass.OutFeatureClassPath;
                // NO_TEST appends inputs whose fields differ from the target without requiring a
                // schema match.
                tool.schema_type = "NO_TEST";

                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("合并分析发生异常：" + ReturnMessages(geoprocessor));
                }
                if (paramClass.IsGetOutPutFeature)
                {
                    pFeatureLayer = GetOutPutFeatureClass(tGeoResult);

                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查几何
        /// </summary>
        /// <param name="paramClass">参数类</param>
        /// <param name="CheckDLTBG">检查结果表</param>
        public static void CheckGeometry(GPParamClass paramClass, ref ITable CheckDLTBG, string cluster_tolerance = "0.0001")
        {
            try
            {
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;

                CheckGeometry tool = new CheckGeometry();
                // Input paths are quoted and semicolon-joined as in FeatureToLine. A null or empty
                // list throws before the tool runs.
                if (paramClass.ListInFeatureClassPath != null && paramClass.ListInFeatureClassPath.Count() > 0)
                {
                    if (paramClass.ListInFeatureClassPath.Count > 1)
                    {
                        tool.in_features = "'" + string.Join("';'", paramClass.ListInFeatureClassPath) + "'";
                    }
                    else
                    {
                        tool.in_features = "'" + paramClass.ListInFeatureClassPath[0] + "'";
                    }
                }
                else
                {
                    throw new Exception("请输入要检查的图层！");
                }
                if (!string.IsNullOrWhiteSpace(paramClass.OutFeatureClassPath))
                {
                    // Path.Combine with a single argument returns it unchanged, so out_table is
                    // OutFeatureClassPath as given.
                    tool.out_table = Path.Combine(paramClass.OutFeatureClassPath);
                }
                else
                {
                    throw new Exception("请选择输出结果路径！");
                }
                IGeoProcessorResult tGeoResult = null;
                try
                {
                    tGeoResult =
                     (IGeoProcessorResult)geoprocessor.Execute(tool, null);
                }
                catch (Exception err)
                {
                    object error = null;
                    throw new Exception(geoprocessor.GetMessages(ref error));
                }
                if (tGeoResult == null || tGeoResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    // 获得失败信息
                    throw new Exception("检查几何发生异常：" + ReturnMessages(geoprocessor));
                }
                // The result table is decoded only when IsGetOutPutFeature is set; otherwise
                // CheckDLTBG keeps the caller's value.
                if (paramClass.IsGetOutPutFeature)
                {
                    CheckDLTBG = GetOutPutTable(tGeoResult);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private static ITable GetOutPutTable(IGeoProcessorResult tGeoResult)
        {
            // The table counterpart of GetOutPutFeatureClass: output 0 is decoded as a table view
            // into an ITable and its query filter.
            IGPUtilities pGPUtilities = new GPUtilitiesClass();
            ITable outPuutTable = null;
            IQueryFilter outPutQueryFilter = null;
            try
            {
                //解码获取生成的表对象
                pGPUtilities.DecodeTableView(
                     (IGPValue)tGeoResult.GetOutput(0), out outPuutTable, out outPutQueryFilter);
                // The table is returned as decoded, not wrapped in a layer or standalone table
                // object.
                return outPuutTable;
            }
            catch (Exception ex)
            {
                throw new Exception("获取检查结果异常：" + ex.Message);
            }
            finally
            {
                // As in GetOutPutFeatureClass, only the filter is released, because the table goes
                // back to the caller.
                if (outPutQueryFilter != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(outPutQueryFilter);
                }
            }
        }
    }
}
