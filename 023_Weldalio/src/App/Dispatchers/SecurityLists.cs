/*
 * Groups two lists of securities, both created empty, which callers fill directly.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace App.Dispatchers
{
    internal class SecurityLists
    {
        public List<Security> Securities = new List<Security>();

        public List<Security> OtherSecurities = new List<Security>();
    }
}
