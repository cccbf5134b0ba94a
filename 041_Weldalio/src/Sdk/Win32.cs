/*
 * Nested POINT struct with two int fields, X then Y, in the default sequential layout.
 */
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
namespace Weldalio.Sdk
{
    public static class Win32
    {
        public struct POINT
        {
            public int X;

            public int Y;
        }
    }
}
