namespace Module.BidAskBoard
{
    //减还是除 还是加
    public enum operaType
    {
        Add,
        Minus,
        Ride,
        Division,
    }

    public enum ImageType
    {
        UpperRight,
        UpperLeft,
        LowerRight,
        LowerLeft
    }
}
