/*
 * Puts securities that have a number mark, a color mark or a hold-stock highlight ahead of the
 * rest when the sort field is one of the two mark-sort fields, and returns one page plus the full
 * count. TryGetMarkSortResult checks the field first. SortByMark then splits the list with
 * HasMark, orders only the marked part with MarkSecurityComparer and appends the unmarked part in
 * its incoming order. RecentStockSortStrategy calls it first and uses its own sort when it returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Table
{
    /// <summary>
    /// 标记排序处理 (3.84.1.5)
    /// </summary>
    internal static class MarkSortHelper
    {
        /// <summary>
        /// 标记富集排序(多因子会后置排序) (3.90.0)
        /// </summary>
        public static bool TryGetMarkSortResult(
            List<Security> securities,
            ISecuritySortArg sortArgs,
            out ListSecuritiesAndTotalCount result)
        {
            result = null;
            // A null sortArgs or a null field also returns false and leaves result null, so
            // callers should read result only after true.
            if (!IsMarkSortField(sortArgs?.Field))
            {
                return false;
            }

            // A null list is sorted as an empty one, which gives an empty page and a TotalCount of
            // 0. TotalCount counts the whole sorted list, not the page.
            var sortedSecurities = SortByMark(securities ?? new List<Security>(), sortArgs);
            result = new ListSecuritiesAndTotalCount
            {
                ListSecurities = SecuritySortRange.ListSecuritiesGetRange(sortedSecurities, sortArgs.Begin, sortArgs.Count),
                TotalCount = sortedSecurities.Count,
            };
            return true;
        }

        private static bool IsMarkSortField(Field field) =>
            field != null
            && (field.FieldID == QuoteFields.NumberMarkSort.FieldID || field.FieldID == QuoteFields.ColorMarkSort.FieldID);

        private static List<Security> SortByMark(List<Security> securities, ISecuritySortArg sortArgs)
        {
            var markManager = TableServiceProvider.Instance.WeldalioContext.GetInterface<IMarkManager>();
            var holdStockManager = TableServiceProvider.Instance.WeldalioContext.GetInterface<IHoldStockManager>();
            var markedSecurities = new List<Security>();
            var unmarkedSecurities = new List<Security>();
            foreach (var security in securities)
            {
                if (HasMark(security, markManager, holdStockManager))
                {
                    markedSecurities.Add(security);
                }
                else
                {
                    unmarkedSecurities.Add(security);
                }
            }

            // When nothing is marked, the incoming list is returned as it is: the same instance in
            // the same order.
            if (markedSecurities.Count <= 0)
            {
                return securities;
            }

            bool isNumberMark = sortArgs.Field.FieldID == QuoteFields.NumberMarkSort.FieldID;
            var comparer = new MarkSecurityComparer(markManager, holdStockManager, isNumberMark);
            // OrderBy is a stable sort, so marked securities with equal mark values keep their
            // incoming order.
            markedSecurities = markedSecurities.OrderBy(item => item, comparer).ToList();
            markedSecurities.AddRange(unmarkedSecurities);
            return markedSecurities;
        }

        private static bool HasMark(Security security, IMarkManager markManager, IHoldStockManager holdStockManager)
        {
            // A hold-stock highlight on its own counts as a mark. When both managers are null,
            // nothing counts as marked.
            if (holdStockManager?.IsNeedHighlight(security) == true)
            {
                return true;
            }

            return markManager?.GetNumberMarkInfo(security) != null || markManager?.GetColorMarkInfo(security) != null;
        }

        private sealed class MarkSecurityComparer : IComparer<Security>
        {
            private readonly IMarkManager _markManager;
            private readonly IHoldStockManager _holdStockManager;
            private readonly bool _isNumber;

            public MarkSecurityComparer(IMarkManager markManager, IHoldStockManager holdStockManager, bool isNumber)
            {
                _markManager = markManager;
                _holdStockManager = holdStockManager;
                _isNumber = isNumber;
            }

            public int Compare(Security x, Security y)
            {
                // A missing number mark becomes -1 and a highlight becomes color -2. A color that
                // is not found in ValidateColorMarks also gives -1 from IndexOf. The mark of the
                // sorted kind is the primary key and the other mark is the secondary key.
                int numberX = _markManager?.GetNumberMarkInfo(x)?.Value ?? -1;
                int numberY = _markManager?.GetNumberMarkInfo(y)?.Value ?? -1;
                var colorList = new List<ColorMark>(_markManager?.ValidateColorMarks ?? new List<ColorMark>());
                int colorX = _holdStockManager?.IsNeedHighlight(x) == true ? -2 : colorList.IndexOf(_markManager?.GetColorMarkInfo(x));
                int colorY = _holdStockManager?.IsNeedHighlight(y) == true ? -2 : colorList.IndexOf(_markManager?.GetColorMarkInfo(y));
                int markValueX = _isNumber ? CalcMarkValue(numberX, colorX) : CalcMarkValue(colorX, numberX);
                int markValueY = _isNumber ? CalcMarkValue(numberY, colorY) : CalcMarkValue(colorY, numberY);
                // Comparing Y with X sorts by descending mark value, so smaller numbers and
                // earlier color indexes come first.
                return markValueY.CompareTo(markValueX);
            }

            private static int CalcMarkValue(int value1, int value2)
            {
                // For a number sort, number 1 with no color gives 9*1000 + 0 = 9000. Number 3 with
                // color index 0 gives 7000 + 100 = 7100. A highlight with no number gives 0 +
                // 12*10 = 120. Secondary values from -2 to 10 give at most 120, which is below one
                // primary step of 1000.
                int left = value1 != -1 ? 10 - value1 : 0;
                int right = value2 != -1 ? 10 - value2 : 0;
                return left * 1000 + right * 10;
            }
        }
    }
}
