/*
 * Builds trend quote parameters for one security. Each overload sets the security through
 * SetSecurity, then assigns the fields and a TimeRange. The range is either built on today with
 * the shared ParamFactory builder or passed in by the caller.
 */
using System;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;

namespace Api.Quotes.OrdersLevel;

internal class TrendQuoteParameterFactory : ITrendParameterFactory
{
    #region IParamsFactory Members

    public ITrendQuotePamameters Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime beginTime, DateTime endTime)
    {
        var param = new TrendQuoteParameters();
        param.SetSecurity(security);
        param.Fields = fields;
        var timeRange = ParamFactory.Builders.CreateTimeRange().From(beginTime).To(endTime).OnToday().Build();
        param.TimeRange = timeRange;
        return param;
    }

    public ITrendQuotePamameters Create(Security security, IReadOnlyCollection<QuoteField> fields)
    {
        var param = new TrendQuoteParameters();
        param.SetSecurity(security);
        param.Fields = fields;
        // With no times given, the range covers today from earliest to latest.
        param.TimeRange = ParamFactory.Builders.CreateTimeRange().FromEarliest().ToLatest().OnToday().Build();
        return param;
    }

    public ITrendQuotePamameters Create(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
    {
        var param = new TrendQuoteParameters();
        param.SetSecurity(security);
        param.Fields = fields;
        // The caller's range is stored as given, with no OnToday applied.
        param.TimeRange = timeRange;
        return param;
    }

    #endregion
}
