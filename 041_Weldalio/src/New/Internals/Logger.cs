/*
 * Prints messages to the console in a colour chosen by severity: Ok in green, Prompt in cyan, Info
 * in gray, Warning in yellow and Error in red. Each of these passes its text straight to Output,
 * which sets the colour, writes the text and then puts the previous colour back. By default each
 * message ends its own line.
 */
using System;

namespace Weldalio.New.Internals
{
    /// <summary>
    /// 封装一下 Console.WriteLine
    /// for OpenApi internal use
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// 输出一条进度消息
        /// </summary>
        /// <param name="content"></param>
        public static void Ok(string content, bool need_return = true)
        {
            Output(content, ConsoleColor.Green, need_return);
        }


        /// <summary>
        /// 输出一条提示消息
        /// </summary>
        /// <param name="content"></param>
        public static void Prompt(string content, bool need_return = true)
        {
            Output(content, ConsoleColor.Cyan, need_return);
        }


        /// <summary>
        /// 输出一条提示信息
        /// </summary>
        /// <param name="content"></param>
        public static void Info(string content, bool need_return = true)
        {
            Output(content, ConsoleColor.Gray, need_return);
        }


        /// <summary>
        /// 输出一条警告信息
        /// </summary>
        /// <param name="content"></param>
        public static void Warning(string content, bool need_return = true)
        {
            Output(content, ConsoleColor.Yellow, need_return);
        }


        /// <summary>
        /// 输出一条错误信息
        /// </summary>
        /// <param name="content"></param>
        public static void Error(string content, bool need_return = true)
        {
            Output(content, ConsoleColor.Red, need_return);
        }


        /// <summary>
        /// When need_return is false, the text is written without a line break, so the next message
        /// carries on from the same line.
        /// </summary>
        public static void Output(string content, ConsoleColor color, bool need_return = true)
        {
            // The current colour is saved so that it can be put back once the message is written,
            // leaving later console output unaffected.
            ConsoleColor pre = Console.ForegroundColor;

            Console.ForegroundColor = color;
            if (need_return == true)
            {
                Console.WriteLine(content);
            }
            else
            {
                Console.Write(content);
            }
            Console.ForegroundColor = pre;
        }
    }

}
