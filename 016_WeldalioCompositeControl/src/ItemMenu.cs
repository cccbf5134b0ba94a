using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// A menu entry holds either sub-items or an embedded screen; UserControlMenuItem decides which
    /// one to show by whether SubItems is null.
    /// </summary>
    public class ItemMenu : NotifyPropertyChanged
    {
        /// <summary>
        /// 条目显示内容
        /// </summary>
        public string Header { private set; get; }
        /// <summary>
        /// 条目显示图标
        /// </summary>
        public PackIconKind Icon { private set; get; }
        /// <summary>
        /// 条目下的子项列表
        /// </summary>
        public List<SubItem> SubItems { private set; get; }
        /// <summary>
        /// 嵌入页面
        /// </summary>
        public UserControl Screen { private set; get; }
        private bool _redPointVisible = false;
        /// <summary>
        /// 是否显示红点
        /// </summary>
        public bool RedPointVisible
        {
            get { return _redPointVisible; }
            // Raises PropertyChanged so the bound expander's dot updates.
            set { OnPropertyChanged(value, ref _redPointVisible); }
        }

        /// <summary>
        /// 构造条目
        /// </summary>
        /// <param name="header">标题</param>
        /// <param name="subItems">子项列表</param>
        public ItemMenu(string header, List<SubItem> subItems)
        {
            Header = header;
            SubItems = subItems;
        }
        /// <summary>
        /// 构造条目
        /// </summary>
        /// <param name="header">标题</param>
        /// <param name="screen">嵌入界面</param>
        public ItemMenu(string header, UserControl screen)
        {
            Header = header;
            Screen = screen;
        }

        /// <summary>
        /// 构造条目
        /// </summary>
        /// <param name="header">标题</param>
        /// <param name="subItems">子项列表</param>
        /// <param name="icon">图标</param>
        public ItemMenu(string header, List<SubItem> subItems, PackIconKind icon)
        {
            Header = header;
            SubItems = subItems;
            Icon = icon;
        }
        /// <summary>
        /// 构造条目
        /// </summary>
        /// <param name="header">标题</param>
        /// <param name="screen">嵌入界面</param>
        /// <param name="icon">图标</param>
        public ItemMenu(string header, UserControl screen, PackIconKind icon)
        {
            Header = header;
            Screen = screen;
            Icon = icon;
        }
    }
}
