/*
 * Declares a map host's members: the map control and hook as untyped objects, plus a
 * ControlsSynchronizer and the Windows Forms container.
 */
using ESRI.ArcGIS.Controls;
using System.Windows.Forms;

namespace TALDAVEL.Framework.AE
{
    #region 接口
    /// <summary>
    /// 定义kmap接口活动。
    /// </summary>
    public interface IKMap
    {
        /// <summary>
        /// 重写mapctrl属性
        /// </summary>
        object MapCtrl { get; }

        /// <summary>
        /// 获取hook的属性。
        /// </summary>
        object Hook { get; }

        ControlsSynchronizer CtlsSynchronizer { get; }
        Control MapCtrlContainer { get; }
    }
    #endregion
}
