/*
 * Maps each Security to its Field values; the constructor presizes the dictionary.
 */
using System.Collections.Generic;


namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    public class SecurityDataDic : Dictionary<Security, Dictionary<Field, object>>
    {
        public SecurityDataDic(int capacity) : base(capacity)
        {
        }
    }

}
