using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;
using Weldalio.Widgets;
using Weldalio.Widgets.WeldalioTable;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The table sort by a calculated field (SpecialCalcFieldcomparer, as the convertible-bond sort
    /// and the common table business sort with it) and the choice rules of the investment image
    /// (RuleHandler over MetuxRule and GroupRule), and the table header's column alignment rule
    /// (TableHelper.GetAlignment).
    /// </summary>
    public class WidgetRuleAndSortTests
    {
        static readonly Security A = new Security("USHA600000");
        static readonly Security B = new Security("USZA000001");
        static readonly Security C = new Security("USHA601318");
        static readonly QuoteField Sorted = new QuoteField(3475914);

        private static List<Security> Sort(bool descending, object a, object b, object c)
        {
            var data = new Dictionary<Security, Dictionary<Field, object>>
            {
                { A, new Dictionary<Field, object> { { Sorted, a } } },
                { B, new Dictionary<Field, object> { { Sorted, b } } },
                { C, new Dictionary<Field, object> { { Sorted, c } } },
            };
            var list = new List<Security> { A, B, C };
            list.Sort(new SpecialCalcFieldcomparer(data, descending, Sorted));
            return list;
        }

        [Fact]
        public void Securities_sort_by_the_field_and_a_bad_value_goes_last_either_way()
        {
            Assert.Equal(new[] { C, A, B }, Sort(false, 2d, double.NaN, 1d));
            Assert.Equal(new[] { A, C, B }, Sort(true, 2d, double.NaN, 1d));
        }

        [Fact]
        public void A_dash_text_goes_last_either_way_and_a_missing_value_compares_equal()
        {
            Assert.Equal(B, Sort(false, "b", "--", "a").Last());
            Assert.Equal(B, Sort(true, "b", "--", "a").Last());

            var comparer = new SpecialCalcFieldcomparer(new Dictionary<Security, Dictionary<Field, object>>
            {
                { A, new Dictionary<Field, object> { { Sorted, 1d } } },
                { B, new Dictionary<Field, object>() },
            }, false, Sorted);
            Assert.Equal(0, comparer.Compare(A, B));
            Assert.Equal(0, comparer.Compare(A, C));

            var dashes = new SpecialCalcFieldcomparer(new Dictionary<Security, Dictionary<Field, object>>
            {
                { A, new Dictionary<Field, object> { { Sorted, "--" } } },
                { B, new Dictionary<Field, object> { { Sorted, "--" } } },
            }, false, Sorted);
            Assert.Equal(0, dashes.Compare(A, B));
        }

        [Fact]
        public void An_unset_alignment_puts_text_columns_left_and_numbers_right_and_a_set_one_stays()
        {
            Assert.Equal(ColumnAlignment.Left, TableHelper.GetAlignment(QuoteFields.security_name, ColumnAlignment.none));
            Assert.Equal(ColumnAlignment.Left, TableHelper.GetAlignment(QuoteFields.full_code, ColumnAlignment.none));
            Assert.Equal(ColumnAlignment.Right, TableHelper.GetAlignment(QuoteFields.latest, ColumnAlignment.none));
            Assert.Equal(ColumnAlignment.Center, TableHelper.GetAlignment(QuoteFields.security_name, ColumnAlignment.Center));
        }

        [Fact]
        public void An_exclusive_option_clears_the_others_and_the_others_clear_only_it()
        {
            var all = new List<string> { "fund", "stock", "other", "none" };
            var rules = new RuleHandler<string>(new List<IRule<string>>
            {
                new MetuxRule<string>(all, new List<string> { "none" }),
                new GroupRule<string>(new List<string> { "fund", "stock", "other" }),
            });

            Assert.Equal(new[] { "fund", "stock", "other" }, rules.GetOther("none"));
            Assert.Equal(new[] { "none" }, rules.GetOther("stock"));
            Assert.Equal(new[] { "fund", "other", "none" }, new MetuxRule<string>(all).GetOther("stock"));
        }
    }
}
