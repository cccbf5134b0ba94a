using System;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The order client's copy-data commands that the main widget answers with the program's own pages
    /// (guest registration, phone binding), and the phone-binding page's address. Each
    /// command is its own name.
    /// </summary>
    public partial class trade_commands
    {
        /// <summary>The order client asks for the guest registration page.</summary>
        public string GuestRegister => nameof(GuestRegister);

        /// <summary>The order client asks for the phone-binding page.</summary>
        public string BindPhone => nameof(BindPhone);

        /// <summary>The phone-binding page (the settings' bind-telephone address).</summary>
        public string BindPhoneUrl => HttpManager.GetReplaceUrl(UrlType.GlobalsettingBindTelephoneUrl);

        /// <summary>
        /// The phone-binding window closed: the order client that asked for it is brought up again
        /// (started when none runs), so the user goes on where the binding was asked.
        /// </summary>
        public static void OnBindPhondWindowClosed(object sender, EventArgs e)
        {
            instance.DoShowXiadan();
        }
    }
}
