/*
 * Writes XML, given either as an XmlDocument or as raw text, to a timestamped file under
 * users/<user>/<folder> beside the application. DumpXmlDocument serializes with OuterXml and hands
 * off to DumpXmlText, which skips blank text, sanitizes each path part, creates the folder and
 * writes UTF-8. Failures are logged and not rethrown.
 */
using Weldalio.Core.Protocols;

using System;
using System.IO;
using System.Text;
using System.Xml;


namespace Weldalio.Sdk.Util
{
    /// <summary>提供统一的 CopyData XML 转储命名与落盘能力。</summary>
    public static class CopyDataXmlDumpHelper
    {
        /// <summary>把一份 XmlDocument 以规范命名落到磁盘。null 会被静默忽略。</summary>
        public static void DumpXmlDocument(string dumpFolderName, string tag, XmlDocument? xmlDoc)
        {
            if (xmlDoc == null)
            {
                return;
            }
            DumpXmlText(dumpFolderName, tag, xmlDoc.OuterXml);
        }

        /// <summary>把一段原始 XML 文本以规范命名落到磁盘。空白会被静默忽略。</summary>
        public static void DumpXmlText(string dumpFolderName, string tag, string? xmlText)
        {
            if (string.IsNullOrWhiteSpace(xmlText))
            {
                return;
            }

            try
            {
                var envRootPath = AppDomain.CurrentDomain.BaseDirectory;
                var userName = SanitizePathPart(Helpers.GetCurUserName());
                var directory = Path.Combine(envRootPath, "users", userName, SanitizePathPart(dumpFolderName));
                Directory.CreateDirectory(directory);

                // 使用 年月日时分秒毫秒（fff）命名，便于在目录下直接按字典序排序
                var fileName = $"{DateTime.Now:yyyyMMdd_HHmmss_fff}_{SanitizePathPart(tag)}.xml";
                // For example, tag "a/b" gives "<yyyyMMdd_HHmmss_fff>_a_b.xml". Two dumps with the
                // same tag in the same millisecond get the same name, and the second overwrites
                // the first.
                File.WriteAllText(Path.Combine(directory, fileName), xmlText, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Logger.Info($"CopyDataXmlDumpHelper dump failed: {ex}");
            }
        }

        /// <summary>
        /// Same replacement as the trace helper's, but a blank value becomes "dump".
        /// </summary>
        private static string SanitizePathPart(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "dump";
            }

            var invalid = Path.GetInvalidFileNameChars();
            var sb = new StringBuilder(value.Length);
            foreach (var ch in value)
            {
                sb.Append(Array.IndexOf(invalid, ch) >= 0 ? '_' : ch);
            }
            return sb.ToString();
        }
    }
}
