using System;
using Weldalio.Context.Misc;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The share codes (花口令) that reach the client: a code's text is a HuaCode document whose root
    /// carries the header (version, user, function, product, compress, encode) that
    /// <see cref="HuaCodeHead"/> reads; the function's own data follows in it. A good code is handed
    /// to the listeners (the page of its function opens it). Resolving a short code through the
    /// share server and uploading codes are the server's side and are not done here.
    /// </summary>
    public partial class HuaCodeManager : IHuaCodeManager
    {
        public static HuaCodeManager instance { get; } = new HuaCodeManager();

        private string _lastCode;

        public event Action<HuaCodeHead, string> HuaCodeReceived;

        /// <summary>
        /// Reads the code's header and hands a good code on. The same code twice in a row is handed
        /// on again only when forced (a code seen once, e.g. on the clipboard, is not opened again
        /// by itself); a code with a bad header is dropped.
        /// </summary>
        public void HandleHuaCode(string value, bool force, bool IsFromNotifiCenter = false)
        {
            if (string.IsNullOrEmpty(value) || (!force && value == _lastCode))
                return;
            var head = new HuaCodeHead(Guid.NewGuid().ToString("N"));
            head.Parse(value);
            if (head.isBad)
            {
                Logger.Info("HuaCode: not a share code");
                return;
            }
            _lastCode = value;
            HuaCodeReceived?.Invoke(head, value);
        }
    }
}
