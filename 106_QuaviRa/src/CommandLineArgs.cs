/*
 * Parses "--name value" pairs into a dictionary keyed by name. Each "--" token becomes the current
 * key with its leading dashes stripped. Each other token is stored under that key, and later
 * values overwrite earlier ones.
 */
using System;
using System.Collections.Generic;

namespace QuaviRa
{
    public class CommandLineArgs:Dictionary<string,string>
    {
        public CommandLineArgs(string[] args)
        {
            if (args == null)
                return;
            // Extract parameters
            string entry = string.Empty;
            foreach (string s in args)
            {
                if (s.StartsWith("--"))
                {
                    string entryvalue = s.TrimStart(new char[] { '-' });
                    entry = entryvalue;

                }
                else
                {
                    string valuestr = s;
                    // A value that comes before any "--" token is stored under the empty key, and
                    // a key with no following value is never added.
                    this[entry] = valuestr;
                }
            }

        }
    }
}
