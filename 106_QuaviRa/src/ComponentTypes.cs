/*
 * Holds three string constants naming component kinds: Trade, Cef and None.
 */
using System.IO.Compression;
using System.Net.Http;

namespace QuaviRa
{
    public sealed class ComponentTypes
    {
        public const string Trade = "Trade";
        public const string Cef = "Cef";
        public const string None = "None";
    }
}
