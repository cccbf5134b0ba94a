/*
 * Fluent builder that collects code filters into three groups (include, exclude and intersection)
 * and packs them into a SpecificCodeSelectors. Each call appends one filter to its group, creating
 * the list on first use, and returns the builder for chaining. The Security overloads turn each
 * security into a "market:code" string under the type "stock_code".
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Collections.Generic;
using System.Linq;


namespace Weldalio.Api.Quotes.Protocols
{
    class SpecificCodeSelectorsBuilder : ISpecificCodeSelectorsBuilder
    {
        /// <summary>
        /// Each group stays null until its first filter is added, so Build passes null rather than
        /// an empty list for any group that was never used.
        /// </summary>
        private List<SpecificCodeFilter>? _include;
        private List<SpecificCodeFilter>? _exclude;
        private List<SpecificCodeFilter>? _intersection;

        /// <summary>
        /// Repeated calls with the same codeType add separate filters; nothing merges or
        /// deduplicates them.
        /// </summary>
        public ISpecificCodeSelectorsBuilder IncludeCodes(string codeType, List<string> codes)
        {
            _include ??= new List<SpecificCodeFilter>();
            _include.Add(new SpecificCodeFilter { Type = codeType, Values = codes});
            return this;
        }

        public ISpecificCodeSelectorsBuilder ExcludeCodes(string codeType, List<string> codes)
        {
            _exclude ??= new List<SpecificCodeFilter>();
            _exclude.Add(new SpecificCodeFilter { Type = codeType, Values = codes});
            return this;
        }

        public ISpecificCodeSelectorsBuilder IntersectionCodes(string codeType, List<string> codes)
        {
            _intersection ??= new List<SpecificCodeFilter>();
            _intersection.Add(new SpecificCodeFilter { Type = codeType, Values = codes });
            return this;
        }

        public ISpecificCodeSelectorsBuilder IncludeCodes(List<Security> codes)
        {
            _include ??= new List<SpecificCodeFilter>();
            // Example: a security whose Market.OldIdOrNewMarket is M and whose Code is C gives the
            // string "M:C", and the strings keep the order of the input list.
            _include.Add(new SpecificCodeFilter { Type = "stock_code", Values = codes.Select(it => $"{it.Market.OldIdOrNewMarket}:{it.Code}").ToList() });
            return this;
        }

        public ISpecificCodeSelectorsBuilder ExcludeCodes(List<Security> codes)
        {
            _exclude ??= new List<SpecificCodeFilter>();
            _exclude.Add(new SpecificCodeFilter { Type = "stock_code", Values = codes.Select(it => $"{it.Market.OldIdOrNewMarket}:{it.Code}").ToList() });
            return this;
        }

        public ISpecificCodeSelectorsBuilder IntersectionCodes(List<Security> codes)
        {
            _intersection ??= new List<SpecificCodeFilter>();
            _intersection.Add(new SpecificCodeFilter { Type = "stock_code", Values = codes.Select(it => $"{it.Market.OldIdOrNewMarket}:{it.Code}").ToList() });
            return this;
        }

        public SpecificCodeSelectors Build()
        {
            return new SpecificCodeSelectors {Include= _include, Exclude = _exclude, Intersection = _intersection };
        }
    }
}
