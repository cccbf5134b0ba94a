/*
 * Serializable model joining the securities, fields and period holder contracts, plus one
 * AdjustTtype string.
 */
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    public interface ICandleMarketSubscribeModel : ISerializer,
        ISecuritiesHolder,
        IFieldsHolder,
        IPeriodHolder
    {
        string AdjustTtype { get; set; }
    }
}
