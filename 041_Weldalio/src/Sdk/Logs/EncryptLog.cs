using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The encrypted local log of telemetry events (BratenorControl writes each sent path here).
    /// Each line is protected for the current Windows user and written as one base64 line.
    /// </summary>
    public static class EncryptLog
    {
        private static readonly object logLock = new object();

        public static string BratenorLogPath { get; set; } =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "bratenor.log");

        public static void LogBratenor(string text)
        {
            byte[] sealedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
            lock (logLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(BratenorLogPath));
                File.AppendAllText(BratenorLogPath, Convert.ToBase64String(sealedBytes) + Environment.NewLine);
            }
        }
    }
}
