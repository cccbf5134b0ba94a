/*
 * Request and response packet types built on BasicPack: each request takes an instance ID from
 * InstanceIDProvider, auth requests use ConstAuthID instead, and responses keep header and body
 * arrival times.
 */
using System;

namespace Weldalio.New.Internals
{
    public class RequestPack : BasicPack
    {
        public DateTime SentTime;
        protected UInt32 instance_id = InstanceIDProvider.GetNext();
        public UInt32 InstanceID
        {
           get
           {
               return instance_id;
           }
        }

        public RequestPack() : base()
        {
        }
    }

    public class RequestAuthPack : RequestPack
    {
        public RequestAuthPack() : base()
        {
            // The field initializer has already drawn an ID from GetNext before this body runs;
            // that ID is then replaced.
            instance_id = InstanceIDProvider.ConstAuthID();
        }
    }

    public enum ResponseType
    {
        Auth,
        Normal
    }

    public sealed class ResponsePack : BasicPack
    {
        public DateTime BodyReceivedTime;
        public DateTime HeadReceivedTime;
        
        public ResponseType GetResponseType()
        {
            // A body whose first byte is 'A' marks an auth reply; any other first byte counts as
            // normal.
            if (this.FullBytes[BodyStartIndex] == 'A')
                return ResponseType.Auth;
            else
                return ResponseType.Normal;
        }

        public TimeSpan ReceiveDuration
        {
            get
            {
                return this.BodyReceivedTime - this.HeadReceivedTime;
            }
        }
        public ResponsePack()
        {
        }
    }

}
