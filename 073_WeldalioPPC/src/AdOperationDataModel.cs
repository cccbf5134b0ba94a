/*
 * Holds a list of ad change push entries and answers whether any entry of the barrage kind carries
 * a given function key. Setting AdType splits the value at underscores into AdBitType and
 * FunctionType, and ContainsBarrageKey compares those two parts by exact string equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Weldalio.PPC
{
    public class AdOperationInfo : IParseData
    {
        public IList<AdChangedPush> Infos { get; set; }

        public bool ContainsBarrageKey(string key)
        {
            // Returns false for a null or empty key or a null Infos list; e.g. an entry with
            // AdType "pctimesharebarrage_x" matches key "x".
            if (!string.IsNullOrEmpty(key))
            {
                return Infos?.Any(t => (t.AdBitType?.Equals("pctimesharebarrage") ?? false) && (t.FunctionType?.Equals(key) ?? false)) ?? false;
            }
            return false;
        }
    }

    public class AdChangedPush
    {
        private string _adType;

        [JsonPropertyName("adType")]
        public string AdType
        {
            get => _adType;
            set
            {
                _adType = value;

                // A value without an underscore leaves AdBitType and FunctionType as they were;
                // only the first two parts are kept, so "a_b_c" gives "a" and "b".
                if (value?.Contains("_") == true)
                {
                    var tmp = value.Split('_');
                    AdBitType = tmp[0];
                    FunctionType = tmp[1];
                }
            }
        }

        [JsonIgnore]
        public string AdBitType { get; private set;}

        [JsonIgnore]
        public string FunctionType { get; private set; }

        [JsonPropertyName("time")]
        public int Time { get; set; }
    }
}
