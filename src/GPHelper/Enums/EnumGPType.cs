namespace TALDAVEL.Framework.AE.GPHelper
{
    /// <summary>
    /// 地理处理工具枚举
    /// </summary>
    public enum EnumGPType
    {
        /// <summary>
        /// Members have implicit values, so Default is 0, which is also the value of an unset
        /// field.
        /// </summary>
        Default,
        /// <summary>
        /// 按公共属性溶解
        /// </summary>
        Dissolve,
        /// <summary>
        /// 联合
        /// </summary>
        Union,
        /// <summary>
        /// 要素类转要素
        /// </summary>
        FcToFc,
        /// <summary>
        /// 相交
        /// </summary>
        Intersect,
        /// <summary>
        /// 擦除
        /// </summary>
        Erase,/// <summary>
        /// 面转线
        /// </summary>
        PolygonToLine,
        /// <summary>
        /// 消除线重叠
        /// </summary>
        UnsplitLine,
        /// <summary>
        /// 按图层选
        /// </summary>
        SelectLayerByLocation,
        /// <summary>
        /// Inserting a member before the end shifts the number of every member after it. Append new
        /// members if the values are stored.
        /// </summary>
        SelectLayerByAttribute,
        /// <summary>
        /// 多部件拆单部件
        /// </summary>
        MultipartToSinglePath,
        /// <summary>
        /// 空间联接
        /// </summary>
        SpatialJoin,
        Get20XDLTB,
		//标准识别
        Identify,
        //变更差异处理
        BGTBYCL,
        //转图
        YBG,
        //城镇村
        CZCYCL,
        CZCBG,
        //行政区
        XZQYCL,
        XZQBG,
        //基础地理要素
        CJDCQYCL,
        CJDCQBG,
		 //勾绘底版变更
        GDDBBG,
        //索引五号
        SXWH
    }
}
