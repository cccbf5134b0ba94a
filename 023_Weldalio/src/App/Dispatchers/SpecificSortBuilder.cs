/*
 * Collects sort entries, each an index with a type string, in call order, keeping duplicate
 * indexes. Build returns the list itself, or null if AddSpecificSort was never called.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System;
using System.Collections.Generic;

namespace App.Dispatchers
{
    internal class SpecificSortBuilder : ISpecificSortBuilder
    {
        private List<SpecificSort> SpecificSorts = null;
        public ISpecificSortBuilder AddSpecificSort(int idx, string type)
        {
            if (SpecificSorts == null)
            {
                SpecificSorts = new List<SpecificSort>();
            }
            SpecificSorts.Add(new SpecificSort { Idx = idx, Type = type });
            return this;
        }

        public List<SpecificSort> Build()
        {
            return SpecificSorts;
        }
    }
}
