using System;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The operation barrage triggers that DanmakuController registers: a guest (the login token's
    /// IsGuest) gets no barrage, so a ready trigger stays ready and asks the campaign service for
    /// nothing (a request would end in Running or Complated). The triggers are internal, so they
    /// are made through reflection, as the controller makes them.
    /// </summary>
    [Collection("SignedInUser")]
    public class BarrageTriggerTests
    {
        private sealed class GuestToken : IAuthToken
        {
            public string BranchID { get; set; }
            public IAuthPublicKey AuthPublicKey { get; set; }
            public IAuthSession Info { get; set; }
            public IAuthPassport AuthPassport { get; set; }
            public string ProductValue { get; set; }
            public string UserId => "guest";
            public bool IsGuest => true;
            public void ClearAuthBytes() { }
            public byte[] GetAuthPackBytes(IAuthToken user_token) => new byte[0];
        }

        [Theory]
        [InlineData("AiTopBottomBarrageTrigger")]
        [InlineData("MainStrengthCodeBarrageTrigger")]
        public async Task A_guest_gets_no_operation_barrage(string trigger_name)
        {
            var assembly = typeof(NewProtocol).Assembly;
            var type = assembly.GetType("Weldalio.Widgets.Danmaku.BarrageRules." + trigger_name, true);
            var trigger = Activator.CreateInstance(type, true);
            var before = NewProtocol.CurrentToken;
            try
            {
                NewProtocol.CurrentToken = new GuestToken();
                personal_center.instance.SetValue("danmaku/is_open", "true");
                type.GetMethod("SetReady").Invoke(trigger, null);
                await (Task)type.GetMethod("RegisterBarrage").Invoke(trigger, null);
                Assert.Equal("Ready", type.GetProperty("Status").GetValue(trigger).ToString());
            }
            finally
            {
                NewProtocol.CurrentToken = before;
            }
        }
    }
}
