using System;
using System.Collections.Generic;
using Weldalio.Sdk.ModuleModel;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// 108's watch-list import dialog (ShowImportWindowsWidget, which the favourites grid opens under
    /// WidgetKeys.ShowImporWindows): the codes it reads out of a chosen local file, through the
    /// widget's own reader (Weldalio.Widgets.ImportSecurityToOtherProducts, internal).
    /// </summary>
    public class ImportWindowsFileTests
    {
        private static readonly Type ReaderType =
            typeof(ISaveSetAble).Assembly.GetType("Weldalio.Widgets.ImportSecurityToOtherProducts", true);

        private static List<string> Read(string method, string text) =>
            (List<string>)ReaderType.GetMethod(method).Invoke(Activator.CreateInstance(ReaderType, true), new object[] { text });

        [Fact]
        public void Each_file_kind_gives_its_codes()
        {
            // .sel: every run of letters and digits is a code.
            Assert.Equal(new List<string> { "600000", "000001", "AAPL" }, Read("mathSelFileTOSecurityList", "600000\r\n000001;AAPL"));
            // .ebk: each code's leading market digit is dropped.
            Assert.Equal(new List<string> { "600000", "000001" }, Read("Local_matchBRITEZA_File", "1600000\r\n0000001\r\n"));
            // .ini: only the codes a comma closes.
            Assert.Equal(new List<string> { "300715" }, Read("matchFileAndAdToSecurityList", "自选股=300715,300189"));
        }

        [Fact]
        public void A_product_without_a_matcher_gives_no_codes()
        {
            var reader = Activator.CreateInstance(ReaderType, true);
            ReaderType.GetProperty("typeProducts").SetValue(reader, "ini");
            ReaderType.GetMethod("getProducts").Invoke(reader, null);
            ReaderType.GetMethod("ToProductsGetCodeList").Invoke(reader, null);
            ReaderType.GetMethod("NowMatchFile").Invoke(reader, new object[] { "自选股=300715,300189" });
            Assert.Empty((List<string>)ReaderType.GetProperty("Codelist").GetValue(reader));
        }
    }
}
