/*
 * Collects code filters into three optional lists (include, exclude and intersection) and packs
 * them into a SpecificCodeSelectors on Build. Each call appends one SpecificCodeFilter holding a
 * type string and a list of values. The Security overloads turn each security into a string using
 * the StringTable.Text71 format of its market's OldIdOrNewMarket and its code, under the
 * StringTable.Text74 type. Every method returns the builder, so calls chain.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using App.Text;

namespace Api.Quotes.OrdersLevel
{
    internal class SpecificCodeSelectorsBuilder : ISpecificCodeSelectorsBuilder
    {
        /// <summary>
        /// Each list stays null until its method first runs, so Build passes null, not an empty
        /// list, for any list never used.
        /// </summary>
        private List<SpecificCodeFilter> Include = null;
        private List<SpecificCodeFilter> Exclude = null;
        private List<SpecificCodeFilter> Intersection;

        public ISpecificCodeSelectorsBuilder IncludeCodes(string codeType, List<string> codes)
        {
            if (Include == null)
            {
                Include = new List<SpecificCodeFilter>();
            }

            // The caller's codes list is stored by reference, so later changes to it show up in
            // the built filter.
            var item = new SpecificCodeFilter()
            {
                Type = codeType,
                Values = codes
            };
            Include.Add(item);
            return this;
        }

        public ISpecificCodeSelectorsBuilder ExcludeCodes(string codeType, List<string> codes)
        {
            if (Exclude == null)
            {
                Exclude = new List<SpecificCodeFilter>();
            }

            var item = new SpecificCodeFilter()
            {
                Type = codeType,
                Values = codes
            };
            Exclude.Add(item);
            return this;
        }

        public ISpecificCodeSelectorsBuilder IntersectionCodes(string codeType, List<string> codes)
        {
            if (Intersection == null)
            {
                Intersection = new List<SpecificCodeFilter>();
            }

            var item = new SpecificCodeFilter()
            {
                Type = codeType,
                Values = codes
            };
            Intersection.Add(item);
            return this;
        }

        /// <summary>
        /// Each call adds one filter for the whole list, so two calls give two filters and their
        /// values are not merged. A null list throws when Select runs.
        /// </summary>
        public ISpecificCodeSelectorsBuilder IncludeCodes(List<Security> codes)
        {
            if (Include == null)
            {
                Include = new List<SpecificCodeFilter>();
            }

            var item = new SpecificCodeFilter()
            {
                Type = StringTable.Text74(),
                Values = codes.Select(m => string.Format(StringTable.Text71(), (m.Market.OldIdOrNewMarket), m.Code)).ToList()
            };
            Include.Add(item);
            return this;
        }

        public ISpecificCodeSelectorsBuilder ExcludeCodes(List<Security> codes)
        {
            if (Exclude == null)
            {
                Exclude = new List<SpecificCodeFilter>();
            }

            var item = new SpecificCodeFilter()
            {
                Type = StringTable.Text74(),
                Values = codes.Select(m => string.Format(StringTable.Text71(), (m.Market.OldIdOrNewMarket), m.Code)).ToList()
            };
            Exclude.Add(item);
            return this;
        }

        public ISpecificCodeSelectorsBuilder IntersectionCodes(List<Security> codes)
        {
            if (Intersection == null)
            {
                Intersection = new List<SpecificCodeFilter>();
            }

            var item = new SpecificCodeFilter()
            {
                Type = StringTable.Text74(),
                Values = codes.Select(m => string.Format(StringTable.Text71(), (m.Market.OldIdOrNewMarket), m.Code)).ToList()
            };
            Intersection.Add(item);
            return this;
        }

        /// <summary>
        /// Build can run more than once. Every result shares the same list objects, so adds made
        /// after Build also change earlier results.
        /// </summary>
        public SpecificCodeSelectors Build()
        {
            return new SpecificCodeSelectors()
            {
                Include = Include,
                Exclude = Exclude,
                Intersection = Intersection
            };
        }

        /// <summary>
        /// Adds an include filter holding a single value, the block id formatted with
        /// StringTable.Text76, under the StringTable.Text75 type.
        /// </summary>
        public ISpecificCodeSelectorsBuilder IncludeBlock(Block block)
        {
            return IncludeCodes(StringTable.Text75(), new List<string> { block.id.ToString(StringTable.Text76()) });
        }

        /// <summary>
        /// Unlike IncludeCodes(List&lt;Security&gt;), this uses the StringTable.Text77 type and a
        /// single formatted code.
        /// </summary>
        public ISpecificCodeSelectorsBuilder IncludeBlockCode(Security blockCode)
        {
            return IncludeCodes(StringTable.Text77(),
                new List<string> { string.Format(StringTable.Text71(), (blockCode.Market.OldIdOrNewMarket), blockCode.Code) });
        }
    }
}
