/*
 * Loads and saves the stock-warn state through IWarnFiles as JSON, covering rules, today's local
 * events with the default trigger mode, and read status for every message. LoadAsync turns files
 * into model objects, resolving stock codes through ISecurityLookup and converting rules and
 * events with LocalWarnMapper. Each save method does the reverse and rewrites its whole file. A
 * missing or blank file leaves the matching part of LocalWarnData at its default, while malformed
 * JSON throws from the serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.Storage.Dto;

namespace Weldalio.Sdk.StockWarn.Storage
{
	/// <summary>
	/// 本地监控存储的生产实现。
	/// 读写 alertlist.txt / alertresultlist.txt（JSON DTO）与 cloudwarnresultdatalist.json，做按股解析 + 日期截断。
	/// </summary>
	public sealed class LocalWarnStore : IWarnStore
	{
		/// <summary>
		/// Reads match property names case-insensitively; Serialize uses default options, so files
		/// are written with the DTO property names as declared.
		/// </summary>
		private static readonly JsonSerializerOptions ReadOpts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

		private readonly IWarnFiles _files;
		private readonly ISecurityLookup _resolver;
		private readonly LocalWarnMapper _mapper;
		private readonly IClock _clock;

		public LocalWarnStore(IWarnFiles files, ISecurityLookup resolver, IWarnText text, IClock clock)
		{
			_files = files;
			_resolver = resolver;
			_mapper = new LocalWarnMapper(text);
			_clock = clock;
		}

		public async Task<LocalWarnData> LoadAsync()
		{
			var data = new LocalWarnData();

			// 1) 规则 alertlist.txt：先批量解析股票 -> Security，丢弃无效（不抛异常）
			var warn = Deserialize<WarnJson>(_files.ReadRules());
			if (warn?.Data != null && warn.Data.Count > 0)
			{
				// Codes are collected without duplicates and resolved in one call. A rule is
				// skipped if its code is missing, unresolved or not a good Security.
				var codes = warn.Data.Select(d => d.DataInfo?.StockCode).Where(c => !string.IsNullOrEmpty(c)).Distinct().ToList();
				var map = await _resolver.ResolveCodesAsync(codes).ConfigureAwait(false);
				var rules = new List<WarnRule>();
				foreach (var d in warn.Data)
				{
					var code = d.DataInfo?.StockCode;
					if (!string.IsNullOrEmpty(code) && map.TryGetValue(code, out var sec) && Security.IsGood(sec))
						rules.Add(_mapper.ToRule(d, sec));
				}
				data.Rules = rules;
			}

			// 2) 结果 alertresultlist.txt：Del 为今天才有效，收本地消息，截断到今日
			var res = Deserialize<ResultJson>(_files.ReadResults());
			if (res != null)
			{
				// The default trigger mode is taken even when the events are stale; the Enabled
				// part of the parsed Mode is not used here.
				data.DefaultTriggerMode = ModeCodec.Parse(res.Mode).Mode;
				// If Del is missing, unparsable or not today, Events stays unset, so events from
				// an earlier day are dropped.
				if (res.Data != null && IsToday(res.Del))
					data.Events = res.Data.Select(d => _mapper.ToMessage(d, _resolver)).ToList();
			}

			// 3) 已读状态 cloudwarnresultdatalist.json（用户本地目录，无当日日期守卫）
			var rs = Deserialize<List<ReadStatusItem>>(_files.ReadReadStatus());
			if (rs != null && rs.Count > 0)
				data.ReadStatus = rs.Select(ToMessage).ToList();

			return data;
		}

		public Task SaveRulesAsync(IReadOnlyList<WarnRule> localRules)
		{
			// Only rules whose source is Local are written; the other rules in the list are not
			// persisted here.
			var warn = new WarnJson
			{
				Data = localRules.Where(r => r.Source == WarnSource.Local)
				                  .Select(_mapper.ToJsonData).ToList()
			};
			_files.WriteRules(Serialize(warn));
			return Task.CompletedTask;
		}

		public Task SaveEventsAsync(IReadOnlyList<WarnMessageItem> localEvents, int defaultTriggerMode)
		{
			var res = new ResultJson
			{
				Del = _clock.Now.Date.ToString(),
				Mode = ModeCodec.ToString(defaultTriggerMode, true),
				Data = localEvents.Where(m => !m.IsRemote).Select(_mapper.ToResultData).ToList()
			};
			_files.WriteResults(Serialize(res));
			return Task.CompletedTask;
		}

		public Task SaveReadStatusAsync(IReadOnlyList<WarnMessageItem> allMessages)
		{
			var list = allMessages.Select(m => new ReadStatusItem
			{
				MarketCode = m.MarketCode,
				Code = m.Code,
				IsCloudWarn = m.IsRemote,
				TouchTime = m.TouchTime,
				TouchText = m.TouchText,
				IsRead = m.IsRead,
				TouchId = m.TouchId,
				ResultType = m.ResultType
			}).ToList();
			_files.WriteReadStatus(Serialize(list));
			return Task.CompletedTask;
		}

		private WarnMessageItem ToMessage(ReadStatusItem r)
		{
			return new WarnMessageItem
			{
				Security = r.IsCloudWarn ? Security.BadSecurity : _resolver.FromMarketCode(r.MarketCode, r.Code),
				MarketCode = r.MarketCode,
				Code = r.Code,
				IsRemote = r.IsCloudWarn,
				TouchTime = r.TouchTime,
				TouchText = r.TouchText,
				IsRead = r.IsRead,
				TouchId = r.TouchId,
				ResultType = r.ResultType
			};
		}

		/// <summary>
		/// Both sides are truncated to Date, so a Del saved earlier today with a time part still
		/// counts as today.
		/// </summary>
		private bool IsToday(string del) => DateTime.TryParse(del, out var d) && d.Date == _clock.Now.Date;

		private static T Deserialize<T>(string s)
		{
			// Blank input yields null for reference types, which LoadAsync treats as no data.
			if (string.IsNullOrWhiteSpace(s)) return default;
			return JsonSerializer.Deserialize<T>(s, ReadOpts);
		}

		private static string Serialize<T>(T value) => JsonSerializer.Serialize(value);
	}
}
