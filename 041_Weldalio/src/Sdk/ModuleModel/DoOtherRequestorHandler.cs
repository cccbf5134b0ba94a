/*
 * Handler receiving the fields to request and a redraw callback taking dates, per-date field
 * values and a DateTime.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using System;
using System.Collections.Generic;
namespace Weldalio.Sdk.ModuleModel
{
	public delegate void DoOtherRequestorHandler(List<Field> request_fields, Action<List<DateTime>, SortedDictionary<DateTime, Dictionary<Field, FieldValue>>, DateTime> reDraw1);
}
