/*
 * Holds one method parameter's name, localized display name and default value, read from an XML
 * element. ParameterName and DefaultValue are required elements, and a missing one throws during
 * construction, which aborts loading of the enclosing module.
 */
using Weldalio.Core;
namespace Battlefield.Engine
{
    using Battlefield.Core;
    using Weldalio.Core.Protocols;
    using System.Xml.Linq;

    public sealed class ParameterMetaData
    {
        public ParameterMetaData(XElement xe)
        {
            this.ParameterName = xe.Element(@"ParameterName").Value;
            this.DisplayName = MuiString.FromXElement(xe.Element(@"DisplayName"));
            this.DefaultValue = xe.Element(@"DefaultValue").Value;
        }

        public string DefaultValue { get; }
        public string ParameterName { get; }
        public MuiString DisplayName { get; }
    }
}
