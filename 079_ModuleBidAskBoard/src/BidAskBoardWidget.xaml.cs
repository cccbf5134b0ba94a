namespace Module.BidAskBoard
{
    //减还是除 还是加
    public enum operaType
    {
        Add,
        Minus,
        Ride,
        Division,
        // The names 089's NewBidAskBoardMTPlugin switches on (the same four operations).
        plus = Add,
        reduce = Minus,
        times = Ride,
        divide = Division,
    }

    public enum ImageType
    {
        UpperRight,
        UpperLeft,
        LowerRight,
        LowerLeft,
        // The Level-2 side images of 089's NewBidAskBoardMTPlugin.
        Ask,
        AskShirink,
        Bid,
        BidShirink,
    }
}
