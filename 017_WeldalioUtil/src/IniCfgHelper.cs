/*
 * Reads and writes single key=value entries in INI-style text files by scanning the whole file
 * line by line with shared private helpers. A line wrapped in square brackets starts a section,
 * any other line containing '=' is a key/value pair, and all other lines are ignored. ReadValue
 * returns the first matching key found inside any section with the requested name, falling back to
 * a caller-supplied default. WriteValue loads every line, replaces the key in place or inserts it
 * under its section (adding the section at the end when absent), then rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Weldalio.Measurablity;

namespace Weldalio.Util {
    public class IniCfgHelper {
        /// <summary>
        /// 读取INI文件中的字段值
        /// </summary>
        ///<param name="iniPath">INI文件路径</param>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param> 
        /// <returns>value</returns>
        public static string ReadValue( string iniPath, string section, string key, string defaultValue ) {

            // A missing file is only logged, so callers get defaultValue instead of an exception.
            if ( !File.Exists( iniPath ) ) {
                ToolSet.Current.Logger?.Info( $"[IniCfgHelper] 配置文件{iniPath}不存在" );
                return defaultValue;
            }

            var lines = File.ReadAllLines( iniPath );
            bool inTargetSection = false;

            foreach ( var line in lines ) {
                if ( IsSection( line ) ) {
                    // Every header resets the flag, so keys match only while inside a section with
                    // exactly this name; names are compared case-sensitively, and a repeated
                    // section name turns matching back on.
                    inTargetSection = GetSectionName( line ) == section;
                } else if ( inTargetSection && IsKeyValuePair( line ) ) {
                    KeyValuePair<string, string> pair = GetKeyValuePair( line );

                    // Keys are trimmed before comparison, so the line " Port = 80 " matches key
                    // "Port" and returns "80"; the first match wins.
                    if ( pair.Key == key ) {
                        return pair.Value;
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// 写入INI文件字段值
        /// </summary>
        /// <param name="iniPath">INI文件路径</param>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void WriteValue( string iniPath, string section, string key, string value ) {

            // An empty file is created so the read below yields zero lines; if creation fails, the
            // value is not written.
            if ( !File.Exists( iniPath ) ) {
                try {
                    File.Create( iniPath ).Close();
                } catch(Exception ex) {
                    ToolSet.Current.Logger?.Info( $"[IniCfgHelper] 创建配置文件{iniPath}失败：{ex.ToString()}" );
                    return;
                }
            }

            List<string> lines = File.ReadAllLines( iniPath ).ToList();
            int index = -1;
            bool keyFound = false;


            for ( int i = 0; i < lines.Count; i++ ) {
                string line = lines[i];

                if ( IsSection( line ) ) {
                    // index keeps only the first header with this name, and the next header after
                    // it ends the search, so only that first section is updated.
                    if ( index == -1 && GetSectionName( line ) == section ) {
                        index = i;
                    } else if ( index != -1 ) {
                        break;
                    }
                } else if ( index != -1 && IsKeyValuePair( line ) && GetKeyName( line ) == key ) {
                    // The replacement line is written as key=value without spaces, replacing the
                    // whole original line.
                    lines[i] = $"{key}={value}";
                    keyFound = true;
                    break;
                }
            }

            if ( !keyFound ) {
                // Example: for lines ["[A]", "x=1"] and section "B", the lines "[B]" and "k=v" are
                // appended at the end.
                if ( index == -1 ) {
                    lines.Add( $"[{section}]" );
                    lines.Add( $"{key}={value}" );
                } else if ( index == ( lines.Count - 1 ) ) {
                    lines.Add( $"{key}={value}" );
                } else {
                    // Inserting at index + 1 makes the new key the first entry directly below its
                    // section header.
                    lines.Insert( index + 1, $"{key}={value}" );
                }
            }

            // The entire file is rewritten from the in-memory list, including lines the loop never
            // inspected.
            File.WriteAllLines( iniPath, lines );
        }

        private static bool IsSection( string line ) {
            // No trimming is done, so a line with leading spaces before '[' is not treated as a
            // header.
            return line.StartsWith( "[" ) && line.EndsWith( "]" );
        }

        private static string GetSectionName( string line ) {
            return line.TrimStart( '[' ).TrimEnd( ']' );
        }

        private static bool IsKeyValuePair( string line ) {
            return line.Contains( "=" );
        }

        private static string GetKeyName( string line ) {
            // The key is the text before the first '='; later '=' characters are ignored here.
            return line.Split( '=' )[0].Trim();
        }

        private static string GetKeyValue( string line ) {
            // Splitting into at most two parts keeps any further '=' in the value, so "url=a=b"
            // yields "a=b".
            return line.Split( new[] { '=' }, 2 )[1].Trim();
        }

        private static KeyValuePair<string, string> GetKeyValuePair( string line ) {
            string key = GetKeyName( line );
            string value = GetKeyValue( line );
            return new KeyValuePair<string, string>( key, value );
        }
    }
}
