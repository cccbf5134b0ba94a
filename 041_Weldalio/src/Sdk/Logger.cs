/*
 * Optional diagnostic logging controlled by LoggerFlag, which is off by default, so every call
 * returns early until it is set. The colored overload writes a timestamped line to the console and
 * restores the startup color; the plain overload appends timestamped lines to logger.text under
 * the application base directory. The info, warning, ok, prompt and error helpers all go through
 * the console overload.
 */
using System;
using System.IO;

namespace Weldalio.Sdk {
    public static class logger {

        static readonly ConsoleColor default_color = Console.ForegroundColor;
        static StreamWriter default_writer = null;
        static object _sync = new object();
        public static bool LoggerFlag = false;
        /// <summary>
        /// format is a composite format string passed on with args, so literal braces in a message
        /// must be doubled or writing throws FormatException; a null format prints "null".
        /// </summary>
        public static void output(ConsoleColor color, string format, params object[] args) {
            if (!LoggerFlag) {
                return;
            }
            if (format == null) {
                format = "null";
            }

            Console.ForegroundColor = color;
            Console.Write(DateTime.Now.ToString("[HH:mm:ss,fff] - "));
            Console.WriteLine(format, args);
            Console.ForegroundColor = default_color;
        }

        public static void output(string format, params object[] args) {
            lock (_sync) {
                if (!LoggerFlag) {
                    return;
                }
                if (format == null) {
                    format = "null";
                }

                // The file is opened lazily in append mode and kept open; if opening fails, this
                // call is dropped and the next call tries again.
                if (default_writer == null) {
                    try {
                        default_writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "logger.text", true);
                    } catch {
                        default_writer = null;
                    }
                }

                if (default_writer == null) {
                    return;
                }

                string info_date_string = DateTime.Now.ToString("[HH:mm:ss,fff] - ");
                default_writer.Write(info_date_string);
                default_writer.WriteLine(format, args);
                // Flushing after each line makes every entry reach the file immediately.
                default_writer.Flush();
            }
        }

        public static void info(string format, params object[] args) {
            if (!LoggerFlag) {
                return;
            }
            output(ConsoleColor.Gray, format, args);
        }

        public static void warning(string format, params object[] args) {
            output(ConsoleColor.Yellow, format, args);
        }

        public static void ok(string format, params object[] args) {
            output(ConsoleColor.Green, format, args);
        }

        public static void prompt(string format, params object[] args) {
            output(ConsoleColor.Cyan, format, args);
        }

        public static void error(string format, params object[] args) {
            output(ConsoleColor.Red, format, args);
        }
    }
}
