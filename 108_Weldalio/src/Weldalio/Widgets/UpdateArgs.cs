namespace Weldalio.Widgets
{
    /// <summary>A reply merged into BidCaches; IsFromBtnMore when the user asked for older rows.</summary>
    public class UpdateArgs
    {
        public bool IsFromBtnMore { get; set; }
    }
}
