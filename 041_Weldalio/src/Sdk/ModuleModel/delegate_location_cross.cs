/*
 * Callback taking a single DateTime, the type IDatetimeAxisLocation accepts.
 */
using System;
namespace Weldalio.Sdk.ModuleModel
{

	public delegate void delegate_location_cross(DateTime time);
}
