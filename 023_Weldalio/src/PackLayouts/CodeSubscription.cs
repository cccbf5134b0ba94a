/*
 * Subscription descriptor for a list of securities. It has a fixed service type of 51, a server
 * tag that can be replaced, and an unfiltered subscribe operation.
 */
namespace PackLayouts
{
    using App.Parsing;
    using App.Text;
    using Dispatching;
    using Weldalio.Api.Quotes.Protocols.Api;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Serialization;
    using System.Collections.Generic;

    class CodeSubscription : ICodeParameters, ISubscribeV4
    {
        private string _serverTag = StringTable.Text162();
        public IReadOnlyCollection<Weldalio.Core.Security> Securities
        {
            get; set;
        }
        public string SharedKey
        {
            // KeySeven is read on every access, and StringTable.Text64() is used only when
            // KeySeven is null.
            get { return ResponseLookupKeys.KeySeven ?? StringTable.Text64(); }
        }
        public string ServerTag
        {
            get { return _serverTag; }
            set { _serverTag = value; }
        }
        public int ServiceType
        {
            get { return 51; }
        }

        public Weldalio.Api.Quotes.Protocols.Api.Subscribe.ISubscribeOperation SubscribeOperation
        {
            get
            {
                // Each read creates a new operation object, so callers never share one instance.
                return new UnfilteredSubscribeOperation();
            }
        }
    }
}
