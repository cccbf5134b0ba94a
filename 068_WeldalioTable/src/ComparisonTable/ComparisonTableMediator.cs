/*
 * Holds securities grouped in nested lists alongside row and column headers, and flattens them
 * into one sequence in list order; a null outer list yields null rather than an empty sequence.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Table.ComparisonTable
{
    internal class ComparisonTableMediator
    {
        public List<List<Security>> Securities { get; set; }

        public List<IComparisonTableHeader> RowHeader { get; set; }

        public List<IComparisonTableHeader> ColumnHeader { get; set; }

        /// <summary>
        /// 获取所有证券列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Security> GetSecurities()
        {
            return this.Securities?.SelectMany(innerList => innerList);
        }
    }
}
