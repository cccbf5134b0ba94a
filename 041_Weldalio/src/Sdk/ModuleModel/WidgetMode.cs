using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// How a widget lays itself out. The brief layout is the compact one used inside other
    /// widgets; its other names all stand for the same value.
    /// </summary>
    public enum WidgetMode
    {
        Default = 0,
        Brief = 1,
        Briefly = Brief,
        BriefMode = Brief,
        Module = Brief,
        SmallHelper = Brief,
        miniDebug = Brief,
        [Obsolete("Use Brief.")]
        LayOutDisplay = Brief,
    }
}
