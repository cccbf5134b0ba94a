/*
 * Describes an action and its named parameters. Parameters and Required start as empty
 * collections, while each ParameterSchema's Enum list and Default value stay null unless set.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Context.Interface.MCP
{
    public class ActionSchema
    {
        public string Action { get; set; }
        public string Description { get; set; }
        public Dictionary<string, ParameterSchema> Parameters { get; set; } = new Dictionary<string, ParameterSchema>();
        public List<string> Required { get; set; } = new List<string>();
    }

    public class ParameterSchema
    {
        public string Type { get; set; }
        public string Description { get; set; }
        public List<string> Enum { get; set; }
        public object Default { get; set; }
    }
}
