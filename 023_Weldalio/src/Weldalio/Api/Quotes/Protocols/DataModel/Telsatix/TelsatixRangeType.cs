namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix
{
    /// <summary>
    /// The range kinds of a ranking request; the request sends the member's name as its "type"
    /// (an exclusion may name several, comma-joined, as Code,Block).
    /// </summary>
    public enum TelsatixRangeType
    {
        Markets = 0,

        Codes = 1,

        Blocks = 2,

        Code = 3,

        Block = 4,
    }
}
