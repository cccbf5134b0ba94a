/*
 * Fluent builder for an index request. Setter calls store an optional time type, timestamp and
 * attributes, and Build combines them with the required index id.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System;
using System.Collections.Generic;


namespace Weldalio.Api.Quotes.Protocols
{
    class SpecificIndexesBuilder : ISpecificIndexesBuilder
    {
        private Dictionary<string, object>? _attributes { get; set; }

        private string? _timeType;
        private string? _timeStamp;

        /// <summary>
        /// Each setter overwrites its field, so the last call wins.
        /// </summary>
        public ISpecificIndexesBuilder TimeStamp(string timeStamp)
        {
            _timeStamp = timeStamp;
            return this;
        }

        public ISpecificIndexesBuilder TimeType(string timeType)
        {
            _timeType = timeType;
            return this;
        }

        public ISpecificIndexesBuilder Attributes(Dictionary<string, object> attributes)
        {
            _attributes = attributes;
            return this;
        }

        public SpecificIndexes Build(string indexId)
        {
            // Build throws if indexId is null or empty; optional values that were never set pass
            // through as null.
            if (string.IsNullOrEmpty(indexId))
            {
                throw new InvalidOperationException("indexId must be set.");
            }
            return new SpecificIndexes
            {
                IndexId = indexId,
                TimeType = _timeType,
                TimeStamp = _timeStamp,
                Attribute = _attributes
            };
        }
    }
}
