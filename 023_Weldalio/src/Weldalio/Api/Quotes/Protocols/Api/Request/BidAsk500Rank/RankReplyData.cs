/*
 * A mutable holder for rank reply data: rows, extra fields, a time index and a security, all
 * exposed through settable properties.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;


namespace Weldalio.Api.Quotes.Protocols.Api.Request.BidAsk500Rank
{
    public class RankReplyData: IRankReplyData
    {
        private readonly IList<IResponseHeader> headers = new List<IResponseHeader>();
        /// <summary>
        /// tableTime starts out null, unlike Data and DataEx, which start empty, so
        /// TimeToDictionary must be assigned before anything is looked up or added.
        /// </summary>
        private IDictionary<DateTime, IDictionary<QuoteField, object>> tableTime;
        private IList<IDictionary<QuoteField, object>> tableData = new List<IDictionary<QuoteField, object>>();
        private IDictionary<QuoteField, object> tableEx = new Dictionary<QuoteField, object>();
        private Security security;
        
        public RankReplyData()
        {
            
        }
        
        /// <summary>
        /// IsBad is fixed at false, so this reply never reports itself as bad.
        /// </summary>
        public bool IsBad => false;
        /// <summary>
        /// Headers has no setter, but the list it returns starts empty and callers can add to it.
        /// </summary>
        public IList<IResponseHeader> Headers => this.headers;

        public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary
        {
            get => tableTime;
            set => tableTime = value;
        }

        public IList<IDictionary<QuoteField, object>> Data
        {
            get => this.tableData;
            set => this.tableData = value;
        }

        public IDictionary<QuoteField, object> DataEx
        {
            get => this.tableEx;
            set => this.tableEx = value;
        }

        public Security Security
        {
            get => security;
            set => security = value;
        }
    }
}
