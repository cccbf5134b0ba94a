/*
 * Stores an optional time type, timestamp and attributes, then builds a SpecificIndexes for a
 * given index id. Any value never set passes through as null.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System;
using System.Collections.Generic;
using App.Text;

namespace App.Dispatchers
{
    internal class SpecificIndexesBuilder : ISpecificIndexesBuilder
    {
        private string timeType = null;
        private string timeStamp = null;
        private Dictionary<string, object> attributes = null;
        public ISpecificIndexesBuilder TimeStamp(string timeStamp)
        {
            this.timeStamp = timeStamp;
            return this;
        }

        public ISpecificIndexesBuilder TimeType(string timeType)
        {
            this.timeType = timeType;
            return this;
        }

        public ISpecificIndexesBuilder Attributes(Dictionary<string, object> attributes)
        {
            this.attributes = attributes;
            return this;
        }

        public SpecificIndexes Build(string indexId)
        {
            // The index id is the only required value, and a null or empty id throws
            // InvalidOperationException. Each setter overwrites, so the last call wins. The
            // attributes dictionary is kept by reference.
            if(string.IsNullOrEmpty(indexId))
            {
                throw new InvalidOperationException(StringTable.Text73());
            }

            return new SpecificIndexes()
            {
                IndexId = indexId,
                TimeType = this.timeType,
                TimeStamp = this.timeStamp,
                Attribute = this.attributes
            };
        }
    }
}
