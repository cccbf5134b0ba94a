/*
 * Gives the drawing-line library the current account, guest flag and site cookies, read fresh on
 * every access, and a per-account config folder computed once.
 */
using Weldalio.UGC;
using Weldalio.Sdk;
using System;

namespace Product.Voyager.Injection
{
    class WeldalioDrawLineAccountStorage : Weldalio.UGC.IAccountStorage
    {
        public string Account => NewProtocol.CurrentToken.Info.Account;

        public string Cookies => CookieManager.GetOfficialSiteCookie();

        public bool IsGuest => NewProtocol.CurrentToken.IsGuest;

        /// <summary>
        /// The path is fixed when the object is built: for account "abc" it is the application base
        /// directory plus users\abc\DrawLine_New, and it does not follow later account changes
        /// unless set again.
        /// </summary>
        public string UserConfigDirectory { get; set; } = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "DrawLine_New");
    }
}
