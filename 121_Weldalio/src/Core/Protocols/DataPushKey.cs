using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Identifies the push jobs a response or subscription belongs to: the shared key of one
    /// subscription, the sub keys that narrow it, the keys of every shared subscription a push
    /// carries data for, and the counted parameters (comma lists split and sorted) merged over
    /// the jobs that share the key.
    /// </summary>
    public class DataPushKey
    {
        public string SharedKey { get; set; }

        public List<string> SubShareKey { get; } = new List<string>();

        public List<string> ShareKeys { get; } = new List<string>();

        public string Remarks { get; set; }

        public Dictionary<string, List<string>> CounterDictionary { get; } = new Dictionary<string, List<string>>();

        public override string ToString() => SharedKey;
    }
}
