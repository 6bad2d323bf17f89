/*
 * Empty base class for the data managers, constructible only through its internal constructor.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
    public class BaseDataManager
    {
        internal BaseDataManager()
        {
        }
    }
}
