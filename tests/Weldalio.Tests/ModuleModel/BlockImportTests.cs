using System;
using System.Collections.Generic;
using Weldalio.Sdk.ModuleModel;
using Xunit;

namespace Weldalio.Tests.ModuleModel
{
    /// <summary>
    /// 046's block import (ImportSecurityToOtherProducts, internal to the module): reading the
    /// security codes out of another product's block file.
    /// </summary>
    public class BlockImportTests
    {
        private static readonly Type ImporterType =
            typeof(ISaveSetAble).Assembly.GetType("Module.BlockStockSetPanel.ImportSecurityToOtherProducts", true);

        private static object Call(object importer, string method, params object[] args) =>
            ImporterType.GetMethod(method).Invoke(importer, args);

        [Fact]
        public void A_sel_file_gives_every_code_it_holds()
        {
            var importer = Activator.CreateInstance(ImporterType, true);
            ImporterType.GetProperty("typeProducts").SetValue(importer, "sel");
            Call(importer, "getProducts");
            Call(importer, "ToProductsGetCodeList");
            Call(importer, "NowMatchFile", "600000\r\n000001\r\n");
            Assert.Equal(new List<string> { "600000", "000001" }, (List<string>)ImporterType.GetProperty("Codelist").GetValue(importer));
        }

        [Fact]
        public void A_product_without_a_matcher_gives_no_codes()
        {
            var importer = Activator.CreateInstance(ImporterType, true);
            ImporterType.GetProperty("typeProducts").SetValue(importer, "ebk");
            Call(importer, "getProducts");
            Call(importer, "ToProductsGetCodeList");
            Call(importer, "NowMatchFile", "1600000\r\n");
            Assert.Empty((List<string>)ImporterType.GetProperty("Codelist").GetValue(importer));
        }

        [Fact]
        public void The_other_products_files_are_read_by_their_own_rules()
        {
            var importer = Activator.CreateInstance(ImporterType, true);
            // The log form keeps only the codes a comma closes.
            Assert.Equal(new List<string> { "600000", "000001" },
                (List<string>)Call(importer, "matchFileAndAdToSecurityList", "600000,000001,300750"));
            // The ebk form drops each code's leading market digit.
            Assert.Equal(new List<string> { "600000", "000001" },
                (List<string>)Call(importer, "Local_matchBRITEZA_File", "1600000\r\n0000001"));
        }
    }
}
