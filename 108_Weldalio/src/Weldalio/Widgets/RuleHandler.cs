/*
 * Combines several IRule instances: GetOther concatenates each rule's results in order, keeping
 * duplicates, and returns an empty list when no rules are given.
 */
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    public class RuleHandler<T> : IRule<T>
    {
        IEnumerable<IRule<T>> Rules;
        public RuleHandler(IEnumerable<IRule<T>> ruleList)
        {
            Rules = ruleList;
        }
        public List<T> GetOther(T current)
        {
            var result = new List<T>();
            foreach (var item in Rules)
            {
                result.AddRange(item.GetOther(current));
            }
            return result;
        }
    }


}
