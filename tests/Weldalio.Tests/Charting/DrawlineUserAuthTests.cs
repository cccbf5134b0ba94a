using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The draw-line share service's user-status codes, as DrawlineShareManager reads them: which
    /// codes still let the user act, and which prompt each code opens.
    /// </summary>
    public class DrawlineUserAuthTests
    {
        [Fact]
        public void OnlyValidOrWarningCodesLetTheUserAct()
        {
            foreach (var flag in new[] { 0, -22, -55, -56 })
                Assert.True(UserAuthManager.IsUserAuthValid(flag));
            foreach (var flag in new[] { -1, -16, -99, -2000, 7 })
                Assert.False(UserAuthManager.IsUserAuthValid(flag));
        }

        [Fact]
        public void EachKnownCodeOpensItsPromptAndUnknownCodesFallBack()
        {
            Assert.True(UserAuthManager.MakeUserAuth(-16, out var status));
            Assert.IsType<UserAuthSuspended>(status);
            Assert.True(UserAuthManager.MakeUserAuth(-22, out status));
            Assert.Equal("发贴过于频繁", status.AuthMessage);
            Assert.True(UserAuthManager.MakeUserAuth(-2000, out status));
            Assert.IsType<UserAuthUnauthorized>(status);

            // 0 (valid) and unknown codes give the base prompt, and the caller puts the service's
            // own message in it.
            Assert.False(UserAuthManager.MakeUserAuth(0, out status));
            Assert.IsType<UserAuthStatus>(status);
            Assert.False(UserAuthManager.MakeUserAuth(12, out status));
            Assert.Equal("服务异常", status.AuthMessage);
        }
    }
}
