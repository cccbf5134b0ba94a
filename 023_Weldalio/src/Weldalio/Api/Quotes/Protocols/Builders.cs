/*
 * Fluent builders that collect the pieces of quote requests: time ranges, interval ranges and
 * indexes, specific indexes, paging, sorting, filters and code selectors. Each setter stores a
 * value in the builder's fields and returns the same builder, so calls chain, and Build turns the
 * stored values into the request object. A later setter call overwrites an earlier one, while the
 * Add, Include, Exclude and Intersection methods append. Securities become "market:code" strings
 * built from Market.OldIdOrNewMarket and Code. Some Build methods throw InvalidOperationException
 * when a required value is missing, while others return null or leave optional parts null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// Holds a begin and an end value, each with a kind that records how it was given: Time for raw
    /// stamps and the 0 markers, DateTime for converted DateTime values, and NegativeOffset for an
    /// offset. A trade date is carried along as an int.
    /// </summary>
    internal class TimeRangeBuilder : ITimeRangeBuilder
    {
        /// <summary>
        /// Begin and end stay null until a From or To method sets them, which is how Build tells a
        /// missing bound from one set to 0.
        /// </summary>
        private long? _beginTime = null;
        private long? _endTime = null;
        /// <summary>
        /// Stays -1 unless OnTradeDate or OnToday is called, and Build passes it through unchanged.
        /// </summary>
        int _tradeDate = -1;
        /// <summary>
        /// Both kinds default to Time, and every setter rewrites the kind along with its value, so
        /// a bound's kind always matches the last call that set it.
        /// </summary>
        Core.Interfaces.Model.TimeValueKind _beginTimeValueKind = Core.Interfaces.Model.TimeValueKind.Time;
        Core.Interfaces.Model.TimeValueKind _endTimeValueKind = Core.Interfaces.Model.TimeValueKind.Time;

        public ITimeRangeBuilder To(DateTime timeStamp)
        {
            // WeldalioHelper turns the DateTime into a number, and the DateTime kind records that
            // the value came from a DateTime rather than from a raw stamp.
            _endTime = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            _endTimeValueKind = Core.Interfaces.Model.TimeValueKind.DateTime;
            return this;
        }

        public ITimeRangeBuilder To(long timeStamp)
        {
            _endTime = timeStamp;
            _endTimeValueKind = Core.Interfaces.Model.TimeValueKind.Time;
            return this;
        }

        public ITimeRangeBuilder ToLatest()
        {
            // Uses 0 as the end value with kind Time, the same pairing FromEarliest uses for the
            // begin.
            _endTime = 0;
            _endTimeValueKind = Core.Interfaces.Model.TimeValueKind.Time;
            return this;
        }

        /// <summary>
        /// A begin time of 0 stands for "earliest"; its kind is Time, like a raw stamp.
        /// </summary>
        public ITimeRangeBuilder FromEarliest()
        {
            _beginTime = 0;
            _beginTimeValueKind = Core.Interfaces.Model.TimeValueKind.Time;
            return this;
        }

        public ITimeRangeBuilder From(long timeStamp)
        {
            _beginTime = timeStamp;
            _beginTimeValueKind = Core.Interfaces.Model.TimeValueKind.Time;
            return this;
        }

        public ITimeRangeBuilder From(DateTime timeStamp)
        {
            // Same conversion as To(DateTime), applied to the begin bound.
            _beginTime = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            _beginTimeValueKind = Core.Interfaces.Model.TimeValueKind.DateTime;
            return this;
        }

        public ITimeRangeBuilder FromOffSet(uint offsetDuration)
        {
            // The offset is stored as a negative begin time, so FromOffSet(300) gives -300. The
            // cast to long before negating lets the largest uint, 4294967295, become -4294967295
            // without wrapping.
            _beginTime = offsetDuration < 0 ? offsetDuration : -(long)offsetDuration;
            _beginTimeValueKind = Core.Interfaces.Model.TimeValueKind.NegativeOffset;
            return this;
        }

        public ITimeRangeBuilder OnTradeDate(uint tradeDate)
        {
            // Takes an already packed date number as it is; the DateTime overload shows the
            // packing.
            _tradeDate = (int)tradeDate;
            return this;
        }

        public ITimeRangeBuilder OnTradeDate(DateTime tradeDate)
        {
            // Packs the date as decimal digits yyyymmdd: for month 3 and day 5 this adds 300 + 5
            // to Year × 10000, giving digits Y0305 for year Y.
            _tradeDate = tradeDate.Year * 10000 + tradeDate.Month * 100 + tradeDate.Day;
            return this;
        }

        public ITimeRangeBuilder OnToday()
        {
            // Stores 0, which is distinct from the default -1 that is left when no trade date was
            // chosen.
            _tradeDate = 0;
            return this;
        }

        public IBaseTimeRange Build()
        {
            // Both bounds must have been set, even if only to 0. The trade date and the kinds have
            // defaults and are not checked.
            if (!_beginTime.HasValue || !_endTime.HasValue)
            {
                throw new InvalidOperationException("BeginTime and EndTime must be set.");
            }

            // Every Build creates a new BaseTimeRange from value fields, so the builder can be
            // changed and built again without altering earlier results.
            return new BaseTimeRange
            {
                BeginTime = _beginTime.Value,
                EndTime = _endTime.Value,
                TradeDate = _tradeDate,
                BeginTimeKind = _beginTimeValueKind,
                EndTimeKind = _endTimeValueKind
            };
        }
    }

    /// <summary>
    /// Collects start, end and offset for an interval range. Stamps come only from DateTime values,
    /// and all three values are passed on as strings.
    /// </summary>
    internal class IntervalTimeRangeBuilder : IIntervalTimeRangeBuilder
    {
        private string _timeType = null;
        private long? _start = null;
        private long? _end = null;
        private string _offset = null;

        public IIntervalTimeRangeBuilder To(DateTime timeStamp)
        {
            _end = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            return this;
        }

        public IIntervalTimeRangeBuilder From(DateTime timeStamp)
        {
            _start = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            return this;
        }

        public IIntervalTimeRangeBuilder FromOffSet(int offset)
        {
            // Stored as decimal text, so -5 becomes "-5". Any int, including 0, counts as set
            // because its text is never empty.
            _offset = offset.ToString();
            return this;
        }

        public IntervalTimeRange Build(string timeType)
        {
            // The time type is passed to Build itself and must be non-empty.
            if (string.IsNullOrEmpty(timeType))
            {
                throw new InvalidOperationException("TimeType must be set.");
            }

            // With or without an offset, at least one of start and end must be set, so an offset
            // on its own throws.
            if (!string.IsNullOrEmpty(_offset))
            {
                if (!_start.HasValue && !_end.HasValue)
                {
                    throw new InvalidOperationException("Start or End must be set.");
                }
            }
            else
            {
                if (!_start.HasValue && !_end.HasValue)
                {
                    throw new InvalidOperationException("Start or End must be set.");
                }

            }

            // An unset bound becomes a null string instead of text. For example, calling only From
            // gives a Start string and a null End.
            return new IntervalTimeRange
            {
                TimeType = timeType,
                Start = _start.HasValue ? _start.ToString() : null,
                End = _end.HasValue ? _end.ToString() : null,
                Offset = _offset
            };
        }
    }

    /// <summary>
    /// Gathers security codes and index entries for an interval index query.
    /// </summary>
    internal class IntervalIndexBuilder : IIntervalIndexBuilder
    {
        /// <summary>
        /// Starts empty and only grows. Codes keep their call order, and duplicates are not
        /// removed.
        /// </summary>
        private List<string> _codes = new List<string>();
        /// <summary>
        /// Created on the first AddIntervalIndexinfo call, so IndexInfos stays null in the built
        /// IntervalIndex when no entry was added.
        /// </summary>
        private List<IntervalIndexinfo> _indexInfos;

        #region 证券扩展

        public IIntervalIndexBuilder AddIntervalSecuritys(IList<Security> securities)
        {
            if (securities != null)
            {
                foreach (var security in securities)
                {
                    // Securities that Security.IsNullOrBad rejects are skipped instead of failing
                    // the whole list.
                    if (Security.IsNullOrBad(security))
                        continue;

                    _codes.Add($"{security.Market.OldIdOrNewMarket}:{security.Code}");

                }
            }

            return this;
        }

        public IIntervalIndexBuilder AddIntervalCodes(IList<string> codes)
        {
            if (codes != null)
            {
                // Entries are added as given, without the empty-string check that AddIntervalCode
                // applies to single codes.
                _codes.AddRange(codes);
            }
            return this;
        }

        public IIntervalIndexBuilder AddIntervalSecurity(Security security)
        {
            if (!Security.IsNullOrBad(security))
            {
                _codes.Add($"{security.Market.OldIdOrNewMarket}:{security.Code}");
            }
            return this;
        }

        public IIntervalIndexBuilder AddIntervalCode(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                _codes.Add(code);
            }
            return this;
        }
        #endregion

        public IIntervalIndexBuilder AddIntervalIndexinfo(string index_id, Dictionary<string, object> attributes = null)
        {
            if (_indexInfos == null)
            {
                _indexInfos = new List<IntervalIndexinfo>();
            }

            // Attributes may be null, and the dictionary is stored by reference.
            _indexInfos.Add(new IntervalIndexinfo
            {
                IndexId = index_id,
                Attributes = attributes
            });

            return this;
        }

        public IntervalIndex Build()
        {
            // At least one code is required, while index entries are optional.
            if (_codes.Count == 0)
            {
                throw new InvalidOperationException("Codes must be set.");
            }
            // The builder's own list is handed over, so codes added after Build also appear in the
            // returned IntervalIndex.
            return new IntervalIndex
            {
                Codes = _codes,
                IndexInfos = _indexInfos
            };
        }
    }

    /// <summary>
    /// Only the index id is required, and it is passed to Build. Time type, time stamp and
    /// attributes stay null unless they are set.
    /// </summary>
    internal class SpecificIndexesBuilder : ISpecificIndexesBuilder
    {
        private string _indexId = null;
        private string _timeType = null;
        private string _timeStamp = null;
        private Dictionary<string, object> _attributes { get; set; }

        public ISpecificIndexesBuilder TimeStamp(string timeStamp)
        {
            _timeStamp = timeStamp;
            return this;
        }

        public ISpecificIndexesBuilder TimeType(string timeType)
        {
            _timeType = timeType;
            return this;
        }

        public ISpecificIndexesBuilder Attributes(Dictionary<string, object> attributes)
        {
            _attributes = attributes;
            return this;
        }

        public SpecificIndexes Build(string indexId)
        {
            if (string.IsNullOrEmpty(indexId))
            {
                throw new InvalidOperationException("indexId must be set.");
            }
            return new SpecificIndexes
            {
                IndexId = indexId,
                TimeType = _timeType,
                TimeStamp = _timeStamp,
                Attribute = _attributes,
            };
        }
    }

    /// <summary>
    /// Produces paging info only when both the page size and the start page were set.
    /// </summary>
    internal class SpecificPageInfoBuilder : ISpecificPageInfoBuilder
    {
        //页面大小
        private string _pageSize = null;

        //开始页面
        private string _pageBegin = null;

        public ISpecificPageInfoBuilder PageSize(int pageSize)
        {
            // The int is kept as text, so 50 becomes "50". That text is never empty, so calling
            // the setter is what makes the value count as set.
            _pageSize = pageSize.ToString();
            return this;
        }

        public ISpecificPageInfoBuilder PageBegin(int pageBegin)
        {
            _pageBegin = pageBegin.ToString();
            return this;
        }

        public SpecificPageInfo Build()
        {
            // If either value is missing, Build returns null instead of throwing, so callers must
            // handle a null page info.
            if (!string.IsNullOrEmpty(_pageSize) && !string.IsNullOrEmpty(_pageBegin))
            {
                return new SpecificPageInfo
                {
                    PageSize = _pageSize,
                    PageBegin = _pageBegin
                };
            }

            return null;
        }
    }

    internal class SpecificSortBuilder : ISpecificSortBuilder
    {
        /// <summary>
        /// Null until the first AddSpecificSort call, so Build returns null when no sort was added.
        /// Otherwise the entries keep their call order.
        /// </summary>
        private List<SpecificSort> _specificSorts;

        public ISpecificSortBuilder AddSpecificSort(int idx, string type)
        {
            if (_specificSorts == null)
            {
                _specificSorts = new List<SpecificSort>();
            }

            _specificSorts.Add(new SpecificSort
            {
                Idx = idx,
                Type = type
            });

            return this;
        }

        public List<SpecificSort> Build()
        {
            // The list itself is returned, not a copy, so later AddSpecificSort calls change it.
            return _specificSorts;
        }
    }

    internal class SpecificFiltersBuilder : ISpecificFiltersBuilder
    {
        /// <summary>
        /// Holds a single operator, and a second SpecificOperator call replaces the first.
        /// </summary>
        private SpecificOperator _operator { get; set; } = null;

        public ISpecificFiltersBuilder SpecificOperator(string symbol, object value)
        {
            _operator = new SpecificOperator
            {
                Value = value,
                Symbol = symbol
            };

            return this;
        }

        /// <summary>
        /// The caller supplies the index subscript. Operator is null if SpecificOperator was never
        /// called.
        /// </summary>
        public SpecificFilters Build(int indexSubscript)
        {
            return new SpecificFilters
            {
                IndexSubscript = indexSubscript,
                Operator = _operator
            };
        }
    }

    /// <summary>
    /// Collects three groups of code filters (include, exclude and intersection), each a list of
    /// entries made of a type plus values.
    /// </summary>
    internal class SpecificCodeSelectorsBuilder : ISpecificCodeSelectorsBuilder
    {
        /// <summary>
        /// Each list is created on first use and left null otherwise, so unused groups are null in
        /// Build's result.
        /// </summary>
        private List<SpecificCodeFilter> _include;
        private List<SpecificCodeFilter> _exclude;
        private List<SpecificCodeFilter> _intersection;

        public ISpecificCodeSelectorsBuilder IncludeCodes(string codeType, List<string> codes)
        {
            if (_include == null)
            {
                _include = new List<SpecificCodeFilter>();
            }

            // Every call appends a new entry, even for a type already present, and entries are not
            // merged.
            _include.Add(new SpecificCodeFilter
            {
                Type = codeType,
                Values = codes
            });

            return this;
        }

        public ISpecificCodeSelectorsBuilder ExcludeCodes(string codeType, List<string> codes)
        {
            if (_exclude == null)
            {
                _exclude = new List<SpecificCodeFilter>();
            }

            _exclude.Add(new SpecificCodeFilter
            {
                Type = codeType,
                Values = codes
            });

            return this;
        }

        public ISpecificCodeSelectorsBuilder IntersectionCodes(string codeType, List<string> codes)
        {
            if (_intersection == null)
            {
                _intersection = new List<SpecificCodeFilter>();
            }

            _intersection.Add(new SpecificCodeFilter
            {
                Type = codeType,
                Values = codes
            });

            return this;
        }

        #region 证券扩展

        public ISpecificCodeSelectorsBuilder IncludeCodes(List<Security> codes)
        {
            if (_include == null)
            {
                _include = new List<SpecificCodeFilter>();
            }

            // Securities are turned into "market:code" strings under the type "stock_code". No
            // IsNullOrBad filtering happens here, and codes must not be null because Select throws
            // on a null source.
            _include.Add(new SpecificCodeFilter
            {
                Type = "stock_code",
                Values = new List<string>(codes.Select(it => $"{it.Market.OldIdOrNewMarket}:{it.Code}"))
            });

            return this;
        }

        public ISpecificCodeSelectorsBuilder ExcludeCodes(List<Security> codes)
        {
            if (_exclude == null)
            {
                _exclude = new List<SpecificCodeFilter>();
            }

            _exclude.Add(new SpecificCodeFilter
            {
                Type = "stock_code",
                Values = new List<string>(codes.Select(it => $"{it.Market.OldIdOrNewMarket}:{it.Code}"))
            });

            return this;
        }

        public ISpecificCodeSelectorsBuilder IntersectionCodes(List<Security> codes)
        {
            if (_intersection == null)
            {
                _intersection = new List<SpecificCodeFilter>();
            }

            _intersection.Add(new SpecificCodeFilter
            {
                Type = "stock_code",
                Values = new List<string>(codes.Select(it => $"{it.Market.OldIdOrNewMarket}:{it.Code}"))
            });

            return this;
        }
        #endregion

        public SpecificCodeSelectors Build()
        {
            // The lists are passed by reference, so later calls on this builder change a result
            // that was already built.
            return new SpecificCodeSelectors
            {
                Include = _include,
                Exclude = _exclude,
                Intersection = _intersection
            };
        }

        public ISpecificCodeSelectorsBuilder IncludeBlock(Block block)
        {
            // The block id is written in uppercase hex (an id of 255 becomes "FF") under the type
            // "block_code" in the include group.
            return IncludeCodes("block_code", new List<string>() { block.id.ToString("X") });
        }

        public ISpecificCodeSelectorsBuilder IncludeBlockCode(Security blockCode)
        {
            // Adds a single "market:code" entry under the type "hq_block_code" to the include
            // group.
            return IncludeCodes("hq_block_code", new List<string>() { $"{blockCode.Market.OldIdOrNewMarket}:{blockCode.Code}" });
        }
    }
}
