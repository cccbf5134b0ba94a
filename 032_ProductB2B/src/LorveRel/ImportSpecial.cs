
/*
 * Points ImportCommon at a fixed StockBlock.ini relative path; LorveRel's Product installs it as
 * ImportUtility.ImportProject.
 */
namespace Product.B2B.LorveRel
{
    internal class ImportSpecial : ImportCommon
    {
        protected override string StockBlockRelativePath => @"\dfsec_guest\StockBlock.ini";
        public ImportSpecial() { }
    }
}
