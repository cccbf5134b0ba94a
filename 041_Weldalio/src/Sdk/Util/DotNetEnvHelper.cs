/*
 * Reads the .NET Framework v4 Full Install and Version values from the registry and reports
 * whether the version is at least 4.5.50709.
 */
using Microsoft.Win32;

using System;

namespace Weldalio.Sdk.Util;

public class DotNetEnvHelper
{
    private DotNetEnvHelper()
    {
    }

    //.net版本判断参考：https://learn.microsoft.com/zh-cn/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
    internal static Version GetDotnetVersion()
    {
        string registrySubKeyValue = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        int releaseStatus = (Registry.GetValue(registrySubKeyValue, "Install", 0) as int?) ?? 0;
        if (releaseStatus != 0)
        {
            // A missing Version value falls back to "4.0".
            return Version.Parse(Registry.GetValue(registrySubKeyValue, "Version", "4.0") as string);
        }
        return Version.Parse("0.0.0.0"); // error
    }

    public static bool IsLatestDotnetVersion()
    {
        //是否安装.NetFramework 4.5（含）以上
        var version45 = Version.Parse("4.5.50709");
        return GetDotnetVersion() >= version45;
    }
}
