namespace Weldalio.Table
{
    /// <summary>
    /// One handler of a table event message: the control looks the message type up in its strategy
    /// map and hands the event and itself to it. The result tells the control whether the event is
    /// fully handled (true) or still needs the control's own follow-up, such as a new data request.
    /// </summary>
    public interface IWeldalioTableEventStrategy
    {
        bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable);
    }
}
