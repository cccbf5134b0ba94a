using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Checksum;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public static partial class NewProtocol
    {
        /// <summary>
        /// The accounts signed in on this machine, which the login boxes list and restore. A
        /// product replaces it with its own kind of history before its login box reads it.
        /// </summary>
        public static UserRecordHistory UserRecordHistory { get; set; } = new UserRecordHistory();

        /// <summary>The user's folder of this client's records (the Level-2 records sit in its HeL2Usr).</summary>
        public static string AppdataPath { get; } =
            Path.Combine(Environment.ExpandEnvironmentVariables("%appdata%"), "HeUsr");

        /// <summary>The encoded history file that UserRecordHistory.Save writes.</summary>
        public static string UserHistoryPath { get; } = Path.Combine(AppdataPath, "UserHistory");

        /// <summary>The plain XML history of older versions, beside the program, imported once and deleted.</summary>
        public static string UserHistoryFilePath { get; } =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "UserHistory.xml");

        /// <summary>
        /// The CRC-32 of the text's UTF-8 bytes as eight hex digits (upper case when asked): a short
        /// file name that stands for a longer text, such as the program's folder.
        /// </summary>
        public static string GetCrcString(string text, bool upperCase)
        {
            var crc = new Crc32();
            crc.Update(Encoding.UTF8.GetBytes(text ?? string.Empty));
            return crc.Value.ToString(upperCase ? "X8" : "x8");
        }
    }
}
