using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// A firm that CompanyCollection lists without a preset file of its own. Like the other
    /// presets it reads its category, ID and name from its texts (the preset texts under its class
    /// name); its counter list is empty.
    /// </summary>
    public abstract class UnshippedCompany : ICompany
    {
        protected UnshippedCompany()
        {
            string table = GetType().Name;
            Category = PresetTexts.Get(table, nameof(Category));
            CompanyID = PresetTexts.Get(table, nameof(CompanyID));
            CompanyName = PresetTexts.Get(table, nameof(CompanyName));
            CounterList = new List<Counter>();
        }

        public string Category { get; set; }

        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public List<Counter> CounterList { get; set; }

        public string AppID { get; set; }

        public CompanyType CompanyType { get; set; }
    }

    public class YongAn : UnshippedCompany { }

    public class FangZhengZhongQi : UnshippedCompany { }

    public class ZhaoShang : UnshippedCompany { }

    public class RentaDex_Pojie : UnshippedCompany { }

    public class ShenYinWanGuo : UnshippedCompany { }

    public class MelleTor : UnshippedCompany { }

    public class LorveRelZhengQuan : UnshippedCompany { }

    public class AnLiang : UnshippedCompany { }

    public class HuaJin : UnshippedCompany { }

    public class GuoSheng : UnshippedCompany { }

    public class GuJin : UnshippedCompany { }
}
