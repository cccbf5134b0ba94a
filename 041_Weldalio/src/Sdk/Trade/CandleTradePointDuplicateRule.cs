/*
 * Decides whether two trade points describe the same trade or the same order, and whether a
 * summarising file record is already covered by rows in a bucket. Every check works on
 * TradePointIdentity values. Classify grades a pair as NotSame, LikelySame or SureSame, and two
 * boolean helpers wrap it. Order-level matching goes through IsSameOrder, split on whether the
 * existing row's Id has the "trade_push_" prefix, so the snapshot test and the detail test never
 * both accept the same existing row. AbsorbOrderSnapshots replaces snapshot rows with incoming
 * cache rows.
 */
using System;
using System.Linq;

namespace Weldalio.Sdk.Trade
{
    /// <summary>
    /// A flattened identity of a trade point, used by every comparison here. DealNumber is text, so
    /// an empty or whitespace value means there is no deal number.
    /// </summary>
    public struct TradePointIdentity
    {
        public string Code { get; set; }

        public int Market { get; set; }

        public DateTime TradeTime { get; set; }

        public string DealNumber { get; set; }

        public string Id { get; set; }

        public bool IsRecord { get; set; }

        public string ContractNumber { get; set; }

        public double Price { get; set; }

        public double Amount { get; set; }

        public long Operate { get; set; }
    }

    internal static class CandleTradePointDuplicateRule
    {
        /// <summary>
        /// Grades a pair in three stages. First comes a gate on code, market and calendar date.
        /// Next, deal numbers decide on their own when both sides have one. Otherwise the contract,
        /// minute, Operate, price and amount must all match to give LikelySame.
        /// </summary>
        public static TradePointDuplicateConfidence Classify(TradePointIdentity left, TradePointIdentity right)
        {
            // An empty code on either side fails, so two rows without a code are never the same.
            // Time of day is ignored at this stage.
            if (string.IsNullOrEmpty(left.Code)
                || string.IsNullOrEmpty(right.Code)
                || !string.Equals(left.Code, right.Code, StringComparison.Ordinal)
                || left.Market != right.Market
                || left.TradeTime.Date != right.TradeTime.Date)
            {
                return TradePointDuplicateConfidence.NotSame;
            }

            // When both sides carry deal numbers the answer is final, whatever the contract or
            // price. If only one side has one, the pair falls through to the contract test.
            if (!string.IsNullOrWhiteSpace(left.DealNumber) && !string.IsNullOrWhiteSpace(right.DealNumber))
            {
                return string.Equals(left.DealNumber, right.DealNumber, StringComparison.Ordinal)
                    ? TradePointDuplicateConfidence.SureSame
                    : TradePointDuplicateConfidence.NotSame;
            }

            // Only left's contract is checked for blank. A null contract on the right then fails
            // the ordinal comparison, because a non-blank string never equals null.
            if (string.IsNullOrWhiteSpace(left.ContractNumber)
                || !string.Equals(left.ContractNumber, right.ContractNumber, StringComparison.Ordinal))
            {
                return TradePointDuplicateConfidence.NotSame;
            }

            // Price and amount use exact double equality. Minute ticks truncate, so 09:30:00 and
            // 09:30:59 match but 09:30:59 and 09:31:00 do not.
            return ToMinuteTicks(left.TradeTime) == ToMinuteTicks(right.TradeTime)
                && left.Operate == right.Operate
                && left.Price == right.Price
                && left.Amount == right.Amount
                ? TradePointDuplicateConfidence.LikelySame
                : TradePointDuplicateConfidence.NotSame;
        }

        /// <summary>
        /// True only for a deal-number match. IsSame below also accepts LikelySame.
        /// </summary>
        public static bool IsSureSame(TradePointIdentity left, TradePointIdentity right)
        {
            return Classify(left, right) == TradePointDuplicateConfidence.SureSame;
        }

        public static bool IsSame(TradePointIdentity left, TradePointIdentity right)
        {
            return Classify(left, right) != TradePointDuplicateConfidence.NotSame;
        }

        // 订单快照和成交缓存代表同一笔委托：合约号一致即可，
        // 不要求分钟级时间或价量完全一致。
        public static bool IsOrderSnapshotForCacheFill(TradePointIdentity snapshot, TradePointIdentity cacheFill)
        {
            return IsSameOrderSnapshotRow(snapshot, cacheFill);
        }

