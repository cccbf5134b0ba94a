using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Jalsavan.Sdk;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Interface;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The user's hotkeys: a first load writes the defaults into the account's MyHotKey.xml; a saved
    /// key is written there, takes effect in the loaded list and is announced (ConsoleEvents).
    /// </summary>
    [Collection("SignedInUser")]
    public class HotKeyManagerTests
    {
        public class Signed : DispatchProxy
        {
            public string Account;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == "get_Info")
                {
                    var session = Create<IAuthSession, Signed>();
                    ((Signed)(object)session).Account = Account;
                    return session;
                }
                return method.Name == "get_Account" ? Account : null;
            }
        }

        [Fact]
        public void SavedHotkeyIsWrittenTakesEffectAndIsAnnounced()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, Signed>();
            ((Signed)(object)token).Account = "hk" + Guid.NewGuid().ToString("N");
            NewProtocol.CurrentToken = token;
            var announced = new List<HotkeyEnum>();
            Action<HotkeyEnum> listen = announced.Add;
            try
            {
                HotKeyManager.LoadHotKeyXml();
                GlobalHotKeyModel close = HotKeyManager.HotKeyGlobalValueList.Single(h => h.GlobalHotkeyEnum == HotkeyEnum.CloseWindow);
                Assert.Equal("Ctrl+W", close.GlobalHotKeyValue);
                Assert.DoesNotContain(HotKeyManager.HotKeyGlobalValueList, h => h.GlobalHotkeyEnum == HotkeyEnum.IsUserControlKey);

                ConsoleEvents.ChangeHotKeyExplain += listen;
                HotKeyManager.SaveHotKeyConfig(HotkeyEnum.CloseWindow, "Ctrl+Alt+W");

                Assert.Equal(HotkeyEnum.CloseWindow, Assert.Single(announced));
                Assert.Equal("Ctrl+Alt+W", close.GlobalHotKeyValue);
                var saved = new XmlDocument();
                saved.LoadXml(System.IO.File.ReadAllText(HotKeyManager.WeldalioHotKeyConfigfilePath));
                Assert.Equal("Ctrl+Alt+W", saved.SelectSingleNode("/MyHotKey/HotKeyConfig/CloseWindow").Attributes["value"].Value);
            }
            finally
            {
                ConsoleEvents.ChangeHotKeyExplain -= listen;
                System.IO.File.Delete(HotKeyManager.WeldalioHotKeyConfigfilePath);
                System.IO.Directory.Delete(HotKeyManager.WeldalioHotKeyConfigDirectory);
                NewProtocol.CurrentToken = before;
            }
        }
    }
}
