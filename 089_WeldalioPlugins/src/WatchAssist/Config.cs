/*
 * Plain data holder with four settable string properties and no logic; each stays null until
 * assigned.
 */
using Weldalio.Sdk.Config;
using System;

namespace Weldalio.Plugins.WatchAssist
{
    public class Config
    {
        public string BlockId
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string Type
        {
            get;
            set;
        }
        public string Question
        {
            get;
            set;
        }
    }
}