        // 订单推送快照需要按“同一笔订单”合并：只要合约号一致，
        // 就不再过度依赖委托时间+价格量逐项对齐。
        // Weldalio 委托推送里 entrust_no/contract_no 都是累计委托号，所以这里必须同时
        // 依赖股票代码、市场和合约号；仅靠合约号会把同一交易日后续不同股票误判为“同一单”。
        // 历史缓存/默认 fixture 这类仅靠成交序号匹配本地推送的行必须继续保留，否则
        // 推送“成交=0”的委托态会把后续成交量错误地吞掉（参考 IsOrderSnapshotForCacheFill 的调用方）。
        public static bool IsSameOrderSnapshotRow(TradePointIdentity existing, TradePointIdentity pushed)
        {
            // 严格限定：仅当 existing.Id 显式标记为订单推送行时才允许"合约号相同即合并"。
            // 这样不会误吃掉历史缓存行或默认 fixture 行。
            return !string.IsNullOrEmpty(existing.Id)
                && existing.Id.StartsWith("trade_push_", StringComparison.Ordinal)
                && IsSameOrder(existing, pushed);
        }

        // 普通订单/成交行按“同一合约、同一交易日”即视为同一笔委托。
        // 后端对相同价格多次成交会推送不同合约号，这种情况下仍按合约号区分，
        // 相邻两笔同价同量不会被吃掉。
        public static bool IsSameOrderDetailRow(TradePointIdentity existing, TradePointIdentity pushed)
        {
            // Mirror of IsSameOrderSnapshotRow. It applies only when the existing row is not a
            // push row, including when its Id is null or empty.
            return (string.IsNullOrEmpty(existing.Id) || !existing.Id.StartsWith("trade_push_", StringComparison.Ordinal))
                && IsSameOrder(existing, pushed);
        }

        /// <summary>
        /// Both contracts must be non-blank, and code, market, contract and calendar date must
        /// match. Time of day, price, amount and side are ignored.
        /// </summary>
        private static bool IsSameOrder(TradePointIdentity left, TradePointIdentity right)
        {
            return !string.IsNullOrWhiteSpace(left.ContractNumber)
                && !string.IsNullOrWhiteSpace(right.ContractNumber)
                && string.Equals(left.Code, right.Code, StringComparison.Ordinal)
                && left.Market == right.Market
                && string.Equals(left.ContractNumber, right.ContractNumber, StringComparison.Ordinal)
                && left.TradeTime.Date == right.TradeTime.Date;
        }

        // 文件同步（record）行会以成交汇总形式出现，没有成交号。这一方法判定 record 是否被已有的
        // 订单推送快照覆盖：同代码、同市场、同合约、同自然日的推送快照恰好一行，
        // 且其成交量与 record.Amount 一致（≤|1e-6|）。
        // 判定为"已覆盖"时调用方可以安全丢弃 record，避免同一成交被累加两次。
        public static bool IsRecordAggregateCoveredByPushSnapshot(TradePointIdentity record, System.Collections.Generic.IEnumerable<TradePointIdentity> bucketRows)
        {
            // 严格门禁：record 须明确是“无编号成交历史汇总”（DealNumber 为空、Contract 非空、Amount 为正）。
            // 如果 record 显式带了 dealNumber 或没有合约号，说明它携带了独特成交信息，不应被丢弃。
            if (!record.IsRecord
                || !string.IsNullOrWhiteSpace(record.DealNumber)
                || string.IsNullOrWhiteSpace(record.Code)
                || string.IsNullOrWhiteSpace(record.ContractNumber)
                || record.Amount <= 0
                || double.IsNaN(record.Amount)
                || double.IsInfinity(record.Amount))
            {
                return false;
            }

            // A null bucket counts as empty. Candidates are push-prefixed rows with a positive,
            // finite amount, whether or not they carry a deal number.
            var matching = (bucketRows ?? Enumerable.Empty<TradePointIdentity>())
                .Where(row => row.Id != null
                              && row.Id.StartsWith("trade_push_", StringComparison.Ordinal)
                              && string.Equals(row.Code, record.Code, StringComparison.Ordinal)
                              && row.Market == record.Market
                              && string.Equals(row.ContractNumber, record.ContractNumber, StringComparison.Ordinal)
                              && row.TradeTime.Date == record.TradeTime.Date
                              && row.Amount > 0
                              && !double.IsNaN(row.Amount)
                              && !double.IsInfinity(row.Amount))
                .ToList();

            // 只有当该合约在当前桶中恰好有一行推送快照时才判定 record 已覆盖。
            if (matching.Count != 1)
            {
                return false;
            }

            // Example: a record of 300 is covered by a single push row of 300.0000005. Two push
            // rows of 100 and 200 fail the count test above.
            const double epsilon = 1e-6;
            return Math.Abs(record.Amount - matching[0].Amount) <= epsilon;
        }

