namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// What an option grid shows: both sides, calls only or puts only (set from the CALL/PUT
    /// switch), or the kind of option board (financial, futures, serial months).
    /// </summary>
    public enum OptionKindType
    {
        CallOrPut,
        Call,
        Put,
        Financial,
        Futures,
        Serial
    }
}
