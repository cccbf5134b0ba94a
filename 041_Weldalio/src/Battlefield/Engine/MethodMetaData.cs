/*
 * Describes one widget method, built from an XML element while widget metadata is loaded. It keeps
 * a back-reference to the owning WidgetMetaData and builds one ParameterMetaData per child of the
 * optional ParameterMetaDatas element.
 */
using Weldalio.Core;
namespace Battlefield.Engine
{
    using Battlefield.Core;
    using Weldalio.Core.Protocols;
    using System.Linq;
    using System.Xml.Linq;

    public sealed class MethodMetaData
    {
        public string MethodName { get; } = string.Empty;

        public MethodMetaData(WidgetMetaData widget_meta_data, XElement xe)
        {
            this.WidgetMetaData = widget_meta_data;
            this.DisplayName = MuiString.FromXElement(xe.Element(@"DisplayName"));
            // MethodName is required: a missing element throws, and the exception propagates out
            // of ModuleMetaData.LoadFrom for the whole module.
            this.MethodName = xe.Element(@"MethodName").Value;
            XElement pmd_s_xe = xe.Element(@"ParameterMetaDatas");
            // Without this element ParameterMetaDatas stays null rather than empty, so readers
            // must check for null.
            if (pmd_s_xe != null)
            {
                this.ParameterMetaDatas = pmd_s_xe.Elements().Select(pmd_xe =>
                      new ParameterMetaData(pmd_xe)).ToArray();
            }
        }

        internal WidgetMetaData WidgetMetaData { get; set; }
        public MuiString DisplayName { get; }
        public ParameterMetaData[] ParameterMetaDatas { get; }
    }
}
