using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Widgets.NewFieldGrid;
using UserStatus = Weldalio.Widgets.NewFieldGrid.UserStatus;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// 108's key-data board (NewWatchWidget's HeapGridLayout): the fields the user puts on a market's board and its
    /// shrunk state are written to the user's StatusBoardConfig.xml and read back by the next loader.
    /// </summary>
    [Collection("SignedInUser")]
    public class KeyDataBoardConfigTests
    {
        public class Level2User : DispatchProxy
        {
            public string Account;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                switch (method.Name)
                {
                    case "get_Info":
                        var session = Create<IAuthSession, Level2User>();
                        ((Level2User)(object)session).Account = Account;
                        return session;
                    case "get_AuthPassport": return Create<IAuthPassport, Level2User>();
                    case "HasPermission": return true;
                    case "get_Account": return Account;
                    default: return null;
                }
            }
        }

        [Fact]
        public void AddedFieldAndShrunkStateAreSavedForTheUser()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, Level2User>();
            ((Level2User)(object)token).Account = "keydata" + Guid.NewGuid().ToString("N");
            NewProtocol.CurrentToken = token;
            var userDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", ((Level2User)(object)token).Account);
            Directory.CreateDirectory(userDirectory);
            try
            {
                var loader = StatusBoardXmlLoader.StatusBoardInstance;
                Assert.Equal(UserStatus.Open, loader.ReadUserConfig.Status["SHSZ"]);
                var fields = loader.ReadUserConfig.CurrentQuotationDefinitions["SHSZ"].ToFields().ToList();
                fields.Add(new QuoteField(1968584, "换手率"));
                loader.AddFileds(fields, "SHSZ");
                loader.SetCurrentUserSatus(UserStatus.Shrink, "SHSZ");
                loader.Dispose();

                var next = StatusBoardXmlLoader.StatusBoardInstance;
                Assert.NotSame(loader, next);
                Assert.Equal(UserStatus.Shrink, next.ReadUserConfig.Status["SHSZ"]);
                Assert.Equal(UserStatus.Open, next.ReadUserConfig.Status["AStockIndex"]);
                var turnover = next.ReadUserConfig.CurrentQuotationDefinitions["SHSZ"].Last();
                Assert.Equal(1968584, turnover.id);
                Assert.Equal(7, next.ReadUserConfig.CurrentQuotationDefinitions["SHSZ"].Count);
            }
            finally
            {
                StatusBoardXmlLoader._StatusBoardInstance = null;
                NewProtocol.CurrentToken = before;
                Directory.Delete(userDirectory, true);
            }
        }
    }
}
