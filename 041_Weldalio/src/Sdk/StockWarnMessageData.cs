/*
 * Carries stock warning messages. The base class holds the raw fields and a shallow copy. The
 * derived class adds a Security that is set directly, built by the ResultData constructor, or
 * rebuilt from MarketCode and Code when read.
 */
using Weldalio.Core;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.Sdk
{
    public class StockWarnMessageDataBase
    {
        internal WarnPushInfoDto Dto { get; set; }
        internal string Name { get; set; }

        public string MarketCode { get; set; }
        public string Code { get; set; }
        public bool IsCloudWarn { get; set; }
        public string TouchTime { get; set; }
        public string TouchText { get; set; }
        public bool IsRead { get; set; }
        public string TouchId { get; set; }

        public string ResultType { get; set; }

        /// <summary>
        /// The copy is shallow, so Dto is the same object in both. It always creates the base type,
        /// so calling it on a StockWarnMessageData drops the derived type and its stored Security.
        /// </summary>
        public StockWarnMessageDataBase Clone()
        {
            return new StockWarnMessageDataBase
            {
                Dto = this.Dto,
                Name = this.Name,
                MarketCode = this.MarketCode,
                Code = this.Code,
                IsCloudWarn = this.IsCloudWarn,
                TouchTime = this.TouchTime,
                TouchText = this.TouchText,
                IsRead = this.IsRead,
                TouchId = this.TouchId,
                ResultType = this.ResultType,
            };
        }
    }

    public class StockWarnMessageData : StockWarnMessageDataBase
    {
        public Security Security
        {
            get
            {
                // When no usable value is stored, each read parses a new Security from MarketCode
                // and Code and does not keep it, so later edits to those two fields show through.
                if (Security.IsNullOrBad(security))
                {
                    return new Security(Market.Parse(MarketCode), Code);
                }

                return security;
            }
            set { security = value; }
        }

        Security security = Security.BadSecurity;

        public StockWarnMessageData() { }

        /// <summary>
        /// Builds the stored security and the MarketCode/Code pair from the same two values, so
        /// both agree; IsRead, TouchId and Dto keep their defaults.
        /// </summary>
        public StockWarnMessageData(ResultData resultdata)
        {
            this.IsCloudWarn = false;
            security = new Security(Market.Parse(resultdata.Stockmarket), resultdata.StockCode);
            MarketCode = resultdata.Stockmarket;
            Code = resultdata.StockCode;
            Name = resultdata.StockName;
            TouchTime = resultdata.StrTime;
            TouchText = resultdata.comment;
            this.ResultType = resultdata.ResultType;
        }
    }
}
