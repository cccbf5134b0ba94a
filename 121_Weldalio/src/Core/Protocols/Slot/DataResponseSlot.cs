/*
 * Wraps one GMS response pack so it can act as a DataResponse. IsBad accepts only a GMS response
 * whose head status code is 0. PushKey parses the JSON body on first use, keeps the parsed
 * document and the key, and picks a parser by service type; each parser also fills ParseData.
 * Reset disposes the document and clears the key so the object can be reused. The remaining
 * DataResponse members return empty results.
 */
using System.Xml.Serialization;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;
using Weldalio.Api.Quotes.Protocols;
using CSharpGMS.Business.Resposne;
using Weldalio.Api.Quotes.Protocols.Api;
using System.Text.Json.Nodes;
using System.Collections.Concurrent;
using System.Text.Json;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Util;

namespace Weldalio.Core.Protocols.Slot
{
    public class DataResponseSlot : DataResponse
    {
        /// <summary>
        /// Set only by the constructor. GmsBinaryPackClient passes true for packs that came through
        /// the push channel.
        /// </summary>
        private bool _isPushPack;
        private JsonDocument _jSonDocument;
        /// <summary>
        /// Filled as a side effect of the push-key parsers for service types 51, 307 and 310, so it
        /// holds data only after PushKey has been read.
        /// </summary>
        internal SubscribeDataBaseDic ParseData { get; } = new SubscribeDataBaseDic();
        private DataPushKey _pushKey;

        public override bool IsBad
        {
            get
            {
                // Any other pack type, a missing head, or a non-zero status all count as bad. A
                // null Head makes StatusCode compare as null, which is not 0.
                if (this.Pack is GmsBinaryPack gmsPack 
                    && gmsPack.SourcePack is ResponsePack responsePack
                    && responsePack.Head?.StatusCode == 0)
                {
                    return false;
                }
                
                return true;
            }
        }

        public override bool IsPushResponse
        {
            get
            {
                return this._isPushPack;
            }
        }

        public IBinaryPack Pack { get; set; }

        public override DataPushKey PushKey
        {
            get
            {
                // The cached key is returned without reparsing, so the document is parsed at most
                // once until Reset.
                if (_pushKey != null)
                {
                    return _pushKey;
                }

                if (Pack is GmsBinaryPack gmsPack
                  && !string.IsNullOrEmpty(gmsPack.SourcePack.Body))
                {
                    // The document is kept for GetJsonDocument and is disposed in Reset.
                    if (_jSonDocument == null)
                    {
                        _jSonDocument = JsonDocument.Parse(gmsPack.SourcePack.Body);
                    }

                    //訂閱推播
                    if (gmsPack.SourcePack.Head.ServiceType == 1000)
                    {
                        // Service type 1000 reads the key only and does not touch ParseData.
                        this._pushKey = _jSonDocument.RootElement.GetPushMsgKey();
                    }
                    //基本行情訂閱
                    else if (gmsPack.SourcePack.Head.ServiceType == 51)
                    {
                        this._pushKey = _jSonDocument.RootElement.ParseBaseQuotePush(ParseData);
                    }
                    //自选股1000上限之訂閱
                    else if (gmsPack.SourcePack.Head.ServiceType == 307)
                    {
                        this._pushKey = _jSonDocument.RootElement.ParseStockWatchPush(ParseData);
                    }
                    //自选期权300上限块订阅
                    else if (gmsPack.SourcePack.Head.ServiceType == 310)
                    {
                        this._pushKey = _jSonDocument.RootElement.ParseBlockStockPush(ParseData);
                        Logger.Debug("receive a option block pushed : " + gmsPack.SourcePack.Body);
                    }

                    // For a service type not listed above, this returns null, and later reads
                    // repeat the type checks against the cached document.
                    return this._pushKey;
                }

                // Also reached for non-GMS packs and for empty bodies. In both cases no document
                // is created.
                return null;
            }
        }

        /// <summary>
        /// ProcessPushData passes true and OnDataReceived uses the parameterless constructor, which
        /// leaves the flag false.
        /// </summary>
        public DataResponseSlot(bool isPushPack = false)
        {
            _isPushPack = isPushPack;
        }

        public DataResponseSlot() { }

        /// <summary>
        /// 沒有這個需求
        /// </summary>
        /// <returns></returns>
        public override System.Data.DataTable AsMergedSingleDataTable()
        {
            return new System.Data.DataTable();
        }

        public override IBinaryPack ExportBinaryPack()
        {
            return this.Pack;
        }

        public override void FromBinaryPack(IBinaryPack binary_pack)
        {
            this.Pack = binary_pack;
            // Copying the pack's id is how a response is matched back to its request. For GMS
            // packs this id comes from the context id sent with the request.
            this.InstanceID = binary_pack.InstanceID;
        }

        public override void Reset()
        {
            // Nulling the field lets PushKey parse again if the object is reused; the cached push
            // key is cleared here as well.
            if (_jSonDocument != null)
            {
                _jSonDocument.Dispose();
                _jSonDocument = null;
            }
            _pushKey = null;

        }



        public override System.Collections.Generic.Dictionary<Security, System.Collections.Generic.List<QuoteField>> AsPushChanged()
        {
            return new System.Collections.Generic.Dictionary<Security, System.Collections.Generic.List<QuoteField>>();
        }

        public override string AsString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns null until PushKey has been read for a non-empty GMS body, and null again after
        /// Reset.
        /// </summary>
        public JsonDocument GetJsonDocument()
        {
            return _jSonDocument;
        }

        /// <summary>
        /// 因為gms server 的封包不符合請求格式 無法透過給定的 ResponseType 決定解析方式 因此流程了略掉解析成xml
        /// </summary>
        /// <returns></returns>
        public override string ToXml()
        {
            return string.Empty;
        }
    }
}
