using System;
using Weldalio.Core;

namespace Weldalio.Sdk.Plugin
{
    /// <summary>
    /// A grid that a plug-in's own business drives: while IsCustomBusiness is set, the grid hands
    /// a selected security to the plug-in instead of casting it.
    /// </summary>
    public interface ICustomBusinessCast
    {
        bool IsCustomBusiness { get; set; }

        event Action<object, Security> CustomBusinessSecurityChanged;
    }
}
