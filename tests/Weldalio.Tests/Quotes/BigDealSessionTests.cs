using System;
using System.Text;
using Weldalio.New;
using Weldalio.New.Internals;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class BigDealSessionTests
    {
        static ResponsePack MakeReply(string body)
        {
            var text = Encoding.ASCII.GetBytes(body);
            var pack = new ResponsePack { BodySize = text.Length };
            Array.Copy(text, 0, pack.FullBytes, pack.BodyStartIndex, text.Length);
            return pack;
        }

        [Fact]
        public void ARepliesInstanceIdAndFormatComeFromItsInfoTextAndASignInReplyTakesTheAuthId()
        {
            var reply = new DecodedPackV3(MakeReply("instid=42\nmethod=qufundcalc\nrettype=json\0"));
            Assert.Equal(42u, reply.InstanceID);
            Assert.Equal(DataFormat.Json, reply.Format);
            Assert.Empty(new RespondedEventArgs { decoded_pack = reply }.DataSetsToString_WithCode());

            Assert.Equal(DataFormat.HqFile, new DecodedPackV3(MakeReply("instid=7\nmethod=qufundcalc\0")).Format);
            Assert.Equal(InstanceIDProvider.ConstAuthID(), new DecodedPackV3(MakeReply("A\0ret=0\0")).InstanceID);
        }
    }
}
