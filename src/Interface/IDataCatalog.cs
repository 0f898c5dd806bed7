/*
 * Exposes five UI objects as untyped getters, so callers must cast them to concrete types.
 */
namespace TALDAVEL.Framework.AE.Interface
{
    public interface IDataCatalog
    {
        object TocCtrl { get; }

        object BarManager { get; }

        object MapContextMenu { get; }

        object GroupContextMenu { get; }

        object LayerContextMenu { get; }
    }
}
