// Stand-in for ICSharpCode.AvalonEdit: syntax highlighting definitions. A definition is read from
// its XSHD file and kept by the manager under its name; the TextBox-based editor does not colour
// text.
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

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    internal sealed class XshdDefinition : IHighlightingDefinition
    {
        public XshdDefinition(string name) => Name = name;

        public string Name { get; }
    }

    /// <summary>The definitions loaded with it as resolver, by name.</summary>
    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> definitions = new Dictionary<string, IHighlightingDefinition>();

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IHighlightingDefinition GetDefinition(string name)
            => name != null && definitions.TryGetValue(name, out var definition) ? definition : null;

        internal void Register(IHighlightingDefinition definition)
        {
            if (!string.IsNullOrEmpty(definition.Name))
            {
                definitions[definition.Name] = definition;
            }
        }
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
            var definition = new XshdDefinition((string)root.Attribute("name"));
            (resolver as HighlightingManager)?.Register(definition);
            return definition;
        }
    }
}
