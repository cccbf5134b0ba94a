using Weldalio.Core;

namespace Weldalio.Plugins
{
    /// <summary>
    /// One ranking of the summary rank plug-ins: the string key of its name, the quote field it
    /// sorts by and whether it sorts descending. The names are the keys the ranking table and the
    /// saved settings (RankTypeName) use.
    /// </summary>
    public class SummaryRankType
    {
        public const string Rise = nameof(Rise);
        public const string Decline = nameof(Decline);
        public const string RateOfRise = nameof(RateOfRise);
        public const string RateOfDecline = nameof(RateOfDecline);
        public const string Volume = nameof(Volume);
        public const string VolumeRatio = nameof(VolumeRatio);

        public SummaryRankType(string showNameKey, QuoteField field, bool isDescending = true)
        {
            ShowNameKey = showNameKey;
            FieldID = field.FieldID;
            IsDescending = isDescending;
        }

        public string ShowNameKey { get; }

        public uint FieldID { get; }

        public bool IsDescending { get; }
    }
}
