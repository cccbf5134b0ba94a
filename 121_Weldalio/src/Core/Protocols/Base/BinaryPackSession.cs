/*
 * Holds the local times taken just before and just after a send, and a session operation that
 * returns a new BinaryPackClient on each call, whatever tag it is given.
 */
using System;

namespace Weldalio.Core.Protocols.Base
{
    public struct PackTimeStamps
    {
        public DateTime BeforeSendDateTime { get; set; }
        public DateTime AfterSendDateTime { get; set; }
    }

    /// <summary>
    /// The class is an adapter of DataPushClient
    /// </summary>
    public class BinaryPackSessionOperation : ISessionOperation
    {
        public IBinaryPackClient CreateBinaryClient(string tagString)
        {
            var client = new BinaryPackClient();
            return client;
        }
    }
}
