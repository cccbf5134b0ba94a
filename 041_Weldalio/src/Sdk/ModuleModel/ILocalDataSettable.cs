using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Preloaded data table.
    /// </summary>
    public interface ILocalDataSettable
    {
        /// <summary>
        /// 预置数据表
        /// </summary>
        Dictionary<Security, Dictionary<Field, object>> LocalData { get; set; }
    }
}
