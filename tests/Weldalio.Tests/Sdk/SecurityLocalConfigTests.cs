using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    [Collection("SignedInUser")]
    public class SecurityLocalConfigTests
    {
        [Fact]
        public void RemovingAWatchedSecurityKeepsTheSameCodeInAnotherMarket()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "attention" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account);
            try
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "SpecialAttentionSecuritiesConfig.xml"),
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><SecuritiesConfig>" +
                    "<Security market=\"USHA\" code=\"000001\" /><Security market=\"USZA\" code=\"000001\" /></SecuritiesConfig>");

                new SecurityLocalConfig().DeleteFromXml(new Security("USZA", "000001"));

                var left = new SecurityLocalConfig().LocalSecurityList;
                Assert.Equal(new[] { "USHA000001" }, left.Select(s => s.Market.ToString() + s.Code.ToString()));
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
