/*
 * Turns INI-style text into a map from section name to a key/value map. Parse only reads the whole
 * file and hands its text to ParseFromString, which parses it in one pass over the lines.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Weldalio.MarketData.Parsing
{
    public class IniParser
    {
        public Dictionary<string, Dictionary<string, string>> Parse(string filePath)
        {
            var content = File.ReadAllText(filePath);
            return ParseFromString(content);
        }

        public Dictionary<string, Dictionary<string, string>> ParseFromString(string content)
        {
            var result = new Dictionary<string, Dictionary<string, string>>();
            // Key/value lines count only after a section header has set currentDict, so any lines
            // before the first header are dropped.
            string currentSection = null;
            Dictionary<string, string> currentDict = null;

            var lines = content.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            foreach (var rawLine in lines)
            {
                var line = rawLine.Trim();
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // The section name is the untrimmed text between the brackets, and a repeated
                    // header replaces the earlier section's dictionary.
                    currentSection = line[1..^1];
                    currentDict = new Dictionary<string, string>();
                    result[currentSection] = currentDict;
                }
                else if (currentDict != null && line.Contains("="))
                {
                    // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c". The key
                    // is trimmed, spaces after '=' are kept, and a repeated key overwrites the
                    // earlier one.
                    var idx = line.IndexOf('=');
                    var key = line.Substring(0, idx).Trim();
                    var val = line.Substring(idx + 1);
                    currentDict[key] = val;
                }
            }
            return result;
        }
    }
}
