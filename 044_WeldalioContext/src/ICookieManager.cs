/*
 * Exposes the official site cookie string, and lets callers register and unregister Action<bool>
 * callbacks for cookie updates.
 */
using System;

namespace Weldalio.Context
{
    public interface ICookieManager : IWeldalioInterface
    {
        string OfficialSiteCookies { get; }

        bool RegisterCookieUpdateExecution(Action<bool> callback);
        void UnRegisterCookieUpdateExecution(Action<bool> callback);
    }
}
