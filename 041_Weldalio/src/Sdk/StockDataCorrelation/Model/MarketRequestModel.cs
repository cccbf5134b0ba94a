/*
 * Holds the inputs of a market request. The only constructor sets the request type, the markets
 * and the INI node names, while the block name and block fields keep their initial values.
 */
using Weldalio.Core;
using Weldalio.Sdk.StockDataCorrelation.Enum;
using System.Collections.Generic;

namespace Weldalio.Sdk.StockDataCorrelation.Model
{
    public class MarketRequestModel
    {
        internal RequestTypeEnum _requestType;
        internal string _blockNameOrBlockId = string.Empty;
        internal Block _block = new Block(-100, "");      
        internal List<Market> _markets = new List<Market>();
        internal List<string> _iniNodes = new List<string>();
        public MarketRequestModel(List<Market> markets, RequestTypeEnum requestType, List<string> IniNode )
        {
            _requestType = requestType;
            // The caller's lists are stored by reference, so later changes by the caller show
            // through.
            _markets = markets;
            _iniNodes = IniNode;
        }
    }
}
