using System;
using System.Collections.Generic;
using CSharpGMS;
using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Resposne;
using CSharpGMS.Business.Session;
using Xunit;

namespace Weldalio.Tests.Services
{
    /// <summary>
    /// The managed side of the GMS session library; the native core (GmsSessionSdk.dll) is not
    /// present here, so these are the paths that run before or without it.
    /// </summary>
    public class GmsSessionTests
    {
        private sealed class Auth : IAuthHandler
        {
            public AuthInfoModel AuthInfo { get; set; }
        }

        private sealed class Log : ILoggerHandler
        {
            public List<string> Lines { get; } = new List<string>();
            public GmsLoggerLevel Level { get; set; } = GmsLoggerLevel.Debug;
            public void OnOutput(string logContent) => Lines.Add(logContent);
        }

        [Fact]
        public void SessionRefusesToWorkBeforeTheCoreStarts()
        {
            var log = new Log();
            Assert.False(GmsSharp.Instance.Initialize(new GmsSetting { GmsHxSdkPath = "/nowhere/hxsdk.dll", LoggerHandler = log }));
            Assert.Contains("hxsdk.dll wrong path!please check it!", log.Lines);
            Assert.False(GmsSharp.Instance.IsInitialized());

            using var session = new SessionClient();
            session.Connect(new ServerInfoModel { Sites = { new Site { Host = "127.0.0.1", Port = 9000 } } });
            Assert.False(session.SendRequest(1, "{}", new IntPtr(1)));
            Assert.False(session.SendPushMessage(1, "{}", new IntPtr(1)));

            // auth goes to the core with a fresh client udid each time; no auth object is refused
            var auth = new Auth { AuthInfo = new AuthInfoModel() };
            Assert.True(GmsSharp.Instance.UpdateAuthInfo(auth));
            string first = auth.AuthInfo.ClienInfo.UdID;
            Assert.True(GmsSharp.Instance.UpdateAuthInfo(auth));
            Assert.NotEqual(first, auth.AuthInfo.ClienInfo.UdID);
            Assert.True(Guid.TryParse(first, out _));
            Assert.False(GmsSharp.Instance.UpdateAuthInfo(new Auth()));
        }
    }
}
