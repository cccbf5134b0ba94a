/*
 * Checks plugin assemblies and loaded modules. Each check returns a bool and explains a failure
 * through the out failReason. RegisterBaseline returns nothing, so its failReason is its only
 * failure signal.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Weldalio.Core.Interfaces.Interface.Plugin
{
    public interface IPluginVerifier
    {
        bool Verify(string dllPath, out string failReason);

        bool TryLoadSafe(string dllPath, byte[] rawBytes, out Assembly assembly, out string failReason);

        void RegisterBaseline(string modulePath, out string failReason);

        bool IsCodeSectionChanged(string modulePath, out string failReason);

        bool HasDetourPrologue(IntPtr functionAddress, out string failReason);

        bool SelfCheck(out string failReason);

        IEnumerable<string> EnumerateRegisteredModules();
    }
}
