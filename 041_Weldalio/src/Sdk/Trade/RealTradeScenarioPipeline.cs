/*
 * Collects trade points from realtime order snapshots, cache fills, file records and record icons,
 * then merges them into one ordered list of candle detail rows. The first three Add methods write
 * to the candle bucket and use CandleTradePointDuplicateRule to drop or replace duplicates.
 * AddRecordIcon writes to a separate record list. DisplayRows reads both lists without changing
 * them. It folds each record into a copy of the bucket unless existing rows cover it, expands the
 * items into detail rows, and passes them to CandleTradeDetailDisplayRule for final sorting and
 * de-duplication.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.Trade
{
    internal sealed class RealTradeScenarioPipeline
    {
        /// <summary>
        /// Rows from snapshots, cache fills and file records, kept in insertion order until
        /// DisplayRows sorts them by time.
        /// </summary>
        private readonly List<Item> _candleBucket = new List<Item>();
        /// <summary>
        /// Record icon items, at most one per icon id, code, market and date.
        /// </summary>
        private readonly List<Item> _recordItems = new List<Item>();

        public sealed class Item
        {
            public string Code { get; set; }

            public int Market { get; set; }

            /// <summary>
            /// The calendar date of Time, used by record replacement and the equivalence checks.
            /// </summary>
            public DateTime Date => Time.Date;

            public string Contract { get; set; }

            public long DealNumber { get; set; }

            public DateTime Time { get; set; }

            public bool IsBuy { get; set; }

            public double Price { get; set; }

            public double Amount { get; set; }

            public string IconId { get; set; }

            public string Id { get; set; }

            public bool IsRecord { get; set; }

            public List<CandleDetailInput> Details { get; set; }
        }

        /// <summary>
        /// With a contract, an earlier push snapshot of the same order is replaced, while a
        /// non-push row of that order blocks the new item. Without a contract, a SureSame match in
        /// either list blocks it.
        /// </summary>
        public void AddRealtimeOrderSnapshot(Item item)
        {
            if (!string.IsNullOrWhiteSpace(item.Contract))
            {
                // Removal runs first, so the test below sees only non-push rows, and a repeated
                // push for one contract replaces the earlier one instead of stacking.
                _candleBucket.RemoveAll(existing => CandleTradePointDuplicateRule.IsSameOrderSnapshotRow(ToIdentity(existing), ToIdentity(item)));
                if (_candleBucket.Any(existing => CandleTradePointDuplicateRule.IsSameOrderDetailRow(ToIdentity(existing), ToIdentity(item))))
                {
                    return;
                }
            }
            else if (_candleBucket.Concat(_recordItems).Any(existing => CandleTradePointDuplicateRule.Classify(ToIdentity(existing), ToIdentity(item)) == TradePointDuplicateConfidence.SureSame))
            {
                return;
            }

            _candleBucket.Add(item);
        }

        /// <summary>
        /// A fill whose deal number equals an existing row's is ignored. Otherwise, push snapshots
        /// of the same order are removed before the fill is added.
        /// </summary>
        public void AddCacheFill(Item item)
        {
            if (_candleBucket.Any(existing => CandleTradePointDuplicateRule.Classify(ToIdentity(existing), ToIdentity(item)) == TradePointDuplicateConfidence.SureSame))
            {
                return;
            }

            _candleBucket.RemoveAll(existing => CandleTradePointDuplicateRule.IsOrderSnapshotForCacheFill(ToIdentity(existing), ToIdentity(item)));
            _candleBucket.Add(item);
        }

        /// <summary>
        /// File records are checked only against the bucket and only for SureSame, which needs
        /// equal deal numbers on both sides.
        /// </summary>
        public void AddFileRecord(Item item)
        {
            if (_candleBucket.Any(existing => CandleTradePointDuplicateRule.Classify(ToIdentity(existing), ToIdentity(item)) == TradePointDuplicateConfidence.SureSame))
            {
                return;
            }

            _candleBucket.Add(item);
        }

        public void AddRecordIcon(Item item)
        {
            // IconId is compared with ==, so two null icon ids also count as a match.
            _recordItems.RemoveAll(existing => existing.IconId == item.IconId
                && existing.Code == item.Code
                && existing.Market == item.Market
                && existing.Date == item.Date);
            _recordItems.Add(item);
        }

        public List<CandleDetailInput> DisplayRows()
        {
            // Works on a copy, so records merged here never enter the bucket and each call starts
            // from the bucket again.
            var mergedItems = _candleBucket.ToList();
            foreach (var record in _recordItems)
            {
                // Rebuilt on each pass, so a record added on an earlier pass can cover later
                // records.
                var mergedIdentities = mergedItems.Select(ToIdentity).ToList();
                // 文件同步 record 是成交量汇总（无 dealNumber）。当同一合约的
                // 推送成交或缓存补齐已足以构成该合约的等价成交视图时，
                // record 只是它们的副本，应直接吞掉，不再加入合并结果。
                // 历史缓存场景（record.Amount 等于同合约、同代码、同日期的所有 cache 行之和）
                // 会按 ContractNumber 聚合并吞掉 record。
                if (record.IsRecord && CollectRecordContractCandidates(record).Any(contract =>
                    CandleTradePointDuplicateRule.IsRecordAggregateCoveredByNumberedFills(ToRecordIdentity(record, contract), mergedIdentities)
                    || CandleTradePointDuplicateRule.IsRecordAggregateCoveredByPushSnapshot(ToRecordIdentity(record, contract), mergedIdentities)))
                {
                    continue;
                }

                // An item counts as detailed when it has details and is either not a record or has
                // a positive deal number. Any merged row with the same code, date and non-blank
                // contract hides a detailed item. Other items need a LikelySame or SureSame match.
                var recordDetails = record.Details != null && record.Details.Count > 0 && (!record.IsRecord || record.DealNumber > 0);
                var hasEquivalent = recordDetails
                    ? mergedItems.Any(existing =>
                        existing.Code == record.Code
                        && existing.Date == record.Date
                        && !string.IsNullOrWhiteSpace(existing.Contract)
                        && existing.Contract == record.Contract)
                    : mergedItems.Any(existing =>
                        existing.Code == record.Code
                        && existing.Date == record.Date
                        && CandleTradePointDuplicateRule.Classify(ToIdentity(existing), ToIdentity(record)) != TradePointDuplicateConfidence.NotSame);
                if (hasEquivalent)
                {
                    continue;
                }

                mergedItems.Add(record);
            }

            var details = new List<CandleDetailInput>();
            foreach (var item in mergedItems.OrderBy(item => item.Time))
            {
                if (item.Details != null && item.Details.Count > 0)
                {
                    // Detail rows without a deal number take the item's positive deal number
                    // through a new object, leaving the item's own detail objects unchanged.
                    details.AddRange(item.Details.Select(detail => detail.DealNumber <= 0 && item.DealNumber > 0
                        ? new CandleDetailInput
                        {
                            Time = detail.Time,
                            IsBuy = detail.IsBuy,
                            DealPrice = detail.DealPrice,
                            DealVolume = detail.DealVolume,
                            DealNumber = item.DealNumber,
                            ContractNumber = detail.ContractNumber,
                            Status = detail.Status
                        }
                        : detail));
                    continue;
                }

                // An item without details becomes one row, with Status left null.
                details.Add(new CandleDetailInput
                {
                    Time = item.Time.ToString("yyyy-MM-dd HH:mm:ss"),
                    IsBuy = item.IsBuy,
                    DealPrice = item.Price,
                    DealVolume = item.Amount,
                    DealNumber = item.DealNumber,
                    ContractNumber = item.Contract
                });
            }

            return CandleTradeDetailDisplayRule.BuildRows(details);
        }

        /// <summary>
        /// A deal number of zero or less maps to an empty string, so such items never reach the
        /// deal-number branch of Classify. A null Id becomes an empty string.
        /// </summary>
        private static TradePointIdentity ToIdentity(Item item)
        {
            return new TradePointIdentity
            {
                Id = item.Id ?? string.Empty,
                IsRecord = item.IsRecord,
                Code = item.Code,
                Market = item.Market,
                TradeTime = item.Time,
                DealNumber = item.DealNumber > 0 ? item.DealNumber.ToString() : string.Empty,
                ContractNumber = item.Contract,
                Price = item.Price,
                Amount = item.Amount
            };
        }

        /// <summary>
        /// Copies the record's identity with a chosen contract, so coverage can be tested once for
        /// each candidate contract.
        /// </summary>
        private static TradePointIdentity ToRecordIdentity(Item record, string contract)
        {
            var identity = ToIdentity(record);
            identity.IsRecord = true;
            identity.ContractNumber = contract;
            return identity;
        }

        /// <summary>
        /// Candidates are the record's own contract plus each detail's contract, or the detail's
        /// deal number as text when its contract is blank. The set drops duplicates.
        /// </summary>
        private static IEnumerable<string> CollectRecordContractCandidates(Item record)
        {
            var candidates = new HashSet<string>(StringComparer.Ordinal);
            if (!string.IsNullOrWhiteSpace(record.Contract))
            {
                candidates.Add(record.Contract);
            }

            if (record.Details != null)
            {
                foreach (var detail in record.Details)
                {
                    if (detail == null)
                    {
                        continue;
                    }

                    if (!string.IsNullOrWhiteSpace(detail.ContractNumber))
                    {
                        candidates.Add(detail.ContractNumber);
                    }
                    else if (detail.DealNumber > 0)
                    {
                        candidates.Add(detail.DealNumber.ToString());
                    }
                }
            }

            return candidates;
        }
    }
}