        // 文件同步（record）聚合行：当同一 (code, market, contract, date) 下的推送成交或缓存补齐
        // 已足以构成该合约的等价成交视图时，record 的 amount 等于这些成交量之和。
        // 该方法判定：record 是"无编号成交历史汇总"（成交号为空、Contract 非空、Amount > 0），
        // 且 bucket 中存在"带非空成交号且带非空合约号且同合约同代码"的行，并且这些行的 Amount
        // 求和 / 单行 Amount 与 record.Amount 一致（≤|1e-6|）。
        //
        // 单行 fallback：推送快照后端可能对同一合约按价量逐档推送、多行成交记录（连续撮合场景），
        // record 等于这些 push 行数量之和；当本合约只有 1 行带成交号的记录时，
        // 它就是该合约的 distinct coverage，record.Amount == 该行 Amount 即可吞掉 record。
        public static bool IsRecordAggregateCoveredByNumberedFills(TradePointIdentity record, System.Collections.Generic.IEnumerable<TradePointIdentity> bucketRows)
        {
            // The NaN check is needed because NaN passes the <= 0 test. The gate matches
            // IsRecordAggregateCoveredByPushSnapshot.
            if (!record.IsRecord
                || !string.IsNullOrWhiteSpace(record.DealNumber)
                || string.IsNullOrWhiteSpace(record.Code)
                || string.IsNullOrWhiteSpace(record.ContractNumber)
                || record.Amount <= 0
                || double.IsNaN(record.Amount)
                || double.IsInfinity(record.Amount))
            {
                return false;
            }

            // The Id prefix is ignored here, so any row with a non-blank deal number counts, push
            // rows included.
            var matching = (bucketRows ?? Enumerable.Empty<TradePointIdentity>())
                .Where(fill => !string.IsNullOrWhiteSpace(fill.DealNumber)
                              && !string.IsNullOrWhiteSpace(fill.ContractNumber)
                              && string.Equals(fill.Code, record.Code, StringComparison.Ordinal)
                              && fill.Market == record.Market
                              && string.Equals(fill.ContractNumber, record.ContractNumber, StringComparison.Ordinal)
                              && fill.TradeTime.Date == record.TradeTime.Date
                              && fill.Amount > 0
                              && !double.IsNaN(fill.Amount)
                              && !double.IsInfinity(fill.Amount))
                .ToList();
            if (matching.Count == 0)
            {
                return false;
            }

            const double epsilon = 1e-6;
            // Example: fills of 100 and 200 cover a record of 300. A sum of finite positives can
            // still overflow to infinity, which the check below rejects.
            double sumAmounts = matching.Sum(fill => fill.Amount);
            if (!double.IsNaN(sumAmounts) && !double.IsInfinity(sumAmounts) && Math.Abs(record.Amount - sumAmounts) <= epsilon)
            {
                return true;
            }

            return matching.Count == 1 && System.Math.Abs(record.Amount - matching[0].Amount) <= epsilon;
        }

        // 当同一桶内同时含订单推送快照 (Id 以 "trade_push_" 为前缀) 与本次推送的缓存行时，
        // 前者只是订单快照，应该被后者吸收掉。
        //
        // “incomingCacheRows” 只包含本次刚推送的成交缓存行，未经本轮变更的历史缓存行
        // 不会进入吸收列表，以免把已经过时的快照也合并掉。
        public static System.Collections.Generic.List<TradePointIdentity> AbsorbOrderSnapshots(
            System.Collections.Generic.IEnumerable<TradePointIdentity> bucketRows,
            System.Collections.Generic.IEnumerable<TradePointIdentity> incomingCacheRows)
        {
            // Null inputs become empty lists, and the bucket is copied, so the caller's sequence
            // is left unchanged.
            var bucketList = bucketRows == null ? new System.Collections.Generic.List<TradePointIdentity>() : bucketRows.ToList();
            var incoming = incomingCacheRows == null ? new System.Collections.Generic.List<TradePointIdentity>() : incomingCacheRows.ToList();

            // A bucket row is removed when any incoming row matches it through
            // IsOrderSnapshotForCacheFill. That test only removes push-prefixed rows with the same
            // code, market, contract and date.
            bucketList.RemoveAll(snapshot => incoming.Any(fill => IsOrderSnapshotForCacheFill(snapshot, fill)));

            // Incoming rows are appended without their own duplicate check, so the result lists
            // the surviving bucket rows first, then the incoming rows.
            bucketList.AddRange(incoming);
            return bucketList;
        }

        /// <summary>
        /// Counts whole minutes by integer division, so seconds and sub-second parts are dropped.
        /// </summary>
        private static long ToMinuteTicks(DateTime time)
        {
            return time.Ticks / TimeSpan.TicksPerMinute;
        }
    }
}
