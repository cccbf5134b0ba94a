/*
 * Routes plugin assembly loading through the verifier registered in PluginVerifierFacade.Current,
 * so no assembly comes back without that verifier's approval. TryLoadFromVerified signals refusal
 * with false and a reason string. LoadFromVerified turns that refusal into a
 * PluginSignatureRejectException carrying the DLL path and the reason.
 */
using System;
using System.Reflection;
using Weldalio.Core.Interfaces.Interface.Plugin;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 验签拒绝异常：防伪校验失败时抛出，携带被拒绝的 DLL 与原因。
    /// </summary>
    public sealed class PluginSignatureRejectException : Exception
    {
        public PluginSignatureRejectException(string dllPath, string failReason)
            : base("签名校验失败, 拒绝加载: " + dllPath + " | " + failReason)
        {
        }
    }

    /// <summary>
    /// 插件防伪加载器：委托验签服务（PluginVerifierFacade.Current）校验并加载程序集。
    /// fail-closed：验签服务缺失 / 验签拒绝 任意一种都不返回程序集。
    /// </summary>
    public static class PluginSignatureLoader
    {
        /// <summary>
        /// 以防伪校验方式加载程序集；任一校验失败抛出 <see cref="PluginSignatureRejectException"/>（fail-closed）。
        /// </summary>
        public static Assembly LoadFromVerified(string dllPath)
        {
            Assembly assembly;
            string failReason;
            if (!TryLoadFromVerified(dllPath, out assembly, out failReason))
                throw new PluginSignatureRejectException(dllPath, failReason);
            return assembly;
        }

        /// <summary>
        /// 防伪校验式加载（委托验签插件）：校验通过才返回程序集；否则返回 false（fail-closed）。
        /// </summary>
        public static bool TryLoadFromVerified(string dllPath, out Assembly assembly, out string failReason)
        {
            assembly = null;
            // 由验签插件单一入口执行，验签失败直接拒绝（fail-closed）。
            // 验签服务不可用 → 安全降级为“不加载”。
            var facade = PluginVerifierFacade.Current;
            // With no verifier registered, the DLL is refused outright rather than loaded
            // unchecked, and assembly stays null.
            if (facade == null)
            {
                failReason = "安全校验器未注入（PluginVerifierFacade.Current 为 null），fail-closed 拒绝加载";
                return false;
            }
            // The facade's result, assembly and reason are returned to the caller unchanged.
            return facade.TryLoadSafe(dllPath, null, out assembly, out failReason);
        }
    }
}
