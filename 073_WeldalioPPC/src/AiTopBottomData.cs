/*
 * Models one top/bottom signal push for a stock, deriving two extra values while the JSON is read:
 * RealTime from the seconds timestamp and IsTop from the signal text.
 */
using System;
using System.Text.Json.Serialization;

namespace Weldalio.PPC
{
    public class AiTopBottomData : IParseData
    {
        [JsonPropertyName("stcok_name")]
        public string StockName { get; set; }

        [JsonPropertyName("stock_code")]
        public string StockCode { get; set; }

        [JsonPropertyName("market_id")]
        public string MarketId { get; set; }

        private ulong _timeStamp;

        [JsonPropertyName("time")]
        public ulong TimeStamp
        {
            get => _timeStamp;
            set
            {
                _timeStamp = value;
                // Adds the seconds to a fixed base that is the Unix epoch shifted forward eight
                // hours, with an unspecified DateTimeKind; e.g. 3600 gives one hour past that
                // base. A value beyond DateTime's range throws.
                RealTime = new DateTime(1970, 1, 1, 8, 0, 0).AddSeconds(value);
            }
        }

        [JsonIgnore]
        public DateTime RealTime { get; private set; }

        private string _signal;

        [JsonPropertyName("signal")]
        public string Signal
        {
            get => _signal;
            set
            {
                _signal = value;
                // Only the exact, case-sensitive text "high" sets IsTop; null or any other value
                // clears it.
                IsTop = value?.Equals("high") ?? false;
            }
        }

        [JsonIgnore]
        public bool IsTop { get; set; }
    }
}
