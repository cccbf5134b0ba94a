/*
 * Marks a strategy class with the message key it handles, or with an empty key plus a positive
 * PushType, which DataParser uses to register it.
 */
using System;

namespace Weldalio.PPC
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ParserAttribute : Attribute
    {
        public string Key { get; set; }
        public int PushType { get; set; }
        public ParserAttribute(string key)
        {
            Key = key;
        }
    }
}
