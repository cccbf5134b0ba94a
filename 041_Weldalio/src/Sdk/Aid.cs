/*
 * String constants whose values repeat their own digits, plus a small settings holder for the
 * notification center's selected tab and two read flags.
 */
namespace Weldalio.Sdk
{
    internal sealed class Aid
    {
        public const string _1001 = "1001";
        public const string _1002 = "1002";
        public const string _1003 = "1003";
        public const string _1004 = "1004";
        public const string _1005 = "1005";
        public const string _2007 = "2007";
        public const string _3001 = "3001";
        public const string _5001 = "5001";
        public const string _4001 = "4001";
    }

    /// <summary>
    /// Both read flags start as true, and SelectedTab starts at 0.
    /// </summary>
    public class NotifyCenterInfo
    {
        public int SelectedTab { get; set; }
        public bool IsReadRecommend { get; set; } = true;
        public bool IsReadMessage { get; set; } = true;
    }
}
