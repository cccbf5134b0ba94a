using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// A firm that CompanyCollection lists without a preset file of its own. Like the other
    /// presets it reads its category, ID and name from its texts (the preset texts under its class
    /// name); its counter list is empty.
    /// </summary>
    public abstract class CounterlessCompany : ICompany
    {
        protected CounterlessCompany()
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

    public class YongAn : CounterlessCompany { }

    public class FangZhengZhongQi : CounterlessCompany { }

    public class ZhaoShang : CounterlessCompany { }

    public class RentaDex_Pojie : CounterlessCompany { }

    public class ShenYinWanGuo : CounterlessCompany { }

    public class MelleTor : CounterlessCompany { }

    public class LorveRelZhengQuan : CounterlessCompany { }

    public class AnLiang : CounterlessCompany { }

    public class HuaJin : CounterlessCompany { }

    public class GuoSheng : CounterlessCompany { }

    public class GuJin : CounterlessCompany { }
}
