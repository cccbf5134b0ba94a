/*
 * Declares no members; BrisaLioContext.BusinessSetting obtains it through
 * Singleton<BusinessSetting>.GetInstance().
 */
using Weldalio.Context;
using Weldalio.Util;

namespace Weldalio.Context
{
    class BusinessSetting : Singleton<BusinessSetting>, IBusinessSetting
    {
    }
}
