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
        /// <summary>Battlefield's bid/ask board opens the futures order helper only in the futures trading product.</summary>
        Trade = WeldalioFuturePro,
    }
}
