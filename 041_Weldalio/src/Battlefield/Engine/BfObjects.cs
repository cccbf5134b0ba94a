/*
 * Data holders for commands, their parameters and return values, read from or written to XML
 * elements. BfCommand takes its name from a required "name" attribute and starts with an empty
 * summary. BfParam converts to and from a "param" element that carries only the "name" and "type"
 * attributes, so Summary is not part of its XML form.
 */
using Weldalio.Core;
namespace Battlefield.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    using Weldalio.Core.Protocols;

    public class BfWidget
    {
    }

    public class BfCommand
    {
        internal BfCommand(XElement command_element)
        {
            // A missing "name" attribute makes Attribute return null, and reading Value then
            // throws NullReferenceException.
            this.Name = command_element.Attribute(@"name").Value;
            this.Summary = new MuiString();
        }

        public string Name { get; internal set; }
        public MuiString Summary { get; internal set; }
        public IEnumerable<BfParam> Params { get; internal set; }
    }

    public class BfParam : BfObject
    {
        public string Name { get; internal set; }
        public MuiString Summary { get; internal set; }
        public string Type { get; set; }

        public XElement ToXElement()
        {
            XElement param_element = new XElement("param");
            param_element.SetAttributeValue("name", this.Name);
            param_element.SetAttributeValue("type", this.Type);
            return param_element;
        }

        public void FromXElement(XElement xe)
        {
            // The null-conditional reads leave Name or Type null when an attribute is absent,
            // instead of throwing as BfCommand does.
            this.Name = xe.Attribute("name")?.Value;
            this.Type = xe.Attribute("type")?.Value;
        }
    }

    public class BfReturn
    {
        public MuiString Summary { get; internal set; }
        public Type Type { get; set; }
    }
}
