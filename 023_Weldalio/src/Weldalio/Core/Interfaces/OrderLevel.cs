/*
 * Converts deserialized order-level JSON into the interface types the core uses. OrderLevelData
 * copies the header fields and wraps each JSON level in an OrderLevel. OrderLevel copies the
 * totals and decodes each queue string into an OrderLevelItem. Null lists from JSON become empty
 * lists, so OrderLevels and OrderQueue are never null after construction.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Interfaces
{
    public class OrderLevelData : IOrderLevelData
    {
        public string Market { get; set; }
        
        public string Code { get; set; }
        
        public int OrderSide { get; set; }
        
        public IList<IOrderLevel> OrderLevels { get; set; }

        /// <summary>
        /// The json argument is not null-checked, so a null argument throws on the first property
        /// read.
        /// </summary>
        public OrderLevelData(JsonOrderLevelData json)
        {
            this.Market = json.Market;
            this.Code = json.Code;
            this.OrderSide = json.OrderSide;
            var tmpOrderLevels = new List<IOrderLevel>();
            if (json.OrderLevels != null)
            {
                foreach (var l2Ojsonrder in json.OrderLevels)
                {
                    tmpOrderLevels.Add(new OrderLevel(l2Ojsonrder));
                }
            }

            this.OrderLevels = tmpOrderLevels;
        }
    }

    public class OrderLevel : IOrderLevel
    {
        public int OrderLevelId { get; set;}
        
        public decimal Price { get; set; }
        
        public int TotalCount { get; set; }
        
        public int TotalQuantity { get; set; }
        
        public int TotalLargeCount { get; set; }
        
        public int TotalLargeQuantity { get; set; }
        
        public IList<IOrderLevelItem> OrderQueue { get; set; }

        public OrderLevel(JsonOrderLevel jsonOrderLevel)
        {
            this.OrderLevelId = jsonOrderLevel.OrderLevelId;
            this.Price = jsonOrderLevel.Price;
            this.TotalCount = jsonOrderLevel.TotalCount;
            this.TotalQuantity = jsonOrderLevel.TotalQuantity;
            this.TotalLargeCount = jsonOrderLevel.TotalLargeCount;
            this.TotalLargeQuantity = jsonOrderLevel.TotalLargeQuantity;
            this.OrderQueue = new List<IOrderLevelItem>();
            if (jsonOrderLevel.OrderQueue != null)
            {
                foreach (var strItem in jsonOrderLevel.OrderQueue)
                {
                    var parts = strItem.Split('$');
                    // An entry must be exactly "value$time" with both halves parsing as long, for
                    // example "134217828$100". Entries with more or fewer '$' parts, or with
                    // halves that do not parse, are skipped without error.
                    if (parts.Length == 2 && long.TryParse(parts[1], out var time) && long.TryParse(parts[0], out var sourceValue))
                    {
                        var tmpTime = WeldalioHelper.UnixTimeStampToDateTime(time);
                        // The low 24 bits hold the volume; for 134217828 (0x08000064) the mask
                        // leaves 0x64, which is 100.
                        var tmpVolume = sourceValue & 0x00FFFFFF;
                        // Bit 27 marks the bid side; for 134217828 it is set, so IsBid is true.
                        // Bits 24 to 26 and those above 27 are read by neither mask.
                        var tmpIsBid = (sourceValue & 0x08000000) > 0;
                        // SourceValue keeps the full undecoded number, including the bits that
                        // neither mask reads.
                        this.OrderQueue.Add(new OrderLevelItem
                        {
                            Volume = tmpVolume,
                            Time = tmpTime,
                            SourceValue = sourceValue,
                            IsBid = tmpIsBid,
                        });
                    }
                }
            }
        }
    }

    public class OrderLevelItem : IOrderLevelItem
    {
        public long Volume { get; set; }
        public long SourceValue { get; set; }
        public DateTime Time { get; set; }
        public bool IsBid { get; set; }
    }
}
