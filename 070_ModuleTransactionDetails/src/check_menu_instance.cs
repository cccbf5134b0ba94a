/*
 * Holds five boolean options in one lazily created shared instance: get_instance builds it on the
 * first call and returns that same object afterwards. The first three options start true and the
 * last two start false.
 */
using System.Windows;

namespace Module.TransactionDetails
{
    public class check_menu_instance
    {
        static check_menu_instance instance;
        public bool Option_DaBan = true;
        public bool Option_Sell  = true;
        public bool Option_Buy = true;
        public bool Option_bSell  ;
        public bool Option_bBuy ;

        public check_menu_instance()
        {

        }
        public static check_menu_instance get_instance()
        {
            if (instance == null)
            {
                instance = new check_menu_instance();
            }
            return instance;
        }
    }
}
