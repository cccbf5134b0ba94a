/*
 * Loads a point-in-time snapshot of requested quote fields for a set of securities. Arguments are
 * validated, then each quote field is mapped to a data API field. The mapped fields go out in one
 * remote query through DataAccessor, stamped with the snapshot time and a source header. Returned
 * index positions are matched back to the requested fields by index id and attributes, and values
 * are converted by their declared type. Results are merged into per-security dictionaries that the
 * reply object is built around. Unmapped fields are filled with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;

namespace Snapshots;

internal static class SnapshotLoader
{
    /// <summary>
    /// Resolved from DataCenterService.Current on every access rather than cached, so each query
    /// uses whatever accessor is current at that moment.
    /// </summary>
    private static Weldalio.Core.Interfaces.Interface.DataAccess.IDataAccessor DataAccessor => 
        DataCenterService.Current.DataAccessor;

    internal static async Task<IHistorySnapshotReplyData> LoadHistorySnapshotAsync(
        IHistorySnapshotParameters parameters)
    {
        // A null or empty list throws before any query is made; the same check follows for fields.
        if (parameters.Securities == null || !parameters.Securities.Any())
        {
            throw new ArgumentException("Securities parameter is required and cannot be empty", StringTable.GetString773());
        }

        if (parameters.Fields == null || !parameters.Fields.Any())
        {
            throw new ArgumentException("Fields parameter is required and cannot be empty", StringTable.GetString775());
        }
        // Fields are split by whether they map to a data API field; only mapped ones are queried,
        // and codeFieldsMap records each mapping.
        var convertedFields = new List<QuoteField>();
        var unconvertedFields = new List<QuoteField>();
        var codeFieldsMap = new Dictionary<QuoteField, DataApiField>();

        foreach (var field in parameters.Fields)
        {
            var dataApiField = DataApiFieldMapper.MapToDataApiField(field);
            if (dataApiField != null)
            {
                convertedFields.Add(field);
                // Assigned by indexer, so a field listed twice overwrites its map entry, while
                // convertedFields keeps both copies.
                codeFieldsMap[field] = dataApiField;
            }
            else
            {
                unconvertedFields.Add(field);
            }
        }

        // Every requested security gets an entry up front, even if the query returns nothing for
        // it; repeated securities share one entry.
        var responseData = new Dictionary<Weldalio.Core.Security, IDictionary<QuoteField, object>>();
        foreach (var security in parameters.Securities)
        {
            responseData[security] = new Dictionary<QuoteField, object>();
        }

        var businessResponse = new SnapshotReplyData(responseData);

        if (convertedFields.Any())
        {
            // Several quote fields may map to the same data API field; Distinct sends each data
            // API field once.
            var distinctDataFields = codeFieldsMap.Values.Distinct().ToList();
            var telsatixResult = await QueryTelsatixData(
                parameters.Securities.ToList(),
                distinctDataFields,
                convertedFields,
                parameters.SnapshotDate,
                parameters.SourceId,
                businessResponse);

            // A null result means the remote call itself failed and the error code is already set
            // to Failure. This early return also skips the null-filling of unmapped fields below.
            if (telsatixResult == null)
            {
                return businessResponse;
            }

            foreach (var securityData in telsatixResult)
            {
                var security = securityData.Key;
                var fieldData = securityData.Value;

                foreach (var field in fieldData)
                {
                    // Values are written over any existing entry for the same field.
                    responseData[security][field.Key] = field.Value;
                }
            }
        }

        
        // Only unmapped fields get explicit nulls; a mapped field the service returned nothing for
        // stays absent from the dictionary.
        foreach (var security in parameters.Securities)
        {
            foreach (var field in unconvertedFields)
            {
                if (!responseData[security].ContainsKey(field))
                {
                    responseData[security][field] = null;
                }
            }
        }

        return businessResponse;
    }

    private static async Task<IDictionary<Weldalio.Core.Security, IDictionary<QuoteField, object>>> QueryTelsatixData(
        IList<Weldalio.Core.Security> securities, 
        IList<DataApiField> dataApiFields,
        IList<QuoteField> quoteFields, 
        DateTime snapshotDate, 
        string sourceId,
        IBusinessResponse businessResponse)
    {
        
        var parameters = CreateRequestParameters(securities, dataApiFields, snapshotDate);
        
        
        var headers = new Dictionary<string, string>
        {
            { "sourceId", sourceId }
        };
        
        
        var result = await DataAccessor.QueryTelsatixSpecificDataAsync(parameters, null, headers);
        // A nonzero InvokeCode marks a transport-level failure. Otherwise the service's own error
        // code is copied to the reply, and ProcessResponse still runs; for a nonzero code it
        // yields empty per-security dictionaries rather than null.
        if (result.InvokeCode != 0)
        {
            
            businessResponse.ErrorCode = BussinessResponseCode.Failure;
            return null;
        }
        
        
        businessResponse.ErrorCode = result.Value.ErrorCode;
        
        
        return ProcessResponse(result.Value, securities, dataApiFields, quoteFields);
    }

    

    private static IQueryTelsatixSpecificParameters CreateRequestParameters(IList<Weldalio.Core.Security> securities,
        IList<DataApiField> dataApiFields, DateTime snapshotDate)
    {
        var parameterFactory = DataAccessor.ParameterFactory;
        var telsatixBuilders = parameterFactory.TelsatixBuilders;
        var telsatixParameterBuilders = parameterFactory.Builders;
        
        
        // One code selector covers all securities, so the whole snapshot is a single request.
        var codeSelectors = telsatixParameterBuilders
            .CreateSpecificCodeSelectors()
            .IncludeCodes(securities.ToList())
            .Build();
        
        
        var indexes = new List<SpecificIndexes>();
        foreach (var dataApiField in dataApiFields)
        {
            // Each field becomes its own index, and all indexes share the same time type and the
            // snapshot date as a Unix timestamp string.
            var indexBuilder = telsatixParameterBuilders.CreateSpecificIndexes()
                .TimeType(StringTable.Text171())
                .TimeStamp(WeldalioHelper.DateTimeToUnixTimeStamp(snapshotDate).ToString());
            
            // Attributes are attached only when the field defines defaults; ProcessResponse relies
            // on this when matching fields without defaults to response indexes without
            // attributes.
            if (dataApiField.DefaultAttributes != null && dataApiField.DefaultAttributes.Any())
            {
                var attributes = new Dictionary<string, object>();
                foreach (var attr in dataApiField.DefaultAttributes)
                {
                    attributes[attr.Key] = attr.Value;
                }
                indexBuilder.Attributes(attributes);
            }
            
            indexes.Add(indexBuilder.Build(dataApiField.IndexId));
        }
        
        return new RequestSpecificDataModel
        {
            CodeSelectors = codeSelectors,
            Indexes = indexes
        };
    }

    private static IDictionary<Weldalio.Core.Security, IDictionary<QuoteField, object>> ProcessResponse(
        ITelsatixSpecificDataResponse telsatixResponse,
        IList<Weldalio.Core.Security> securities,
        IList<DataApiField> dataApiFields,
        IList<QuoteField> quoteFields)
    {
        
        // A fresh dictionary per security is built here, so failures return empty entries instead
        // of null.
        var responseDataWithNullFields = new Dictionary<Weldalio.Core.Security, IDictionary<QuoteField, object>>();
        foreach (var security in securities)
        {
            responseDataWithNullFields[security] = new Dictionary<QuoteField, object>();
        }
        
        if (telsatixResponse == null || telsatixResponse.ErrorCode != 0)
        {
            
            return responseDataWithNullFields;
        }
        
        
        var dataResponse = telsatixResponse.Data;
        if (dataResponse == null || !dataResponse.Data.Any() || !dataResponse.Indexes.Any())
        {
            
            return responseDataWithNullFields;
        }
        
        
        // The response refers to indexes by position (valueData.Idx), so each position is mapped
        // back to the requested field it answers.
        var indexToFieldMap = new Dictionary<int, DataApiField>();
        for (var i = 0; i < dataResponse.Indexes.Count; i++)
        {
            var metaIndex = dataResponse.Indexes[i];
            DataApiField matchedField = null;
            
            foreach (var dataApiField in dataApiFields)
            {
                // The first field with the same IndexId and matching attributes wins. Example:
                // fields A and B both use IndexId 5, with defaults {period:"1"} and {period:"5"};
                // a response index 5 with attribute period "5" fails A's check and matches B.
                if (dataApiField.IndexId != metaIndex.IndexId)
                    continue;
                
                var responseAttributes = ConvertAttributeToDictionary(metaIndex.Attribute);
                
                if (dataApiField.DefaultAttributes != null && dataApiField.DefaultAttributes.Any())
                {
                    if (AreDictionariesEqual(dataApiField.DefaultAttributes, responseAttributes))
                    {
                        matchedField = dataApiField;
                        break;
                    }
                }
                else
                {
                    // A field without default attributes matches only a response index that
                    // carries no attributes.
                    if (responseAttributes == null || responseAttributes.Count == 0)
                    {
                        matchedField = dataApiField;
                        break;
                    }
                }
            }
            
            // Positions that match no requested field are left out of the map, so their values are
            // skipped below.
            if (matchedField != null)
            {
                indexToFieldMap[i] = matchedField;
            }
        }
        
        
        foreach (var stockData in dataResponse.Data)
        {
            var code = stockData.Code;
            if (string.IsNullOrEmpty(code))
                continue;
            // The code string is parsed into a Security, and the values are stored under that
            // security.
            var security = Weldalio.Core.Security.FromString(code);
            
            if (stockData.Data != null)
            {
                foreach (var valueData in stockData.Data)
                {
                    if (indexToFieldMap.TryGetValue(valueData.Idx, out var dataApiField))
                    {
                        var metaIndex = dataResponse.Indexes[valueData.Idx];
                        var convertedValue = ConvertValue(valueData.Value, metaIndex);
                        
                        
                        // The value is stored under the quote field only when that field was
                        // actually requested.
                        var quoteField = DataApiFieldMapper.MapToQuoteField(dataApiField);
                        if (quoteField != null && quoteFields.Contains(quoteField))
                        {
                            responseDataWithNullFields[security][quoteField] = convertedValue;
                        }
                        
                        
                        // The same value is also stored under the data API field as its own key.
                        responseDataWithNullFields[security][dataApiField] = convertedValue;
                    }
                }
            }
        }

        return responseDataWithNullFields;
    }
    
    /// <summary>
    /// Normalizes the response's attribute object into string pairs. Null or unrecognized shapes
    /// yield an empty dictionary, which matching treats as no attributes.
    /// </summary>
    private static Dictionary<string, string> ConvertAttributeToDictionary(object attribute)
    {
        var dict = new Dictionary<string, string>();
        
        if (attribute == null)
            return dict;
        
        
        // Only JSON objects are read. String values come through without quotes, and other values
        // as their raw JSON text.
        if (attribute is JsonElement jsonElement)
        {
            if (jsonElement.ValueKind == JsonValueKind.Object)
            {
                foreach (var property in jsonElement.EnumerateObject())
                {
                    dict[property.Name] = property.Value.ToString();
                }
            }
        }
        
        else if (attribute is Dictionary<string, object> objDict)
        {
            foreach (var kvp in objDict)
            {
                // A null value becomes an empty string, so it still takes part in the comparison.
                dict[kvp.Key] = kvp.Value?.ToString() ?? "";
            }
        }
        
        else if (attribute is Dictionary<string, string> strDict)
        {
            // Returned as the same instance, not a copy.
            return strDict;
        }
        
        return dict;
    }
    
    /// <summary>
    /// One-directional check: every pair in dict1 must appear in dict2, while extra keys in dict2
    /// are ignored. Example: {a:"1"} against {a:"1",b:"2"} is true; swapped it is false.
    /// </summary>
    private static bool AreDictionariesEqual(Dictionary<string, string> dict1, Dictionary<string, string> dict2)
    {
        // An empty or null first dictionary matches only an empty or null second one.
        if (dict1 == null || dict1.Count == 0)
            return dict2 == null || dict2.Count == 0;
        if (dict2 == null)
            return false;
        
        
        foreach (var kvp in dict1)
        {
            if (!dict2.TryGetValue(kvp.Key, out var value) || value != kvp.Value)
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Convert value based on metadata type
    /// </summary>
    private static object ConvertValue(string value, ResponseSpecificMetaIndex metaIndex)
    {
        // Missing values become null whatever the declared type.
        if (string.IsNullOrEmpty(value))
            return null;

        var type = metaIndex.ValueType;

        if (type == StringTable.Text173())
        {
            // An unparsable double becomes NaN instead of an error, so a caller sees a number in
            // every case. Parsing uses the invariant culture, so the decimal separator is a dot.
            if (double.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out var d))
                return d;
            return double.NaN;
        }

        if (type == StringTable.Text174())
        {
            // Integer parsing uses the current culture. A value that fails, such as "12.5", is
            // returned unchanged as a string.
            if (int.TryParse(value, out var i))
                return i;
            return value;
        }

        // Any other declared type passes through as the raw string.
        return value;
    }
}
