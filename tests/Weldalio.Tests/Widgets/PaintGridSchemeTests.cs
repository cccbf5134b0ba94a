using System;
using System.IO;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.NewSecurityGrid;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// 108's paint grid keeps its columns (SaveScheme: InsertData) and reads them back (SetHeadList:
    /// GetItemsDefs) through the IDDtos scheme manager, under the GridBoardTypes board of its board_type.
    /// </summary>
    public class PaintGridSchemeTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "test_paint_" + Guid.NewGuid().ToString("N"));

        private list_head_scheme_manager NewManager() => new list_head_scheme_manager(Path.Combine(dir, "users.json"), Path.Combine(dir, "system.json"));

        public void Dispose()
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SavedColumnsComeBackWithTheirWidthsAndFromTheFileWithTheirFieldIds()
        {
            Directory.CreateDirectory(dir);
            var columns = new[]
            {
                new RelatedQuotationDefinition("涨幅", 20490, FieldValueColor.rise_fall_by_preclose, FieldValueFormat.percentage, 96),
                new RelatedQuotationDefinition("名称", 55, FieldValueColor.self_name, FieldValueFormat.precise, 120),
            };

            var manager = NewManager();
            manager.InsertData(board_type.board_type_industry, columns, false);
            var kept = manager.GetItemsDefs(board_type.board_type_industry).ToRelatedDefinitions();
            Assert.Equal(new[] { (int)FieldValueColor.rise_fall_by_preclose, (int)FieldValueColor.self_name }, kept.Select(it => (int)it.m_color));
            Assert.Equal(new[] { (int)FieldValueFormat.percentage, (int)FieldValueFormat.precise }, kept.Select(it => (int)it.m_format));
            Assert.Equal(new[] { 96, 120 }, kept.Select(it => it.width));

            // read back from the file: each column's field id (a variant id as its field's) and width
            var back = NewManager().GetItemsDefs(board_type.board_type_industry).ToRelatedDefinitions();
            Assert.Equal(new[] { 10, 55 }, back.Select(it => it.id));
            Assert.Equal(new[] { 96, 120 }, back.Select(it => it.width));
        }
    }
}
