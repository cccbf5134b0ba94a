/*
 * Gathers security codes and optional index descriptors, then builds an IntervalIndex. Securities
 * become strings through the StringTable.Text71 format of market OldIdOrNewMarket and code, and
 * plain codes are appended as given.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using App.Text;

namespace App.Dispatchers
{
    internal class IntervalIndexBuilder : IIntervalIndexBuilder
    {
        /// <summary>
        /// Starts empty so Build can test Count. indexInfos stays null until AddIntervalIndexinfo
        /// runs, and Build passes that null on.
        /// </summary>
        private List<string> codes = new List<string>();

        private List<IntervalIndexinfo> indexInfos;

        public IIntervalIndexBuilder AddIntervalSecuritys(IList<Security> securities)
        {
            if (securities != null)
            {
                foreach (var security in securities)
                {
                    // Null or bad securities are skipped without error, and a null list adds
                    // nothing.
                    if (!Security.IsNullOrBad(security))
                    {
                        this.codes.Add(string.Format(StringTable.Text71(), security.Market.OldIdOrNewMarket, security.Code));
                    }
                }
            }
            
            return this;
        }

        public IIntervalIndexBuilder AddIntervalCodes(IList<string> codes)
        {
            if (codes != null)
            {
                // AddRange keeps null or empty entries. AddIntervalCode drops them.
                this.codes.AddRange(codes);
            }

            return this;
        }

        public IIntervalIndexBuilder AddIntervalSecurity(Security security)
        {
            if (!Security.IsNullOrBad(security))
            {
                this.codes.Add(string.Format(StringTable.Text71(), security.Market.OldIdOrNewMarket, security.Code));
            }

            return this;
        }

        public IIntervalIndexBuilder AddIntervalCode(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                this.codes.Add(code);
            }

            return this;
        }
        
        public IIntervalIndexBuilder AddIntervalIndexinfo(string index_id, Dictionary<string, object> attributes = null)
        {
            if(indexInfos == null)
            {
                indexInfos = new List<IntervalIndexinfo>();
            }

            indexInfos.Add(new IntervalIndexinfo 
            {
                IndexId = index_id,
                Attributes = attributes
            });

            return this;
        }

        public IntervalIndex Build()
        {
            // Throws InvalidOperationException when no code was added, for example when every
            // security passed was bad. The result holds the builder's own lists, not copies.
            if(this.codes.Count == 0)
            {
                throw new System.InvalidOperationException(StringTable.Text72());
            }

            return new IntervalIndex()
            {
                Codes = this.codes,
                IndexInfos = indexInfos
            };
        }
    }
}
