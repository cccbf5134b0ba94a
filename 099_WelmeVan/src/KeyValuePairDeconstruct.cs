namespace System.Collections.Generic
{
    /// <summary>
    /// Lets foreach deconstruct dictionary entries on .NET Framework, whose KeyValuePair lacks
    /// Deconstruct.
    /// </summary>
    public static class KeyValuePairDeconstruct
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
