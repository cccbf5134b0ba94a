/*
 * Wraps Directory.CreateDirectory so a failure becomes a false return plus a report to
 * StatisticApmCenter carrying the path. A directory that already exists still yields true, since
 * CreateDirectory succeeds then.
 */
using Weldalio.Sdk.Apm;
using System;
using System.IO;
using System.Security.Cryptography;

namespace Weldalio.Sdk.Util
{
    public static class WeldalioDirectory
    {
        public static bool CreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo
                (
                new WidgetStatisticInfo { WidgetName = "WeldalioDirectory", Business = "CreateDirectory", Message = path + ":Create Directory Error!" }
                 , ex);
            }
            return false;
        }
    }
}
