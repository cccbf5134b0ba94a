using Weldalio.Core;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Implicit values follow declaration order from 0. Add new members at the end so stored
    /// numbers keep their meaning.
    /// </summary>
    public enum ProductTypes
    {
        WeldalioB2C = 0,
        WeldalioFuturePro,
        WeldalioB2B,
    }
}
