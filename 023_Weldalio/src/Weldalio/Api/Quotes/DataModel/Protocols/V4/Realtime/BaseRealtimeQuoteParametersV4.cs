/*
 * Base for V4 realtime request parameters, carrying the code list, data fields and language under
 * their request keys. Language is copied from the serialization layer's static language value each
 * time an instance is created.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;

internal abstract class BaseRealtimeQuoteParametersV4 : IRealtimeQuoteParameters
{
    [ProtocolCodeListV4("code_list")]
    public IReadOnlyCollection<Security> Securities { get; set; }

    [ProtocolFieldsV4("data_fields")]
    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    [ProtocolNormalV4("lang", "req")]
    public string Language { get; set; } = WeldalioSerialization.Language;
}
