/*
 * Carries one settable IApplicationAbility so callers can customise application-level behaviour.
 */
using Weldalio.Core.Interfaces;

namespace Weldalio.Api.Quotes
{
    public class DataCenterSettings
    {
        /// <summary>
        /// 获取或设置应用层的功能定制
        /// </summary>
        public IApplicationAbility ApplicationAbility { get; set; }
    }
}
