using System;

namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// Marks a class as a plug-in director.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PluginDirectorAttribute : Attribute
    {
    }

    /// <summary>
    /// The fixed guid of a plug-in class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PluginGuidAttribute : Attribute
    {
        public PluginGuidAttribute(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; }
    }
}
