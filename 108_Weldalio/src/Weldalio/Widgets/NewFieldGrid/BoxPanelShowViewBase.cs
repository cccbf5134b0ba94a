/*
 * A user control that stacks a header element above a grid element in a DockPanel. It passes any
 * Security or field collection assigned to it on to the grid element. The constructor reads both
 * abstract properties, so a subclass must return usable elements before its own constructor body
 * has run. GridView must implement ISecuritySettable and IFieldsSettable; otherwise the `as` casts
 * in the setters yield null and the assignments throw.
 */
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.NewFieldGrid {
    public abstract class BoxPanelShowViewBase : UserControl, IFieldsSettable, ISecuritySettable {
        Security _security;
        public Security Security {
            get { return _security; }
            set {
                _security = value;
                (GridView as ISecuritySettable).Security = _security;
            }
        }

        ICollection<Weldalio.Core.Field> _fields;
        public ICollection<Weldalio.Core.Field> fields {
            get { return _fields; }
            set {
                _fields = value;
                (GridView as IFieldsSettable).fields = value;
            }
        }

        public abstract UIElement GridView { get; }
        public abstract UIElement HeaderLayout { get; }

        DockPanel MainDoc = new DockPanel ();

        public BoxPanelShowViewBase () {
            MainDoc.AddChild (HeaderLayout, Dock.Top);
            MainDoc.AddChild (GridView, Dock.Top);
            this.Content = MainDoc;
        }
    }
}
