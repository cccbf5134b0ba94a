using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Weldalio.Context;
using Weldalio.Table;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// The table's divider lines: one file per block in the user's folder, one line per security.
    /// </summary>
    [Collection("TableServiceProvider")]
    public class DividerLineTests
    {
        /// <summary>The context hands out only the user's folder (no cloud storage, no logger).</summary>
        private class UserContext : RealProxy
        {
            private readonly Type _type;
            private readonly string _folder;
            public UserContext(Type type, string folder) : base(type) { _type = type; _folder = folder; }
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object answer = null;
                if (call.MethodName == "get_UserDirectory")
                    answer = _folder;
                else if (call.MethodName == "GetInterface" && ((MethodInfo)call.MethodBase).ReturnType == typeof(IUserInfo))
                    answer = new UserContext(typeof(IUserInfo), _folder).GetTransparentProxy();
                return new ReturnMessage(answer, null, 0, call.LogicalCallContext, call);
            }
        }

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "divider-" + Guid.NewGuid().ToString("N"));

        /// <summary>The context stays set: the repository's deferred upload reads the folder again later.</summary>
        public DividerLineTests()
        {
            TableServiceProvider.Instance.WeldalioContext =
                (IWeldalioContext)new UserContext(typeof(IWeldalioContext), _folder).GetTransparentProxy();
        }

        [Fact]
        public void ALineIsStoredPerSecurityReplacedOnASecondAddAndRemovedById()
        {
            string changed = null;
            EventHandler<DividerLineChangedEventArgs> handler = (_, e) => changed = e.BlockId;
            DividerLineChangedEvent.Handler += handler;
            try
            {
                Assert.Empty(DividerLineRepository.Load("favourites"));   // no file yet

                DividerLineRepository.Add("favourites", new DividerLineData { SecurityCode = "600000", Market = "USHA", Label = "first" });
                DividerLineRepository.Add("favourites", new DividerLineData { SecurityCode = "600001", Market = "USHA" });
                DividerLineRepository.Add("favourites", new DividerLineData { SecurityCode = "600000", Market = "USHA", Label = "second", LineWidth = 2 });
                Assert.Equal("favourites", changed);
                Assert.True(File.Exists(Path.Combine(_folder, "divider_lines", "favourites.json")));

                var lines = DividerLineRepository.Load("favourites");
                Assert.Equal(2, lines.Count);
                var line = DividerLineRepository.Get("favourites", "600000_USHA");
                Assert.Equal("second", line.Label);
                Assert.Equal(2, line.LineWidth);
                Assert.Empty(DividerLineRepository.Load("other"));         // each block has its own file

                changed = null;
                DividerLineRepository.Remove("favourites", "600001_USHA");
                Assert.Equal("favourites", changed);
                Assert.Null(DividerLineRepository.Get("favourites", "600001_USHA"));

                changed = null;
                DividerLineRepository.Remove("favourites", "no_such_line");     // nothing matched: no event
                Assert.Null(changed);

                File.WriteAllText(Path.Combine(_folder, "divider_lines", "broken.json"), "{not json");
                Assert.Empty(DividerLineRepository.Load("broken"));        // a corrupt file reads as no lines
            }
            finally
            {
                DividerLineChangedEvent.Handler -= handler;
            }
        }
    }
}
