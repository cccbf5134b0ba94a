/*
 * Plain data carrier that gives INotifyEventArgs a settable event code and a list of string
 * parameters.
 */
namespace Snapshots
{
    internal class NotifyEventMessage : Weldalio.Core.Interfaces.INotifyEventArgs
    {
        #region Implementation of INotifyEventArgs

        public Weldalio.Core.Interfaces.NotifyEvents Code { get; set; }
        public System.Collections.Generic.IEnumerable<string> Params { get; set; }

        #endregion
    }
}
