/*
 * Sets up the client's auth, logging, data-center and network layers, then signs in with an
 * account name and token. Callers construct the model and await Start, which configures
 * AuthCenter, DataCenter and proxy handling in a fixed order before requesting a token. Only a
 * successful login hands the token to the data center and starts it.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Proxy;
using Syleren.Identity.Client.Application.Contracts.Dto;
namespace Weldalio.Api.Quotes
{
    public class LoginModel
    {
        private string token;
        private string userName;
        /// <summary>
        /// Only stores the values; nothing is checked until Start sends them.
        /// </summary>
        public LoginModel(string userName,string token)
        {
            this.token=token;
            this.userName=userName;
        }
        public async Task Start()
    {
        #region 鉴权
        // Must run before AuthAsync below, which goes through the same AuthCenter.
        AuthCenter.Initial("Example Trading Client", new AuthAppInfo()
            {
                Appid = "YOUR_APP_ID",
                EncryptedKey = "YOUR_ENCRYPTED_KEY",
                InitialValue = "YOUR_INITIAL_VALUE"
            });
        LoggerAbilityControl.InitLogger(new NoOpLogger());
        //初始化数据中心
        var config = new DataCenterSettings();
        config.ApplicationAbility = new AppAbilityProvider();
        DataCenter.Current.Initialize(config);

        // Makes non-Unicode code-page encodings available to Encoding.GetEncoding on .NET Core,
        // where only a few are built in.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // 初始化代理相关能力  // 请勿删除
        NetworkManager.Current.CreateProxyProvider();
        HttpsManager.SetHttpsEnabled(HttpsSwitch.None, false);
        //初始化快速域名服务     
        var task = NetworkManager.Current.TryFastServer();
        //设置全局代理相关的设置  // 请勿删除
        ProxyProvider.Current.HttpGlobalProxy();
        //token登录获取token
        var tokenResult = await AuthCenter.AuthAsync(new AuthLoginTokenV1()
            {
                Account = userName,
                AccountToken = token,
                LoginMode = AuthRequestType.AccountToken
            });
        // On a null result Start returns quietly, leaving the data center unstarted with no error
        // raised.
        if (tokenResult != null)
        {
            DataCenter.Current.UserToken = tokenResult;
            //启动数据中心(初始化数据中心数据)
            await DataCenter.Current.TryStartAsync();
        }

        #endregion

    }

        internal class AppAbilityProvider : IApplicationAbility
        {
            
        public INotifyAbility NotifyAbility { get; }
        public IDataProcessingAbility DataProcesser { get; }
        public ICompressor Compressor { get; }
        public IBase64 Base64 { get; }
        public ICryptography Cryptography { get; }
        }

        /// <summary>
        /// Accepts every level and drops the text, so nothing is logged.
        /// </summary>
        internal class NoOpLogger : ILogger
        {
            public void Output(LogLevel level, string content)
            {
            }
        }
}

}
