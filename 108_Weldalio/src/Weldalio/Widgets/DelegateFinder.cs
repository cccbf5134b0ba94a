/*
 * Finds the first listed volume equal to the requested one and reports it with the sum of the
 * volumes listed before it.
 */
using Weldalio.Sdk.Controls;
using Weldalio.Api.Quotes;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Reponse;
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    class DelegateFinder : IDelegateIndex
    {
        public List<int> Volumes { get; set; }
        public DelegateFinder(List<int> vols)
        {
            Volumes = vols;
        }

        /// <summary>
        /// The from time is not used, and the returned time is MatchAny. Example: volumes [100,
        /// 200, 300] and request 300 give offset 300; no match or an empty list returns null.
        /// </summary>
        public (IOrderLevelItem Record, long Offset)? FirstOrDefault(long volume, DateTime from)
        {
            var offset = 0L;
            for (var i = 0; i < Volumes.Count; i++)
            {
                var c = Volumes[i];
                if (volume == c)
                {
                    return (new OrderLevelItem
                    {
                        Volume = c,
                        Time = DelegateSearchIndexConst.MatchAny
                    }, offset);
                }
                offset += c;

            }

            return null;
        }
    }
}
