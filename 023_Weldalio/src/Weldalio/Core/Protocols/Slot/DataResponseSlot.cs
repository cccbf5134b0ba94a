/*
 * Wraps a received binary pack for the slot protocol and derives its status and push key. Both
 * checks apply only when the pack is a GmsBinaryPack. PushKey parses the JSON body into a
 * JsonDocument held on the instance, and Reset disposes that document. The table, XML, string and
 * push-change views return empty results.
 */
using Weldalio.Core.Protocols.Slot.GMS;
using App.Dispatchers;
using CSharpGMS.Business.Resposne;
using Weldalio.Core.Protocols.Base;
using Snapshots;
using System;
using System.Collections.Generic;
using System.Data;
using Weldalio.Core.Protocols;
using Weldalio.Core;
using System.Text.Json;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Core.Protocols.Slot
{
    public class DataResponseSlot : DataResponse
    {
        private bool _isPushResponse = false;
        
        JsonDocument jsonDoc = null;

        private DataPushKey _pushKey = null;

        /// <summary>
        /// Passed to the push-key extractors for service types 51, 307 and 310; it starts empty for
        /// each response.
        /// </summary>
        internal SubscribeDataMap SubscribeCache { get; } = new SubscribeDataMap();


        public DataResponseSlot(bool isPushPack = false)
        {
            _isPushResponse = isPushPack;
        }


        /// <summary>
        /// A call with no arguments binds to this constructor rather than the optional-parameter
        /// one, so only new DataResponseSlot(true) marks a push response.
        /// </summary>
        public DataResponseSlot()
        {
           
        }

        public override bool IsBad
        {
            get
            {
                var hdpBinaryPack = Pack as GmsBinaryPack;
                // A missing pack, source pack or head counts as status -1, so only an explicit
                // StatusCode of 0 on a GmsBinaryPack is good.
                if (hdpBinaryPack != null && ((hdpBinaryPack.SourcePack?.Head?.StatusCode ?? -1) == 0))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }


        public override bool IsPushResponse
        {
            get
            {
                return _isPushResponse;
            }
   
        }
        public IBinaryPack Pack { get ; set ; }

        public override DataTable AsMergedSingleDataTable()
        {
            return new DataTable();
        }

        public override IBinaryPack ExportBinaryPack()
        {
            return Pack;
        }

        public override DataPushKey PushKey
        {
            get
            {

                // Only a non-null key is cached. A service type without an extractor returns null
                // and is checked again on the next read, reusing the parsed document.
                if (_pushKey != null)
                {
                    return _pushKey;
                }

                var hdpBinaryPack = Pack as GmsBinaryPack;
                if (hdpBinaryPack != null)
                {
                    if ((hdpBinaryPack.SourcePack != null) && (!string.IsNullOrEmpty(hdpBinaryPack.SourcePack.Body)))
                    {
                        if (jsonDoc== null)
                        { 
                            // Parsed at most once while the document is held; a body that is not
                            // valid JSON makes this getter throw.
                            jsonDoc = JsonDocument.Parse(hdpBinaryPack.SourcePack.Body);
                        }
                        
                        if (hdpBinaryPack.SourcePack.Head.ServiceType == 1000)
                        {
                            _pushKey = JsonElementExtensions.ToSharedKeyPushKey(jsonDoc.RootElement);

                        }
                        else if (hdpBinaryPack.SourcePack.Head.ServiceType == 51)
                        {
                            _pushKey = JsonElementExtensions.ToTradeDataPushKey(jsonDoc.RootElement, SubscribeCache);

                        }
                        else if (hdpBinaryPack.SourcePack.Head.ServiceType == 307)
                        {
                            _pushKey = JsonElementExtensions.ToStockWatchPushKey(jsonDoc.RootElement, SubscribeCache);
                        }
                        else if (hdpBinaryPack.SourcePack.Head.ServiceType == 310)
                        {
                            _pushKey = JsonElementExtensions.ToOptionBlockPushKey(jsonDoc.RootElement, SubscribeCache);
                            Logger.Debug($"310Request:??/{hdpBinaryPack.SourcePack.Body}", true);
                        }

                        return _pushKey;
                    }

                }
                return null;
            }

        }


        public override void FromBinaryPack(IBinaryPack binary_pack)
        {
            Pack = binary_pack;
            InstanceID = binary_pack.InstanceID;
        }   

        /// <summary>
        /// Disposes only the JSON document. Pack and any cached push key remain, so PushKey does
        /// not reparse once a key was built.
        /// </summary>
        public override void Reset()
        {
            if (jsonDoc != null)
            {
                jsonDoc.Dispose();
                jsonDoc = null;
            }
        }

      
        /// <summary>
        /// The document belongs to this response: it is null until PushKey parses the body and is
        /// disposed by Reset, so callers must not keep it past Reset.
        /// </summary>
        public JsonDocument GetJsonDocument() { return jsonDoc; }

        public override string ToXml()
        {
            return string.Empty;
        }

        public override Dictionary<Security, List<QuoteField>> AsPushChanged()
        {
            return new Dictionary<Security, List<QuoteField>>();
        }

        public override string AsString()
        {
            return string.Empty;
        }

        }
}
