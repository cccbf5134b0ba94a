using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Api.Quotes.Protocols.Api.Request
{
    /// <summary>
    /// Only one business type exists, and it is the zero value, so an unset field selects Telsatix.
    /// </summary>
    public enum ApiBusinessType
    {
        Telsatix = 0,
        Web = 1,
        Business = Telsatix, telsatix = Telsatix, // the Telsatix business under its callers' other names
    }
}
