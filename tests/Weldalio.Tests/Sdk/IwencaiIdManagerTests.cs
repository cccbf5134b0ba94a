using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class IwencaiIdManagerTests
    {
        [Fact]
        public void APreferredIdIsKeptWhenFreeAndGeneratedIdsStepDownPastTakenOnes()
        {
            Assert.Equal(7001, IwencaiIdManager.CreateId(7001));

            int next = IwencaiIdManager.NowId;
            IwencaiIdManager.AddId(next);
            int generated = IwencaiIdManager.CreateId(7001);
            Assert.Equal(next - IwencaiIdManager.stepId, generated);
            Assert.True(IwencaiIdManager.exist(generated));
            Assert.Null(IwencaiIdManager.GetIwencaiFieldById(generated));
        }
    }
}
