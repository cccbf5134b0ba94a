/*
 * Picks a reference index security for a given security, and gives a display name for that index,
 * by testing its market against fixed groups. Both methods use the same branch order. A Shenzhen
 * code starting with "300" gets its own index. Any market that matches no branch falls through to
 * the Shanghai default, so the two methods have to be edited together to stay in step.
 */
using System;

 
using Weldalio.Core;
using Weldalio.DataModel.Business;
namespace Weldalio.Sdk
{
    public class releted_security_manager
    {
 

        /// <summary>
        /// The market groups are tested in order and the first match wins; the Shenzhen test also
        /// splits on the code prefix.
        /// </summary>
        public static Security get_releated_security(Security src)
        {
            if (src.Market.IsOneOf(Markets.ShenzhenFund, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShenzhenIndex, Markets.ShenzhenBond))
            {
                // IndexOf(...) == 0 means the code text begins with "300", e.g. code 300750
                // returns sz_cyb_market while 000001 returns sz_index.
                if (src.Code.ToString().IndexOf("300") == 0)
                {
                    return releated_securites.sz_cyb_market;
                }

                return releated_securites.sz_index;
            }
            else if (src.Market.IsOneOf(Markets.UsaAmes, Markets.UsaIndex, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse))
            {
                return releated_securites.usa_index;
            }
            else if (src.Market.IsOneOfHongkong())
            {
                return releated_securites.hongkong_index;
            }
            else if (src.Market.IsOneOf(Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardT))
            {
                return releated_securites.three_board_make_market_index;
            }
            else if (src.Market.IsOneOf(Markets.UKQBYG))
            {//  伦敦富时100指数
                return releated_securites.uk_market_index;
            }
            // Reached by every market not listed above, including Shanghai markets and any
            // unlisted market.
            return releated_securites.sh_index;
        }
        

        /// <summary>
        /// Returns the name matching the security that get_releated_security returns for the same
        /// input, so its branches must follow the same order and prefix test.
        /// </summary>
        public static string get_releated_security_name(Security src)
        {
            if (src.Market.IsOneOf(Markets.ShenzhenFund, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShenzhenIndex, Markets.ShenzhenBond))
            {
                if (src.Code.ToString().IndexOf("300") == 0)
                {
                    return "创业板指";
                }

                return "深证成指";
            }
            else if (src.Market.IsOneOf(Markets.UsaAmes, Markets.UsaIndex, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse))
            {
                return "道琼斯指数";
            }
            else if (src.Market.IsOneOfHongkong())
            {
                return "恒生指数";
            }
            else if (src.Market.IsOneOf(Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardT))
            {
                return "三板做市";
            }
            else if (src.Market.IsOneOf(Markets.UKQBYG))
            {
                return "伦敦金融时报100指数";
            }
            return "上证指数";
        }

    }
}
