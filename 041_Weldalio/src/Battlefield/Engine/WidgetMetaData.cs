/*
 * Describes one widget type of a module: its type name, display name, defining assembly, and
 * method metadata built from the optional MethodMetaDatas element, with each method pointing back
 * to this object. ModuleMetaData.LoadFrom constructs it. CreateWidget instantiates the type by
 * full name from the stored assembly through a public parameterless constructor and links the new
 * widget back to this metadata.
 */
using Weldalio.Core;
namespace Battlefield.Engine
{
    using Battlefield.Core;

    using Weldalio.Core.Protocols;

    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;

    public sealed class WidgetMetaData
    {
        public NewWidget CreateWidget()
        {
            // The type must exist in the assembly and derive from NewWidget; otherwise widget is
            // null and the next line throws NullReferenceException.
            NewWidget widget = this.Asssembly.CreateInstance(this.WidgetType) as NewWidget;
            widget.MetaData = this;
            widget.BorderThickness = new Thickness(0);
            return widget;
        }

        public string WidgetType { get; } = string.Empty;
        internal Assembly Asssembly { get; set; }
        public MuiString DisplayName { get; }
        public MethodMetaData[] MethodMetaDatas { get; }

        internal WidgetMetaData(Assembly asm, XElement xe)
        {
            this.Asssembly = asm;
            this.DisplayName = MuiString.FromXElement(xe.Element(@"DisplayName"));
            this.WidgetType = xe.Element(@"WidgetType").Value;
            // When this element is absent, MethodMetaDatas stays null rather than an empty array.
            XElement mmd_s_xe = xe.Element(@"MethodMetaDatas");
            if (mmd_s_xe != null)
            {
                this.MethodMetaDatas = mmd_s_xe.Elements().Select(
                    wmd_xe =>
                        new MethodMetaData(this, wmd_xe)).ToArray();
            }
        }
    }
}
