/*
 * Builds a key-to-value map from command-line tokens: each "--name" token becomes the current key
 * with all leading dashes trimmed, and each plain token after it is stored under that key.
 */
using System;
using System.Collections.Generic;

namespace CynoLix
{
    public class CommandLineArgs : Dictionary<string, string>
    {
        public CommandLineArgs(string[] args)
        {
            try
            {
                if (args == null)
                {
                    return;
                }
                string key = string.Empty;
                foreach (string arg in args)
                {
                    if (arg.StartsWith("--"))
                    {
                        key = arg.TrimStart('-');
                        continue;
                    }
                    // A repeated key keeps only the last value. Plain tokens that come before any
                    // "--" token go under the empty key. For example, {"a","--RunMode","x"} gives
                    // ""→"a" and "RunMode"→"x".
                    this[key] = arg;
                }
            }
            catch (Exception ee)
            {
                Helps.OutPut(ee.ToString());
            }
        }
    } 
}
