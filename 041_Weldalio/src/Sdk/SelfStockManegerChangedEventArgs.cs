/*
 * Event data carrying a key set by the constructor and a public codes list that starts empty.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public class SelfStockManegerChangedEventArgs : EventArgs
    {
        public String Key;
        public List<String> codes = new List<string>();

        public SelfStockManegerChangedEventArgs(String key)
        {
            this.Key = key;
        }
    }
}
