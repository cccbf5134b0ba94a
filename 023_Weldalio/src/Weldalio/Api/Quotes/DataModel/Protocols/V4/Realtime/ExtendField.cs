/*
 * Pairs a quote field with a period so the pair can be serialized as a sub-object of a request.
 */
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Helper;
using Weldalio.Serialization.Property;
using Weldalio.Api.Quotes.Protocols.Api.Helper;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;

[ProtocolJsonGMSSub]
internal record ExtendField : ISerializer
{
    [ProtocolFieldsV4("data_field", "")]
    public QuoteField DataFeild { get; set; }

    [ProtocolPeriodV4("time_period")]
    public Period Period { get; set; }

    public ExtendField(QuoteField field, Period period)
    {
        DataFeild = field;
        Period = period;

        // Constructing an instance registers it in a shared lookup. The key is the field ID and
        // the period's global name joined by an underscore. A later instance with the same pair
        // replaces the earlier entry.
        RealtimeParseHelper.KeysToExtends[string.Format("{0}_{1}", field.FieldID, PeriodHelper.GetGlobalName(period))] = this;
    }
}
