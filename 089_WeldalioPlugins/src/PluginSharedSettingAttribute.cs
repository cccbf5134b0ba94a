/*
 * Marker attribute without members, allowed only on properties and fields.
 */
using System;

namespace Weldalio.Plugins
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class PluginSharedSettingAttribute : Attribute
    {
    }
}
