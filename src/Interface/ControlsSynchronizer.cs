namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// 地图与布局控件同步器
    /// </summary>
    public class ControlsSynchronizer
    {
    }
}
