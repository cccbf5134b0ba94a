using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget whose page can switch some of its functions off (see ShieldFunctionClass).
    /// </summary>
    public interface IShieldFunctionSettable
    {
        IEnumerable<ShieldFunctionType> ShieldFunctions { get; set; }
    }
}
