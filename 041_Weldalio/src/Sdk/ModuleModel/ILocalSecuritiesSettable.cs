using Weldalio.Core;
using Weldalio.Sdk.Interface;
using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 设置本地证券代码
    /// </summary>
    public interface ILocalSecuritiesSettable
    {
        /// <summary>
        /// Setting this property replaces the module's local securities.
        /// </summary>
        ICollection<Security> local_securities { get; set; }

        /// <summary>
        /// A separate entry point for setting the securities only, apart from assigning the
        /// property.
        /// </summary>
        void OnlySetSecurities(ICollection<Security> securities);

    }
}
