using System;

namespace Weldalio.Sdk.Extension
{
    /// <summary>
    /// Marks a module class with the name it goes by for the user (TrendPlaybackModule's "走势回放").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ModuleAttribute : Attribute
    {
        public string Alias { get; set; }
    }
}
