/*
 * Loads and saves login records on disk. ImportB2BUserRecord moves the history to its current
 * location. If a Base64 file exists at UserHistoryPath, it is decoded and loaded. Otherwise a
 * plain XML file at UserHistoryFilePath is loaded and saved to UserHistoryPath. Either way the
 * plain file is deleted afterwards, and with neither file the current history is simply saved.
 * SaveB2BUserRecord sets the active user and drops that user if the account should not be
 * remembered. Level-2 records live in a separate Base64 XML file under the roaming app-data
 * folder.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Sdk.Util;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Weldalio.Sdk;

namespace Product.B2B
{
    public static class UserRecordStorage
    {
        public static string L2StorageDir { get; } = Path.Combine(Environment.ExpandEnvironmentVariables("%appdata%"), "HeUsr", "HeL2Usr");
        /// <summary>
        /// The file name is a CRC string of the running program's folder, so each install location
        /// gets its own Level-2 file.
        /// </summary>
        public static string L2StoragePath { get; } = Path.Combine(L2StorageDir, NewProtocol.GetCrcString(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), false));
        public static void ImportB2BUserRecord()
        {
            if (!Directory.Exists(NewProtocol.AppdataPath))
            {
                Directory.CreateDirectory(NewProtocol.AppdataPath);
            }
            if (File.Exists(NewProtocol.UserHistoryPath))
            {
                string UserRecords = File.ReadAllText(NewProtocol.UserHistoryPath);
                // The stored text is URL-safe Base64 of UTF-8 XML.
                var originalText = AppAbilityControler.Base64.Decode(Weldalio.Core.Interfaces.Base64Type.URLSafe, UserRecords);
                var xrHistory = XElement.Parse(Encoding.UTF8.GetString(originalText, 0, originalText.Length));
                NewProtocol.UserRecordHistory.ImportConfig(xrHistory, typeof(UserRecordB2B));
                WeldalioFile.Delete(NewProtocol.UserHistoryFilePath);
            }
            else if (File.Exists(NewProtocol.UserHistoryFilePath))
            {
                var xrHistory = XElement.Load(NewProtocol.UserHistoryFilePath);
                NewProtocol.UserRecordHistory.ImportConfig(xrHistory, typeof(UserRecordB2B));
                NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryPath);
                WeldalioFile.Delete(NewProtocol.UserHistoryFilePath);
            }
            else
            {
                NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryPath);
            }
        }
        public static void SaveB2BUserRecord(UserRecordB2B userRecord)
        {
            NewProtocol.UserRecordHistory.SetActiveUser(userRecord);
            // An account that should not be remembered is first set active, then removed by name
            // and type, and the active name is cleared before saving.
            if (!userRecord.RememberAccout)
            {
                NewProtocol.UserRecordHistory.DeleteUser(userRecord.InputedUserName, userRecord.YWLBTypes);
                NewProtocol.UserRecordHistory.ActiveUserName = string.Empty;
            }
            NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryPath);
        }

        public static Level2UserRecord ImportL2UserRecord()
        {
            if (File.Exists(L2StoragePath))
            {
                string UserRecords = File.ReadAllText(L2StoragePath);
                var originalText = AppAbilityControler.Base64.Decode(Weldalio.Core.Interfaces.Base64Type.URLSafe, UserRecords);
                return ImportLevel2Config(XElement.Parse(Encoding.UTF8.GetString(originalText, 0, originalText.Length)));
            }
            // Null means no Level-2 record has been saved for this install folder.
            return null;
        }

        static Level2UserRecord ImportLevel2Config(XElement xe)
        {
            Level2UserRecord item = new Level2UserRecord();
            item.ImportConfig(xe);
            return item;
        }
        public static void SaveLevel2UserRecord(Level2UserRecord record)
        {
            try
            {
                // A null record writes nothing.
                if (record == null)
                    return;

                if (!Directory.Exists(L2StorageDir))
                {
                    Directory.CreateDirectory(L2StorageDir);
                }
                var xmlHistory = record.ExportConfig();
                var Base64Str = AppAbilityControler.Base64.Encode(Weldalio.Core.Interfaces.Base64Type.URLSafe, Encoding.UTF8.GetBytes(xmlHistory.ToString()));
                // Base64 output is plain ASCII, so ASCII encoding loses nothing. The file is
                // overwritten on each save.
                File.WriteAllText(L2StoragePath, Base64Str, Encoding.ASCII);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown.
                Weldalio.Core.Protocols.Logger.Error(ex.ToString(), true);
            }
        }
    }
}
