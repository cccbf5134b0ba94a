using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// The fields whose label shows another header: Item1 stands for the field's name and Item2 follows
        /// it in a smaller font (FieldGrid, 075's brief board). It holds no entries, so a field keeps its own
        /// name.
        /// </summary>
        public static Dictionary<Field, Tuple<string, string>> ExtentionField { get; } = new Dictionary<Field, Tuple<string, string>>();
    }
}
