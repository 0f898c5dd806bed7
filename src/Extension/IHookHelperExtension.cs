/*
 * Extension helpers that read file checks, custom properties, document paths and the current tool
 * from whichever ArcGIS control an IHookHelper wraps. Each method tests hook.Hook against the
 * control interfaces in a fixed order and casts to the first match. A null helper, a null Hook or
 * an unsupported control gives false or null rather than an exception.
 */
using ESRI.ArcGIS.Controls;

namespace TALDAVEL.Framework.AE.ExtensionMethod
{
    public static class IHookHelperExtension
    {
        /// <summary>
        /// 检查mx文件
        /// </summary>
        /// <param name="hook"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool CheckMxFile(this IHookHelper hook, string filename)
        {
            // Both the helper and its Hook must be non-null before any type test, so a helper
            // created before being bound to a control falls through to the default.
            if (hook != null && hook.Hook != null)
            {
                // The map control is tested before the page layout control, so an object
                // implementing both is handled as a map control.
                if (hook.Hook is IMapControlDefault)
                {
                    return (hook.Hook as IMapControlDefault).CheckMxFile(filename);
                }
                else if (hook.Hook is IPageLayoutControlDefault)
                {
                    return (hook.Hook as IPageLayoutControlDefault).CheckMxFile(filename);
                }
            }
            // False covers both a missing hook and a control type with no CheckMxFile, so callers
            // cannot tell the two apart.
            return false;
        }

        /// <summary>
        /// 获取自定义集合
        /// </summary>
        /// <param name="hook"></param>
        /// <returns></returns>
        public static object GetCustomProperty(this IHookHelper hook)
        {
            if (hook != null && hook.Hook != null)
            {
                if (hook.Hook is IMapControlDefault)
                {
                    return (hook.Hook as IMapControlDefault).CustomProperty;
                }
                else if (hook.Hook is IPageLayoutControlDefault)
                {
                    return (hook.Hook as IPageLayoutControlDefault).CustomProperty;
                }
                else if (hook.Hook is IToolbarControlDefault)
                {
                    // Only this method accepts a toolbar control; the file-related methods return
                    // their defaults for it.
                    return (hook.Hook as IToolbarControlDefault).CustomProperty;
                }
            }
            // Null here means no supported control, not necessarily an empty custom property.
            return null;
        }

        /// <summary>
        /// 获取mxd文档路径
        /// </summary>
        /// <param name="hook"></param>
        /// <returns></returns>
        public static string GetDocumentFilename(this IHookHelper hook)
        {
            if (hook != null && hook.Hook != null)
            {
                if (hook.Hook is IMapControlDefault)
                {
                    return (hook.Hook as IMapControlDefault).DocumentFilename;
                }
                else if (hook.Hook is IPageLayoutControlDefault)
                {
                    return (hook.Hook as IPageLayoutControlDefault).DocumentFilename;
                }
            }
            // A supported control with no loaded document may return its own empty value, distinct
            // from this null.
            return null;
        }


        /// <summary>
        /// 获取当前地图工具
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static object GetCurrMapTool(this object obj)
        {
            // Extends any object, not IHookHelper, so the caller passes the control itself; only
            // map controls are recognized.
            if (obj is IMapControlDefault)
            {
                return (obj as IMapControlDefault).CurrentTool;
            }

            return null;
        }
    }
}
