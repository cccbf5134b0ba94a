/*
 * Holds a group name and a name, both empty by default, plus a predicate over a variable and a
 * double value.
 */
using System;

namespace GalvoLin.Abstractions
{
    public class DataGroup
    {
        public Func<IVariable, Value<double>, bool> GroupCondition { get; set; }
        public string GroupName { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
