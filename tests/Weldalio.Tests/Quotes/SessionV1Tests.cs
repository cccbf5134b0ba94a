using System.Collections;
using System.Linq;
using System.Reflection;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>
    /// The V1 session (023's DataSessionV1 over 121's DataSession) on replies that the test makes
    /// (ReplyV1Tests.Block): a reply that comes in fragments reaches its request only whole.
    /// </summary>
    public class SessionV1Tests
    {
        private sealed class HeldRequest : DataRequest
        {
            public override IBinaryPack ToBinaryPack() => new BinaryPack();
        }

        private static DataResponseV1 Reply(byte[] block)
        {
            var pack = new BinaryPack();
            pack.FillBody(block);
            var reply = new DataResponseV1();
            reply.FromBinaryPack(pack);
            return reply;
        }

        private static object Call(object target, string name) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, null);

        [Fact]
        public void AReplyInFragmentsReachesItsRequestWholeWhenItsLastFragmentArrives()
        {
            var session = new DataSessionV1();
            var request = new HeldRequest { InstanceID = 0x00010000 };
            typeof(DataSessionV1).BaseType.GetMethod("AddActiveRequest", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(session, new object[] { request });

            session.NotifyResponse(Reply(ReplyV1Tests.Block(0x00010001, 1, "ret=1,", new byte[] { 1, 2, 3 })));
            Assert.Null(request.Status.Response);
            Assert.Equal(0, request.ResponsedEvent.CurrentCount);

            var last = Reply(ReplyV1Tests.Block(0x00010FFF, 1, "ret=2,", new byte[] { 4, 5 }));
            session.NotifyResponse(last);

            Assert.Same(last, request.Status.Response);
            Assert.Equal(1, request.ResponsedEvent.CurrentCount);
            var messages = ((IEnumerable)Call(Call(last, "GetPacket"), "ParseMessages")).Cast<object>();
            Assert.Equal(new[] { "ret=1,", "ret=2," }, messages.Select(m => (string)m.GetType().GetProperty("Text").GetValue(m)));
        }
    }
}
