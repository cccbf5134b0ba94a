/*
 * Returns a new list on every read, so a caller that changes it cannot affect later reads. The
 * list holds eighteen selected tab keys in this order: the main entry, eight left-panel keys, then
 * nine further keys.
 */
using System.Collections.Generic;

namespace Product.B2B.LantaZo
{
	class IwencaiTagPagesSpecial : IwencaiTagPages
	{
		protected override List<string> SelectedTabItems
		{
			get
			{
				return new List<string>()
				{
					 "Product.Iwencai.Main",
					 "Product.Left.IWG","Product.Left.GGSD","Product.Left.SJZX","Product.Left.DZJY","Product.Left.LHB",
					 "Product.Left.HGSJ","Product.Left.CJRL","Product.Left.YBZX",
					 "Product.RDDP","Product.SJQD","Product.GGZJL","Product.WZMM",
					   "Product.RZRQ","Product.GZS","Product.YJYG","Product.JJG",
					   "Product.CPJG"};
			}
		}
    }
}
