/*
 * Wraps a native quotation service, a native securities service and a native selfstock service in
 * managed objects that expose native notifications as C# events and release their native pointers
 * on Dispose. Each event keeps its subscribers in a private multicast delegate updated under a
 * lock, and the on_* handlers and raise_* methods invoke a snapshot of that delegate. QuoteService
 * also keeps uint request ids for real-time, candle and trend requests, read through getters.
 * Where teardown exists, Dispose(true) runs it before releasing the native pointer, and
 * Dispose(false) runs only teardown.
 */
using System;
using Native = Weldalio.Native;

namespace Weldalio.Core {
    public partial class QuoteService : IService, IDisposable {
        public delegate void on_text_data_handler(quotation_text_data data_pack);
        public delegate void QuotationMarketChangedEventHandler(quotation_market_changed_data market);
        public delegate void QuoteTableDataHandler(QuotationTableDataPack data_pack);

        private Handler _handle;
        private System.ValueType _market_changed_handle_gchandle;

        /// <summary>
        /// These uint fields are 0 until assigned; each getter below returns its field unchanged.
        /// </summary>
        private uint BaseRealRequestId;
        private uint CwRealRequestId;
        private uint CalRealRequestId;

        private uint BaseCandleRealRequestId;
        private uint CwCandleRealRequestId;
        private uint CalCandleRealRequestId;
        private uint SpecialCandleRealRequestId;

        private uint BaseTrendRealRequestId;

        public uint GetRealId() { return BaseRealRequestId; }
        public uint GetCWId() { return CwRealRequestId; }
        public uint GetCalcId() { return CalRealRequestId; }

        public uint GetCandleRealId() { return BaseCandleRealRequestId; }
        public uint GetCandleCwId() { return CwCandleRealRequestId; }
        public uint GetCandleCalcId() { return CalCandleRealRequestId; }
        public uint GetCandleSpecialId() { return SpecialCandleRealRequestId; }

        public uint GetTrendRealId() { return BaseTrendRealRequestId; }

        private QuotationMarketChangedEventHandler m_eventQuotationMarketChanged;
        /// <summary>
        /// Event raised when QuotationMarketChanged event is raised from native code.
        /// </summary>
        public event QuotationMarketChangedEventHandler QuotationMarketChanged {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // a subscriber; Delegate.Combine returns a new delegate rather than changing the old
            // one.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                m_eventQuotationMarketChanged = (QuotationMarketChangedEventHandler)System.Delegate.Combine(m_eventQuotationMarketChanged, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                m_eventQuotationMarketChanged = (QuotationMarketChangedEventHandler)System.Delegate.Remove(m_eventQuotationMarketChanged, value);
            }
        }
        ///<summary>
        ///Raises the QuotationMarketChanged event
        ///</summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_QuotationMarketChanged(quotation_market_changed_data value0) {
            // Copying the field to a local first means a handler removed on another thread after
            // the null check cannot make the call throw; subscribers are those present at the
            // copy.
            QuotationMarketChangedEventHandler handler = m_eventQuotationMarketChanged;
            if (handler != null) { handler(value0); }
        }

        /// <summary>
        /// Handler for QuotationMarketChanged event from native code.
        /// </summary>
        private void on_market_changed(quotation_market_changed_data data) {
            // Invokes the same subscriber list as raise_QuotationMarketChanged, synchronously on
            // whatever thread calls this.
            QuotationMarketChangedEventHandler handler = m_eventQuotationMarketChanged;
            if (handler != null) { handler(data); };
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                // teardown runs first, and the finally still disposes native_quotation_service if
                // teardown throws.
                try { teardown(); }
                finally {
                    native_quotation_service.Dispose();
                }
            }
            else {
                // With disposing false only teardown runs and the pointer wrapper is left alone,
                // since other managed objects may already be finalized on that path.
                teardown();
            }
        }

        private void destroy() {
            teardown();
        }

        /// <summary>
        /// Dispose this object and suppress finalize
        /// </summary>
        public void Dispose() {
            // Dispose(true) has already released everything, so SuppressFinalize removes the
            // object from the finalization queue.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private readonly quotation_service_ptr native_quotation_service;
    }

    public class SecuritiesService : IService, IDisposable {
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                // Only the native pointer is released; Dispose(false) does nothing in this class.
                try { }
                finally {
                    native_securities_service.Dispose();
                }
            }
        }

        /// <summary>
        /// Dispose this object and suppress finalize
        /// </summary>
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public void destroy() {
        }

        private readonly securities_service_ptr native_securities_service;
    }

    public partial class SelfstockService : IService, IDisposable {
        private Handler _handle;
        private System.ValueType _changed_handle_gchandle;

        private SelfstockChangedEventHandler m_eventSelfstockChanged;
        /// <summary>
        /// Event raised when SelfstockChanged event is raised from native code.
        /// </summary>
        public event SelfstockChangedEventHandler SelfstockChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Same locked add and remove pattern as QuotationMarketChanged, for selfstock
                // change subscribers.
                m_eventSelfstockChanged = (SelfstockChangedEventHandler)System.Delegate.Combine(m_eventSelfstockChanged, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                m_eventSelfstockChanged = (SelfstockChangedEventHandler)System.Delegate.Remove(m_eventSelfstockChanged, value);
            }
        }
        ///<summary>
        ///Raises the SelfstockChanged event
        ///</summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_SelfstockChanged(SelfStockSecuritiesDataPack value0) {
            SelfstockChangedEventHandler handler = m_eventSelfstockChanged;
            if (handler != null) { handler(value0); }
        }

        /// <summary>
        /// Handler for SelfstockChanged event from native code.
        /// </summary>
        public void on_changed(SelfStockSecuritiesDataPack args) {
            SelfstockChangedEventHandler handler = m_eventSelfstockChanged;
            if (handler != null) { handler(args); };
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                // As in QuoteService, teardown runs before the native selfstock pointer is
                // disposed, and the finally guarantees that dispose.
                try { teardown(); }
                finally {
                    native_selfstock_service.Dispose();
                }
            }
            else {
                teardown();
            }
        }

        private void destroy() {
            teardown();
        }

        /// <summary>
        /// Dispose this object and suppress finalize
        /// </summary>
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private readonly selfstock_service_ptr native_selfstock_service;

        public unsafe void sync_now() {
            // op_MemberSelection yields a raw pointer to the native selfstock service and the call
            // goes straight through it, so this must not be called after Dispose has released
            // native_selfstock_service.
            native_selfstock_service.op_MemberSelection()->sync_now();
        }
    }
}
