/*
 * Exposes a settable collection of Market values.
 */
using Weldalio.Core;
using System.Collections.Generic;
namespace Weldalio.Sdk.ModuleModel
{
    public interface IMarketsSettable
    {
        ICollection<Market> markets { get; set; }
    }
}
