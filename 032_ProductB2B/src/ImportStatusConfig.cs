/*
 * Serializable flag object recording whether an import has already happened.
 */
using System;

namespace Product.B2B
{
    [Serializable]
    public class ImportStatusConfig
    {
        public bool HasImported
        {
            get;
            set;
        }
    }
}
