/*
 * Base for views that show a key-statistics grid. Subclasses supply GridView and HeaderLayout,
 * while the Security and KeyStaticsItems setters store their value and forward it to GridView
 * through ISecuritySettable and IKeyStaticsItemListSettable. GridView is therefore expected to
 * implement both interfaces.
 */
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    public abstract class BoxPanelShowViewBase : UserControl, IKeyStaticsItemListSettable, ISecuritySettable
    {
        private Security _security;
        public Security Security
        {
            get => _security;
            set
            {
                // Reassigning an equal security returns early, so GridView is not told again;
                // KeyStaticsItems has no such check and always forwards.
                if (value == _security) return;
                _security = value;
                (GridView as ISecuritySettable).Security = _security;
            }
        }

        private System.Collections.Generic.ICollection<KeyStaticsItem> _keyStaticsItems;
        public System.Collections.Generic.ICollection<KeyStaticsItem> KeyStaticsItems
        {
            get => _keyStaticsItems;
            set 
            {
                _keyStaticsItems = value;
                (GridView as IKeyStaticsItemListSettable).KeyStaticsItems = value;
            }
        }


        public abstract UIElement GridView { get; }
        public abstract UIElement HeaderLayout { get; }

    }
}
