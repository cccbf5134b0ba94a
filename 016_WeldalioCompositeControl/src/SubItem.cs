/*
 * A named sub-entry of an ItemMenu with an optional embedded screen, and a red-point flag whose
 * setter reports changes through the base OnPropertyChanged helper.
 */
using Jalsavan.Sdk;
using Weldalio.Sdk;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    public class SubItem : NotifyPropertyChanged
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { private set; get; }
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
            set { OnPropertyChanged(value, ref _redPointVisible); }
        }

        /// <summary>
        /// Name is what UserControlMenuItem reports in ItemSelected and matches in SetSelectItem.
        /// </summary>
        public SubItem(string name, UserControl screen = null)
        {
            Name = name;
            Screen = screen;
        }
    }
}
