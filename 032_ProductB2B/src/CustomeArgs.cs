using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// How a customer takes products from a producer: which ones (the filter, newest first or oldest first),
    /// how many at a time, and what it does with each batch (true when the batch is used up and may be
    /// removed).
    /// </summary>
    public class CustomeArgs<T> where T : class
    {
        public bool IsNewerFirstUse { get; set; }

        public Func<T, bool> FilterPredicate { get; set; }

        public Func<IEnumerable<T>, Task<bool>> CustomeFunc { get; set; }

        public int PerTimeCustomSize { get; set; } = int.MaxValue;
    }
}
