/*
 * Carries, as settable strings, a push entry id, a URL, an upload URL, RSA exponent and modulus
 * values and a password, with no logic.
 */
#region using Directives

using System.Windows;
using Weldalio.Plugin.Interface;
using Weldalio.Util;

#endregion

namespace Weldalio.Sdk.Logs
{
    internal class LogNotificationModel
    {
        public string PushEntryId { get; set; }

        public string Url { get; set; }

        public string RsaExp { get; set; }

        public string RsaMod { get; set; }

        public string UploadUrl { get; set; }

        public string Password { get; set; }
    }
}
