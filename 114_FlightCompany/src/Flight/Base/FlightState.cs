namespace Flight.Base
{
    /// <summary>
    /// Whether one kind of trading account (futures, stock options) is signed in to the order
    /// program (063's PositionLineManager keeps a kind's positions only
    /// while its state is Enable); Disable, the default, is the plain opposite.
    /// </summary>
    public enum FlightState
    {
        Disable,
        Enable
    }
}
