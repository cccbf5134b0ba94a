using System.Collections.Generic;
using Weldalio.Interface;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget that offers its own entries to the menu of the DIY container it sits in.
    /// </summary>
    public interface IDiyMenuItemSettable
    {
        List<DiyMenuItem> MenuItems { get; set; }
    }
}
