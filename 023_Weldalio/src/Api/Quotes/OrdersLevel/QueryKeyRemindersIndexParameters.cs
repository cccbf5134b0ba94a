/*
 * Parameters for key reminder queries: the index query pairs a security with Page and Size paging,
 * and the detail query takes only the security.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Net.Http;

namespace Api.Quotes.OrdersLevel
{
    class KeyRemindersIndexQuery : IQueryKeyRemindersIndexParameters
    {
        public Security Security { get; set; }


        public int Page { get; set; }

        public int Size { get; set; }
    }

    class KeyRemindersDetailQuery : IQueryKeyRemindersDetailParameters
    {
        public Security Security { get; set; }

    }
}
