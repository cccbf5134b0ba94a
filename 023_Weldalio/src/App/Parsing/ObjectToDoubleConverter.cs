/*
 * Converts any object to a double, returning NaN for null and otherwise using the ValueAsDouble
 * extension method.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;

namespace App.Parsing
{
    class ObjectToDoubleConverter : IDataCovertProvider
    {
        public double ObjectConvertToDouble(object value)
        {
            if (value == null)
            {
                return Double.NaN;
            }
            return value.ValueAsDouble();
        }
    }
}
