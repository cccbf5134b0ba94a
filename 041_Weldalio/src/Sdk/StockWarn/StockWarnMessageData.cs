/*
 * Holds one stock warning message. The base class keeps the raw fields and can copy them with
 * Clone. The derived class fills those fields from a WarnMessage and also exposes a Security that
 * falls back to one built from MarketCode and Code when no valid one is stored.
 */
using Weldalio.Core;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.Sdk.StockWarn
{
    internal class StockWarnMessageDataBase
    {
        internal WarnPushInfoDto Dto { get; set; }
        internal string Name { get; set; }
        public string MarketCode { get; set; }

        public string Code
        {
            get;
            set;
        }

        public bool IsCloudWarn
        {
            get;
            set;
        }

        public string TouchTime
        {
            get;
            set;
        }

        public string TouchText { get; set; }

        public bool IsRead
        {
            get; set;
        }

        public string TouchId { get; set; }
        public string ResultType { get; set; }

        /// <summary>
        /// Always builds a base-type instance, so cloning a StockWarnMessageData drops the derived
        /// security field; only the ten base properties are assigned.
        /// </summary>
        public StockWarnMessageDataBase Clone()
        {
            return new StockWarnMessageDataBase()
            {
                Dto = Dto,
                Name = Name,
                MarketCode = MarketCode,
                Code = Code,
                IsCloudWarn = IsCloudWarn,
                TouchTime = TouchTime,
                TouchText = TouchText,
                IsRead = IsRead,
                TouchId = TouchId,
                ResultType = ResultType
            };
        }
    }


    internal class StockWarnMessageData : StockWarnMessageDataBase
    {
        public Security Security
        {
            get
            {
                // While the stored field is null or bad, each read builds a new Security from
                // MarketCode and Code without storing it, so later edits to those two are seen.
                if (!Security.IsNullOrBad(security)) return security;

                return new Security(Market.Parse(MarketCode), Code);
            }
            set => security = value;
        }

        /// <summary>
        /// Starts as BadSecurity so instances made with the parameterless constructor use the
        /// MarketCode/Code fallback.
        /// </summary>
        private Security security = Security.BadSecurity;

        public StockWarnMessageData()
        {

        }

        /// <summary>
        /// Sets security right away from the same market and code it copies. IsRead, TouchId and
        /// Dto keep their defaults.
        /// </summary>
        internal StockWarnMessageData(WarnMessage resultdata)
        {
            IsCloudWarn = false;
            security = new Security(Market.Parse(resultdata.Stockmarket), resultdata.StockCode);
            MarketCode = resultdata.Stockmarket;
            Code = resultdata.StockCode;
            Name = resultdata.StockName;
            TouchTime = resultdata.StrTime;
            TouchText = resultdata.Comment;
            ResultType = resultdata.ResultType;
        }
    }
}
