/*
 * Pairs a quote field with a period as a serializable sub-object. Equality is by value and
 * includes the runtime class, so subclasses never equal a base instance. The public constructor
 * also registers each new instance in a shared cache keyed by field ID and period name, so a later
 * pair with the same key replaces the earlier entry. Cloning does not register the copy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using App.Text;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Helper;
using Weldalio.Serialization.Property;

#nullable enable

#pragma warning disable

namespace App.Dispatchers;

[ProtocolJsonGMSSub]
internal class FieldPeriod : ISerializer, IEquatable<FieldPeriod> {
	[ProtocolFieldsV4("data_field", "")]
	public QuoteField Field { get; set; }

	[ProtocolPeriodV4("time_period")]
	public Period Period { get; set; }

	protected virtual Type ClassType => typeof(FieldPeriod);

	public FieldPeriod(QuoteField field, Period period) {
		this.Field = field;
		this.Period = period;
		// Registration happens on every public construction; the cache key is formatted from the
		// field's FieldID and the period's global name.
		global::Snapshots.FieldSelector.PeriodCache[string.Format(StringTable.Text56(), field.FieldID, PeriodHelper.GetGlobalName(period))] = this;
	}

	public override string ToString() {
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(StringTable.Text57());
		stringBuilder.Append(StringTable.Text58());
		// A space before the closing brace is added only when AppendContents reports it wrote
		// something; here it always returns true, but an override may return false.
		if (this.AppendContents(stringBuilder))
			stringBuilder.Append(' ');
		stringBuilder.Append('}');
		return stringBuilder.ToString();
	}

	protected virtual bool AppendContents(StringBuilder builder) {
		// Throws InsufficientExecutionStackException when the stack is nearly exhausted instead of
		// overflowing during nested formatting.
		RuntimeHelpers.EnsureSufficientExecutionStack();
		builder.Append(StringTable.Text59());
		builder.Append(this.Field);
		builder.Append(StringTable.Text60());
		builder.Append(this.Period);
		return true;
	}

	public static bool operator !=(FieldPeriod? left, FieldPeriod? right)
		=> !(left == right);

	public static bool operator ==(FieldPeriod? left, FieldPeriod? right)
		=> ReferenceEquals(left, right) || (left is not null && left.Equals(right));

	/// <summary>
	/// Folds ClassType, then Field, then Period in that order, matching the three parts that Equals
	/// compares.
	/// </summary>
	public override int GetHashCode()
		=> ((EqualityComparer<Type>.Default.GetHashCode(this.ClassType) * -1521134295 + EqualityComparer<QuoteField>.Default.GetHashCode(this.Field)) * -1521134295 + EqualityComparer<Period>.Default.GetHashCode(this.Period));

	public override bool Equals(object? obj)
		=> Equals(obj as FieldPeriod);

	/// <summary>
	/// Comparing ClassType first keeps equality symmetric between this class and any subclass that
	/// overrides ClassType.
	/// </summary>
	public virtual bool Equals(FieldPeriod? other)
		=> ReferenceEquals(this, other) || (other is not null && this.ClassType == other.ClassType && EqualityComparer<QuoteField>.Default.Equals(this.Field, other.Field) && EqualityComparer<Period>.Default.Equals(this.Period, other.Period));

	public virtual FieldPeriod Clone()
		=> new FieldPeriod(this);

	/// <summary>
	/// Copies both values directly and skips the PeriodCache registration done by the public
	/// constructor.
	/// </summary>
	protected FieldPeriod(FieldPeriod original) {
		this.Field = original.Field;
		this.Period = original.Period;
	}
}
