using System;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Xunit;

namespace Weldalio.Tests.Controls
{
    public class HeaderSchemeColumnTests
    {
        [Fact]
        public void TheHeadSetScreenFindsAStoredColumnByItsQueryFieldOrFieldIdAlone()
        {
            // The stored query column took the field's id when its scheme was loaded.
            var pe = IwencaiField.from_ui_text("市盈率", "pe");
            var stored = new[]
            {
                new RelatedQuotationDefinition("最新", 10, FieldValueColor.rise_fall_by_preclose, FieldValueFormat.precise, 80),
                new RelatedQuotationDefinition("市盈率", 123, FieldValueColor.plain, FieldValueFormat.number, 90) { itext = "pe", related_obj = pe },
            };

            // The removal probe has no name, id 0 and another width: only the query field counts.
            var probe = new RelatedQuotationDefinition("", 0, FieldValueColor.custom, FieldValueFormat.text, 100)
                { itext = pe.ui_text, related_obj = IwencaiField.from_ui_text("pe") };
            Assert.Equal(1, Array.IndexOf(stored, probe));
            Assert.Equal(0, Array.IndexOf(stored, new RelatedQuotationDefinition("现价", 10, FieldValueColor.custom, FieldValueFormat.text, 60)));
            Assert.Equal(-1, Array.IndexOf(stored, new RelatedQuotationDefinition("", 0, FieldValueColor.custom, FieldValueFormat.text, 100)
                { itext = "pb", related_obj = IwencaiField.from_ui_text("pb") }));
            Assert.Equal(-1, Array.IndexOf(stored, new RelatedQuotationDefinition("最新", 11, FieldValueColor.rise_fall_by_preclose, FieldValueFormat.precise, 80)));

            // Scheme lists hand out copies: a width dragged on a copy leaves the scheme's column alone.
            var copy = stored[0].Copy();
            copy.width = 200;
            Assert.Equal(stored[0], copy);
            Assert.Equal(80, stored[0].width);
        }
    }
}
