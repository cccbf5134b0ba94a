using System.Collections.Generic;

namespace Weldalio.Context
{
    /// <summary>
    /// Syleren 服务器登录的入口配置类
    /// </summary>
    internal class EntryConfig
    {
        /// <summary>
        /// 登录后默认进入的页面名称
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// 服务器已选择的入口列表
        /// </summary>
        public List<EntryItem> SelectedItems { get; set; }

        /// <summary>
        /// 服务器可用的入口列表
        /// </summary>
        public List<EntryItem> AvailableItems { get; set; }
    }

    /// <summary>
    /// One tab entry that is listed in either the selected or the available list of an EntryConfig.
    /// </summary>
    internal class EntryItem
    {
        public string Name { get; set; }
        public string TabKey { get; set; }
    }
}
