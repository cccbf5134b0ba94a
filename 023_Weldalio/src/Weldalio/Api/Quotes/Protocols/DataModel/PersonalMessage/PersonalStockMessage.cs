/*
 * Subscription model for personal stock messages, carrying the securities and an object key that
 * also serves as the shared key.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using App.Text;
using Dispatching;

namespace Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage
{
    public class PersonalStockMessage : ISecuritiesHolder, ISerializer, ISubscribeV4
    {
        string serverTag = StringTable.Text320();
        public string ObjKey { get; set; }

        public IReadOnlyCollection<Security> Securities { get; set; }

        /// <summary>
        /// Backed by a field set from the string table, so ServerTag has a value before any setter
        /// runs.
        /// </summary>
        public string ServerTag { get => serverTag; set => serverTag = value; }

        public int ServiceType => 1000;

        public string SharedKey => ObjKey;

        /// <summary>
        /// Each read creates a new SecuritySubscribeOperation instance.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => new SecuritySubscribeOperation();
    }
}
