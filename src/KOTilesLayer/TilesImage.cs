using System.Drawing;
using ESRI.ArcGIS.Geometry;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// 瓦片拼接结果
    /// </summary>
    public class TilesImage
    {
        /// <summary>
        /// 查询的瓦片数
        /// </summary>
        public int ImgCount { get; set; }
        /// <summary>
        /// 缺失的瓦片数
        /// </summary>
        public int NullImgCount { get; set; }
        /// <summary>
        /// 第一张瓦片的左上角
        /// </summary>
        public IPoint Origin { get; set; }
        /// <summary>
        /// 该级别的分辨率
        /// </summary>
        public double Resolution { get; set; }
        /// <summary>
        /// 拼接的图像
        /// </summary>
        public Bitmap Img { get; set; }
    }
}
