namespace Weldalio.Core
{
    /// <summary>
    /// An option's place against its underlying's price. The option filters choose rows by it
    /// (all, in the money, out of the money, or the real-money rows that the quick board shows),
    /// the option grids mark each call and put row with it, and the grids' background shades
    /// call and put rows. The callers name the same choices in other words: those stand as
    /// aliases of one value.
    /// </summary>
    public enum OptionType
    {
        all = 0,
        inMoney = 1,
        outMoney = 2,
        RealType = 3,
        All = all,
        InOfMoney = inMoney,
        OutOfMoney = outMoney,
        Call = 4,
        Put = 5,
        InTheMoney = 6,
        OutOfTheMoney = 7,
        AtTheMoney = 8,
        PutInside = 9,
        PutOut = 10,
        PutAt = 11,
        // 108's paint grid background reads the call grid's in/out-of-the-money marks under these names.
        Invalue = InTheMoney,
        Outvalue = OutOfTheMoney
    }
}
