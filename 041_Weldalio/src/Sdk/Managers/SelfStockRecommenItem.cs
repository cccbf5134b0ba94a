/*
 * Pairs one recommended security with its list of text tags.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.Managers
{
    internal class SelfStockRecommenItem
    {
        public Security Code;
        public List<string> Tags = new List<string>();
    }
}
