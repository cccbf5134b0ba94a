/*
 * Local grid rows pair each security with its field values; the subscribe reply uses the same list
 * shape.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IIntradeLocalDataSettable
    {
        List<KeyValuePair<Security, Dictionary<Field, object>>> LocalData { set; get; }

        ICollection<Field> LoaclCalcFields { set; get; }

        void LocalDataDoSubScribeReply(List<KeyValuePair<Security, Dictionary<Field, object>>> reply_data_dic);
    }
}
