using System;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// The text an indicator script's host shows for a failed run: the exception's message
        /// behind the compile-error label (the Python hosts append "@line" themselves).
        /// </summary>
        public static string GetErrorString(Exception ex)
        {
            return "编译错误：" + ex.Message;
        }
    }
}
