using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// WebApp数据管理器
    /// </summary>
    public interface IWebAppManager : IWeldalioInterface
    {
        /// <summary>
        /// 添加一个App
        /// </summary>
        bool Add(WebAppItem item);


        /// <summary>
        /// 更新一个App
        /// </summary>
        bool Update(WebAppItem item);


        /// <summary>
        /// 批量更新列表
        /// </summary>
        bool BatchUpdate(List<WebAppItem> list);


        /// <summary>
        /// 删除一个App
        /// </summary>
        bool Remove(WebAppItem item);

        /// <summary>
        /// 刷新所有App的rowindex
        /// </summary>
        void RefreshIndex();

        /// <summary>
        /// Loads the initial web app items.
        /// </summary>
        void InitWebItems();
    }
}
