using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.QuoteReplay;

[JsonSourceGenerationOptions(DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, WriteIndented = false, IncludeFields = true)]
[JsonSerializable(typeof(QuoteReplayPushedDataModel))]
[JsonSerializable(typeof(QuoteReplayTradeRecordModel))]
[JsonSerializable(typeof(QuoteReplayPeriodRecordModel))]
[JsonSerializable(typeof(QuoteReplayPushedDataRecordModel))]
[JsonSerializable(typeof(List<QuoteReplayTradeRecordModel>))]
[JsonSerializable(typeof(List<QuoteReplayPeriodRecordModel>))]
[JsonSerializable(typeof(List<QuoteReplayPushedDataRecordModel>))]
internal partial class QuoteReplayJsonContext : JsonSerializerContext
{
}
