/*
 * Base for push subscriptions: it keeps the subscription text, its parameters and the push job
 * serving it, and leaves binary encoding to subclasses.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
    public abstract class DataSubscription
    {
        private readonly DataPushKey _pushKey;

        private DataPushJob _pushJob;

        private string _subscriptionString;
        private IDictionary<string, string> _parameterDictionary;

        public virtual string SubscriptionString { get => _subscriptionString; set => _subscriptionString = value; }

        public virtual DataPushKey PushKey => _pushKey;

        public virtual DataPushJob PushJob { get => _pushJob; set => _pushJob = value; }

        /// <summary>
        /// Only subclasses can replace the dictionary; outside code can read it and change its
        /// contents.
        /// </summary>
        public virtual IDictionary<string, string> ParameterDictionary { get => _parameterDictionary; protected set => _parameterDictionary = value; }


        public abstract BinaryPack ToBinaryPack();
    }
}
