/*
 * Returns at most 50 elements of a sequence by repeatedly cutting pending pieces at random points,
 * kept on a stack, until pieces of one element remain and are appended to the result. All calls
 * share one static Random, so results depend on its state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Weldalio.Core.WeldalioLinq
{
    public static class WeldalioLinqExtension
    {
        /// <summary>
        /// The seed is only the current second (0 to 59) when the type is initialized.
        /// </summary>
        private static Random Rand { get; set; } = new Random(DateTime.Now.Second);

        public static IEnumerable<T> RandomTake<T>(this IEnumerable<T> source)
        {
            //algorithm explanation
            //1. randomly use the source.Take or source.TakeLast split the stock quotation list  
            //2. Repeat step 1 until meet the condition 
            var toReturn = new List<T>();
            var list = new Stack<IEnumerable<T>>();
            list.Push(source);
            while (true)
            {
                // An empty stack means every element has been collected; fewer than 51 are
                // returned as they are, more are cut to the first 50.
                var s = list.Count > 0 ? list.Pop() : null;
                if (s == null && toReturn.Count <= 50)
                {
                    return toReturn;
                }
                if (toReturn.Count > 50)
                {
                    return toReturn.Take(50);
                }

                // Pieces are deferred Take/Skip chains, so each Count() enumerates the source
                // again; an empty source returns an empty result, since nothing is ever pushed.
                if (s.Count() == 1)
                {
                    toReturn.AddRange(s);
                    continue;
                }

                // A cut of 0 yields one empty side that is not pushed and the whole piece again,
                // which is simply retried.
                var takeCount = Rand.Next(s.Count());
                // Next(12, 100) returns 12 to 99, so 49 of 88 values, about 56%, take the prefix
                // branch.
                if (Rand.Next(12, 100) > 50)
                {
                    var temp = s.Take(takeCount);
                    var left = s.Skip(takeCount);

                    if (temp.Any())
                    {
                        list.Push(temp);
                    }
                    if (left.Any())
                    {
                        list.Push(left);
                    }
                }
                else
                {
                    var temp = s.Skip(s.Count() - takeCount);
                    var left = s.Take(s.Count() - takeCount);

                    if (temp.Any())
                    {
                        list.Push(temp);
                    }
                    if (left.Any())
                    {
                        list.Push(left);
                    }
                }
            }
        }
    }
}
