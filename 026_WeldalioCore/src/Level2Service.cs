/*
 * Declares the order-rank data packs and the Level2Service wrapper, whose only shown logic is
 * freeing its native quotation_service object through the standard dispose pattern.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Weldalio.Core
{
    public class HxStockOrderRankDataPack
    {

        public uint ltime;
        public DataPackErrorCode _error_code;

        public double m_hxPrice;
        public double m_hxCount;
        public uint m_record;
        public uint m_nTotal;
        public uint m_lOrderOptions;
        public List<int> lVolume;

        /// <summary>
        /// Every pack starts with an empty volume list and the given error code; the price, count,
        /// time and counter fields stay zero until whoever fills the pack sets them.
        /// </summary>
        public HxStockOrderRankDataPack(DataPackErrorCode error_code)
        {
            lVolume = new List<int>();
            _error_code = error_code;
        }
    };


    public class ALLHxStockOrderRankDataPack
    {
        /// <summary>
        /// Initialised at construction, so list_data is non-null on a new instance and can be
        /// appended to directly.
        /// </summary>
        public List<HxStockOrderRankDataPack> list_data = new List<HxStockOrderRankDataPack>();
    };


    public class Level2Service : Weldalio.Core.IService, IDisposable
    {
        public delegate void QuoteTableDataHandler(QuotationTableDataPack data_pack);
        public delegate void on_ALL_HxStockOrderRank_table_data_handler(ALLHxStockOrderRankDataPack data_pack);
        public delegate void on_HxStockOrderRank_table_data_handler(HxStockOrderRankDataPack data_pack);


        /// <summary>
        /// Releases the native object only when disposing is true, inside a finally block after an
        /// empty try.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    native_quotation_service.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private readonly weldalio_cpp.quotation_service native_quotation_service;
    };

}
