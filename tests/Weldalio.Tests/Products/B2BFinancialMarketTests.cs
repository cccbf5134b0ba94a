using System;
using System.Text;
using Product.B2B;
using Product.B2B.RalvoVio;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// RalvoVio's financial market sign-in takes its app id and address from the passport's server information.
    /// </summary>
    [Collection("SignedInUser")]
    public class B2BFinancialMarketTests
    {
        private sealed class Token : IAuthToken
        {
            public string BranchID { get; set; }
            public IAuthPublicKey AuthPublicKey { get; set; }
            public IAuthSession Info { get; set; }
            public IAuthPassport AuthPassport { get; set; }
            public string ProductValue { get; set; }
            public string UserId => "42";
            public bool IsGuest => false;
            public void ClearAuthBytes() { }
            public byte[] GetAuthPackBytes(IAuthToken user_token) => new byte[0];
        }

        private static AuthPassportB2B Passport(string values) => AuthPassportB2B.LoadFromAuthCenterResponse(
            $"<verify><ret code=\"0\" msg=\"m0\" /><item passport=\"{values}\" signature=\"\" /></verify>");

        [Fact]
        public void TheMarketsAppIdAndAddressComeFromThePassportsServerInfo()
        {
            var json = "{\"FinancialMarket\":{\"AppId\":\"app7\",\"LoginURL\":\"http://127.0.0.1:1/mall/\"}}";
            var info = Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
            var saved = NewProtocol.CurrentToken;
            NewProtocol.CurrentToken = new Token { AuthPassport = Passport("userid=42|M_ServerInfoJson=" + info) };
            try
            {
                Assert.Equal("app7", HSQueryGetUserToken.AppId);
                Assert.Equal("http://127.0.0.1:1/mall/", HSQueryGetUserToken.HTTPServerAddress);
                Assert.Null(Utility.Instance.ParseServerInfo(Passport("userid=42"), "FinancialMarket"));
                Assert.Null(Utility.Instance.ParseServerInfo(Passport("userid=42|M_ServerInfoJson=%%%"), "FinancialMarket"));
            }
            finally
            {
                NewProtocol.CurrentToken = saved;
            }
        }
    }
}
