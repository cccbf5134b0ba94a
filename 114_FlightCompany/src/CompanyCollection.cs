/*
 * Builds the shared list of ICompany instances that the rest of the program reads through the
 * static Companies property. Each time a CompanyCollection is constructed, it creates a new list,
 * adds one instance of each company class in a fixed order, and then replaces the static field
 * with it. The last collection constructed therefore wins, and any reference to an earlier list
 * still sees that earlier list's contents. Until a CompanyCollection has been constructed,
 * Companies returns null.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// 交易商列表
    /// </summary>
    public partial class CompanyCollection
    {
        /// <summary>
        /// Shared by all instances and by static callers. It is assigned only by the constructor or
        /// by the Companies setter, never lazily, so it is null before the first construction.
        /// </summary>
        private static List<ICompany> _Companies;
        /// <summary>
        /// 交易商列表 
        /// 注：请勿直接引用该列表，推荐调用FlightDataModel中的Companies对象替代
        /// </summary>
        public static List<ICompany> Companies
        {
            get { return _Companies; }
            // The setter replaces the shared list reference outright, so callers that cached the
            // previous list keep seeing the old one.
            set { _Companies = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CompanyCollection()
        {
            // The list is filled in a local variable and published only at the end, so Companies
            // never exposes a half-filled list while the constructor runs.
            List<ICompany> companies = new List<ICompany>();
            // When IsInner() returns true, SimNow and JSD_FangZhen are added first and come before
            // every other company. Otherwise the list starts at BaoCheng and holds two fewer
            // entries.
            if (Flight.Util.InnerUser.IsInner())
            {
                companies.Add(new SimNow());
                companies.Add(new JSD_FangZhen());
            }
            companies.Add(new BaoCheng());
            companies.Add(new RalriVik());
            companies.Add(new GuoTouAnRentetia());
            companies.Add(new ZhongLiang());
            companies.Add(new PelleBex());
            companies.Add(new CydaNor());
            companies.Add(new IxteNia());
            companies.Add(new CaldaVik());
            companies.Add(new NormeVik());
            companies.Add(new GuoRentetia());
            companies.Add(new GaldaTia());
            companies.Add(new LuZheng());
            companies.Add(new ValvoLinGuoJi());
            companies.Add(new YongAn());
            companies.Add(new ZhongRentetia());
            companies.Add(new HuaTai());
            companies.Add(new TorlaRio());
            companies.Add(new FangZhengZhongQi());
            companies.Add(new WelreTro());
            companies.Add(new ZhaoShang());
            companies.Add(new RentaDex_Pojie());
            companies.Add(new ShenYinWanGuo());
            companies.Add(new HaiTong());
            companies.Add(new MelleTor());
            companies.Add(new LorveRelZhengQuan());
            companies.Add(new EvreRix());
            companies.Add(new JinRui());
            companies.Add(new BrisaRen());
            companies.Add(new JianRentetia());
            companies.Add(new RentetiaHu());
            companies.Add(new DalteNoLiangShi());
            companies.Add(new WelriVel());
            companies.Add(new WuKuangJingYi());
            companies.Add(new HongYe());
            companies.Add(new RentetiaDa());
            companies.Add(new LanveZo());
            companies.Add(new LanteNia());
            companies.Add(new ZhongZhou());
            companies.Add(new GuoJun());
            companies.Add(new GuoFu());
            companies.Add(new YingDa());
            companies.Add(new MaiKe());
            companies.Add(new ZhongTouTianQi());
            companies.Add(new GuanTong());
            companies.Add(new DaDi());
            companies.Add(new AnLiang());
            companies.Add(new HengTai());
            companies.Add(new AlvoTra());
            companies.Add(new SydeNo());
            companies.Add(new JinShi());
            companies.Add(new AlbeRo());
            companies.Add(new EvdeLin());
            companies.Add(new MoNi());
            companies.Add(new RenteLin());
            companies.Add(new TorbeVel());
            companies.Add(new VelsaTo());
            companies.Add(new JiangHaiHuiRentetia());
            companies.Add(new CaiRentetia());
            companies.Add(new ValsaLio());
            companies.Add(new CyviNor());
            companies.Add(new HuaJin());
            companies.Add(new ZhongTian());
            companies.Add(new GalreBex());
            companies.Add(new GuoSheng());
            companies.Add(new MoNiSDK()); //模拟SDK
            companies.Add(new GuJin());
            companies.Add(new Flight.Company.Model.PingAn());
            companies.Add(new ZbrisaRen());
            // Publishing here replaces any list from an earlier construction. The order of the Add
            // calls above is the order callers see when enumerating Companies.
            _Companies = companies;
        }
    }
}
