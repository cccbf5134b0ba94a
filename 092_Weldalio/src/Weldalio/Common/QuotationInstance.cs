/*
 * Holds a lazily created shared instance whose SelectCommand carries the currently selected
 * quotation bar command.
 */
using Weldalio.CompositeControl;
using Weldalio.Sdk;
using QuotationBarCommandInfo = Weldalio.Sdk.QuotationBarCommandInfo;

namespace Weldalio.Common
{
    public class QuotationInstance
    {
        public static QuotationInstance instance;
        public QuotationBarCommandInfo SelectCommand;
        /// <summary>
        /// Creates the instance on the first call and returns that same object afterward.
        /// </summary>
        public static QuotationInstance get_instance()
        {
            if (instance == null)
            {
                instance = new QuotationInstance();
            }
            return instance;
        }
    }


}
