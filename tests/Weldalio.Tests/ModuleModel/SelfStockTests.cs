using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.ModuleModel
{
    public class SelfStockTests
    {
        static readonly Security A = new Security("USHA600000");
        static readonly Security B = new Security("USZA000001");
        static readonly Security C = new Security("USHA601318");

        // The widgets' "add to favourites" menu: insert at the top or append, test, remove, and
        // the change notice they refresh on.
        [Fact]
        public void Widgets_add_and_remove_favourites_through_the_provider()
        {
            var selfstock = DataService.Current.Provider.selfstock;
            var notices = new List<SelfStockSecuritiesDataPack>();
            SelfStockChangedHandler listen = (sender, e) => notices.Add(e);
            selfstock.changed_ui += listen;
            try
            {
                selfstock.add(A);
                selfstock.add(A);
                selfstock.insert_at(0, B);
                Assert.Equal(new[] { B, A }, selfstock.query());
                Assert.True(DataService.Current.selfstock.contains(A));

                selfstock.remove(A);
                selfstock.remove(A);
                Assert.False(selfstock.contains(A));
                Assert.Equal(new[] { A.ToString(), B.ToString(), null }, notices.ConvertAll(n => n.AddSecurities.Count > 0 ? n.AddSecurities[0] : null));
                Assert.Equal(A.ToString(), Assert.Single(notices[2].DelSecurities));
            }
            finally
            {
                selfstock.changed_ui -= listen;
                selfstock.removes(new[] { A, B });
            }
        }

        // Reordering rules of the grid's drag-drop, top/bottom menu and Insert key.
        [Fact]
        public void Reorders_move_held_securities_and_append_new_ones()
        {
            var selfstock = new SelfStock(null);
            selfstock.range += new[] { A, B };
            selfstock.range += new[] { B, C };
            Assert.Equal(new[] { A, B, C }, selfstock.query());

            selfstock.go_to_begin(new[] { C });
            Assert.Equal(new[] { C, A, B }, selfstock.query());
            selfstock.move_before(C, B);
            Assert.Equal(new[] { B, C, A }, selfstock.query());
            selfstock.insert_after(B, A);
            Assert.Equal(new[] { B, A, C }, selfstock.query());
            selfstock.insert_at(9, B);
            Assert.Equal(new[] { A, C, B }, selfstock.query());

            var removed = new List<string>();
            selfstock.changed += (sender, e) => removed.AddRange(e.DelSecurities);
            selfstock.removes(new[] { C, C });
            selfstock.go_to_end(new[] { C });
            Assert.Equal(new[] { A, B, C }, selfstock.query());
            Assert.Equal(new[] { C.ToString() }, removed);
        }
    }
}
