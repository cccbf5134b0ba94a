/*
 * Parameters of a sorted quote request named "sort": which securities or block to rank, by which
 * field and direction, and which slice to return through SortBegin and SortCount. Extra
 * sub-serializers can be attached through Appends.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

#nullable enable

#pragma warning disable

namespace App.Dispatchers;

[Protocol("V4")]
[ProtocolJsonGMSReq("sort")]
internal class SortQuoteRequest : ISortQuoteParmeters {
	[ProtocolNormalV4("trade_class", "req")]
	public string? TradeClass { get; set; }

	[ProtocolCodeListV4("code_list")]
	public IReadOnlyCollection<Security>? Securities { get; set; }

	[ProtocolFieldsV4("sort_field")]
	public QuoteField? SortField { get; set; }

	[ProtocolSortDirectAttribute("sort_direct", "req")]
	public SortOrder SortDirect { get; set; }

	[ProtocolNormalNumberV4("sort_begin", "req")]
	public int SortBegin { get; set; }

	[ProtocolNormalNumberV4("sort_count", "req")]
	public int SortCount { get; set; }

	[ProtocolBlockV4("block_id", "req")]
	public Block BlockID { get; set; }

	/// <summary>
	/// Get-only and created per instance, so callers fill the existing range rather than replace
	/// it.
	/// </summary>
	public ISortRange Exclude { get; } = new global::Api.Quotes.OrdersLevel.SortRange();

	[ProtocolSubSerilizers("appends", "req")]
	public IList<ISerializer>? Appends { get; set; }

	/// <summary>
	/// Defaults to the global serialization language at construction.
	/// </summary>
	[ProtocolNormalV4("lang", "req")]
	public string Language { get; set; } = WeldalioSerialization.Language;

	/// <summary>
	/// Has no protocol attribute, unlike the other request values.
	/// </summary>
	public Security? LinkCode { get; set; }
}
