using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using FavoriteXml = Weldalio.Context.FavoriteXml;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The self-stock list as the grids show it: the
    /// user's self-stocks (the product's self-stock service, <see cref="NewProtocol.SelfStock"/>), put
    /// in the order the chosen sort asks for, and the number and colour marks set on them (kept, saved
    /// and synchronised by the user's mark file, <see cref="FavoriteXml"/>).
    /// </summary>
    public class SelfStockManager
    {
        public static readonly SelfStockManager instance = new SelfStockManager();

        public static SelfStockManager get_instance() => instance;

        /// <summary>The grids' sort of the self-stock list.</summary>
        public SelfStockSortType sort_type { get; set; } = SelfStockSortType.DefaultSort;

        /// <summary>Raised when a mark changed and was saved, so the grids draw the list again.</summary>
        public event EventHandler self_stock_changed;

        /// <summary>The user's self-stocks that are good securities, in the list's order.</summary>
        public List<Security> Query()
        {
            return NewProtocol.SelfStock?.SelfSecuities ?? new List<Security>();
        }

        public List<Security> query() => Query();

        /// <summary>
        /// Drops what is no good security and orders the rest by the sort: the default keeps the
        /// given order; the number (colour) sort puts the marked securities first, by their mark's
        /// index, then the unmarked ones, each in the given order; the mark sort (WithUp) puts every marked
        /// security first in the given order.
        /// </summary>
        public List<Security> CheckSort(List<Security> list)
        {
            var securities = (list ?? new List<Security>()).Where(it => !Security.IsNullOrBad(it)).ToList();
            Func<Security, int> mark;
            switch (sort_type)
            {
                case SelfStockSortType.NumberCheckSort:
                    mark = it => get_number_check(it.ToString());
                    break;
                case SelfStockSortType.ColorCheckSort:
                    mark = it => get_color_check(it.ToString());
                    break;
                case SelfStockSortType.WithUp:
                    mark = it => get_number_check(it.ToString()) >= 0 || get_color_check(it.ToString()) >= 0 ? 0 : -1;
                    break;
                default:
                    return securities;
            }
            return securities.Select((it, at) => (it, at, mark: mark(it)))
                .OrderBy(it => it.mark < 0 ? 1 : 0).ThenBy(it => it.mark < 0 ? 0 : it.mark).ThenBy(it => it.at)
                .Select(it => it.it).ToList();
        }

        /// <summary>The security's number mark, -1 when it has none.</summary>
        public int get_number_check(string combine_code) => FavoriteXml.Instance().GetNumberCheck(combine_code);

        /// <summary>The security's colour mark, -1 when it has none.</summary>
        public int get_color_check(string combine_code) => FavoriteXml.Instance().GetColorCheck(combine_code);

        /// <summary>
        /// Sets a number mark. With <paramref name="save"/> the marks are saved and the listeners told
        /// at once; a caller marking several securities passes false and saves after.
        /// </summary>
        public void set_number_check(string combine_code, int index, bool save = true)
        {
            FavoriteXml.Instance().SetNumberCheck(combine_code, index);
            if (save) this.save();
        }

        public void set_color_check(string combine_code, int index, bool save = true)
        {
            FavoriteXml.Instance().SetColorCheck(combine_code, index);
            if (save) this.save();
        }

        public void delete_number_check(string combine_code, bool save = true)
        {
            FavoriteXml.Instance().DeleteNumberCheck(combine_code);
            if (save) this.save();
        }

        public void delete_color_check(string combine_code, bool save = true)
        {
            FavoriteXml.Instance().DeleteColorCheck(combine_code);
            if (save) this.save();
        }

        /// <summary>Whether the user has marked any security (the mark sorts have something to sort).</summary>
        public bool IsUserHaschecked()
        {
            var marks = FavoriteXml.Instance();
            return marks.GetStocksWithNumberCheck().Count > 0 || marks.GetStocksWithColorCheck().Count > 0;
        }

        /// <summary>Saves the marks and tells the listeners.</summary>
        public void save()
        {
            FavoriteXml.Instance().Save();
            self_stock_changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
