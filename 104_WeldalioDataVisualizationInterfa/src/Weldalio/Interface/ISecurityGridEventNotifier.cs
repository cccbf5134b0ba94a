namespace Weldalio.Interface
{
    /// <summary>
    /// A paint grid that takes functions and hands its events to them: RegisterFunction joins a
    /// function to the events it needs, RaiseNotifyCustomizedEvent sends an event to them.
    /// </summary>
    public interface ISecurityGridEventNotifier
    {
        void RegisterFunction(IPaintGridFunction value);

        void RaiseNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e);
    }
}
