// Stand-in for ICSharpCode.AvalonEdit: syntax highlighting definitions. A definition is read from
// its XSHD file with its name; the TextBox-based editor does not colour text.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver { }

    internal sealed class XshdDefinition : IHighlightingDefinition
    {
        public XshdDefinition(string name) => Name = name;

        public string Name { get; }
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>Reads a SyntaxDefinition element and its name.</summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            var root = XElement.Load(reader);
            if (root.Name.LocalName != "SyntaxDefinition")
            {
                throw new XmlException("Not a highlighting definition: the root element is " + root.Name.LocalName + ".");
            }
            return new XshdDefinition((string)root.Attribute("name"));
        }
    }
}
