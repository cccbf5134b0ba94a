using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 实现这个接口，表示这个模块代表
    /// 行业资讯或者个股资讯或者快讯里面三个股市情绪的某一个。
    /// </summary>
    public interface IInfoTypeSettable
    {
        /// <summary>
        /// Sets the info types this module shows.
        /// </summary>
        void SetInfoTypes(List<InfoType> value);

        /// <summary>
        /// Write-only: marks the module as the industry news box.
        /// </summary>
        bool IsIndustryNewsBox { set; }
    }
}
