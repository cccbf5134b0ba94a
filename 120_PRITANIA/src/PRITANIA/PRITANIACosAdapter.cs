/*
 * Wraps a native API and a native callback object as raw pointers and republishes incoming
 * responses and notifications as .NET events. Each callback kind follows the same path.
 * Subscribers attach through an event whose add and remove accessors combine into a private
 * delegate field. A public raise_ method then reads that field and, if any handler is attached,
 * invokes it with the arguments unchanged. Responses carry a result record, an info record, a
 * request number and a last-part flag, while the Rtn notifications carry a single record. Disposal
 * follows the standard pattern, but its overridable part does no work here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PRITANIA
{
    /// <summary>
    /// Implements IDisposable through the pattern at the end; nothing in this class assigns, reads
    /// or frees the two pointers below.
    /// </summary>
    public class PRITANIACosAdapter: IDisposable
    {
        /// <summary>
        /// Raw pointer to the native request side. It can only be used in an unsafe context, and it
        /// is public and never assigned or released here.
        /// </summary>
        public unsafe KingstarAPI.CKSCosApi* m_pApi;
        /// <summary>
        /// Raw pointer to the native callback object. Like the API pointer, it is public and is
        /// neither assigned nor freed in this class.
        /// </summary>
        public unsafe Native.CCosSpi* m_pSpi;

        /// <summary>
        /// Backing invocation list for the event below. It is null while no handler is attached,
        /// and becomes null again once the last handler is removed.
        /// </summary>
        RspInitInsertConditionalOrder OnRspInitInsertConditionalOrder_delegate;
        public event RspInitInsertConditionalOrder OnRspInitInsertConditionalOrder
        {
            // Delegate.Combine appends to the end of the invocation list, so handlers run in
            // subscription order. Combining a null value leaves the list as it was, and the same
            // handler added twice runs twice.
            add { this.OnRspInitInsertConditionalOrder_delegate = (RspInitInsertConditionalOrder)Delegate.Combine(this.OnRspInitInsertConditionalOrder_delegate, value); }
            // Delegate.Remove takes off only the last matching occurrence, and removing a handler
            // that was never added leaves the list unchanged without error. For example, after
            // adding A, B, A and removing A, the list is A, B.
            remove { this.OnRspInitInsertConditionalOrder_delegate = (RspInitInsertConditionalOrder)Delegate.Remove(this.OnRspInitInsertConditionalOrder_delegate, value); }
        }

        /// <summary>
        /// Forwards the response to an initial conditional-order insert. nRequestID and bIsLast are
        /// passed through as received, so matching a response to its request and waiting for the
        /// last part is left to the subscriber. The U1 attribute declares bIsLast as a one-byte
        /// boolean and matters only when the call crosses a marshaling boundary.
        /// </summary>
        public void raise_OnRspInitInsertConditionalOrder(TKSConditionalOrderOperResultField pInitInsertConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            // The field is copied to a local first, so a handler removed on another thread between
            // the null test and the call cannot make the field null under the Invoke. The handlers
            // attached at the moment of the copy still run.
            RspInitInsertConditionalOrder eh = OnRspInitInsertConditionalOrder_delegate;
            if (eh != null)
            {
                // Invoke calls each handler in order on the caller's thread. If one throws, the
                // later handlers are skipped and the exception goes back to whoever called raise.
                eh.Invoke(pInitInsertConditionalOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        RspQueryConditionalOrder OnRspQueryConditionalOrder_delegate;
        public event RspQueryConditionalOrder OnRspQueryConditionalOrder
        {
            add { this.OnRspQueryConditionalOrder_delegate = (RspQueryConditionalOrder)Delegate.Combine(this.OnRspQueryConditionalOrder_delegate, value); }
            remove { this.OnRspQueryConditionalOrder_delegate = (RspQueryConditionalOrder)Delegate.Remove(this.OnRspQueryConditionalOrder_delegate, value); }
        }

        /// <summary>
        /// Same snapshot-and-invoke shape as the insert response; only the delegate type and the
        /// field it reads differ.
        /// </summary>
        public void raise_OnRspQueryConditionalOrder(TKSConditionalOrderOperResultField pQueryConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            RspQueryConditionalOrder eh = OnRspQueryConditionalOrder_delegate;
            if (eh != null)
            {
                eh.Invoke(pQueryConditionalOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        RspModifyConditionalOrder OnRspModifyConditionalOrder_delegate;
        public event RspModifyConditionalOrder OnRspModifyConditionalOrder
        {
            add { this.OnRspModifyConditionalOrder_delegate = (RspModifyConditionalOrder)Delegate.Combine(this.OnRspModifyConditionalOrder_delegate, value); }
            remove { this.OnRspModifyConditionalOrder_delegate = (RspModifyConditionalOrder)Delegate.Remove(this.OnRspModifyConditionalOrder_delegate, value); }
        }

        public void raise_OnRspModifyConditionalOrder(TKSConditionalOrderOperResultField pModifyConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            RspModifyConditionalOrder eh = OnRspModifyConditionalOrder_delegate;
            if (eh != null)
            {
                eh.Invoke(pModifyConditionalOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        RspPauseConditionalOrder OnRspPauseConditionalOrder_delegate;
        public event RspPauseConditionalOrder OnRspPauseConditionalOrder
        {
            add { this.OnRspPauseConditionalOrder_delegate = (RspPauseConditionalOrder)Delegate.Combine(this.OnRspPauseConditionalOrder_delegate, value); }
            remove { this.OnRspPauseConditionalOrder_delegate = (RspPauseConditionalOrder)Delegate.Remove(this.OnRspPauseConditionalOrder_delegate, value); }
        }

        public void raise_OnRspPauseConditionalOrder(TKSConditionalOrderOperResultField pPauseConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            RspPauseConditionalOrder eh = OnRspPauseConditionalOrder_delegate;
            if (eh != null)
            {
                eh.Invoke(pPauseConditionalOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        RspRemoveConditionalOrder OnRspRemoveConditionalOrder_delegate;
        public event RspRemoveConditionalOrder OnRspRemoveConditionalOrder
        {
            add { this.OnRspRemoveConditionalOrder_delegate = (RspRemoveConditionalOrder)Delegate.Combine(this.OnRspRemoveConditionalOrder_delegate, value); }
            remove { this.OnRspRemoveConditionalOrder_delegate = (RspRemoveConditionalOrder)Delegate.Remove(this.OnRspRemoveConditionalOrder_delegate, value); }
        }

        /// <summary>
        /// Unlike the insert, query, modify and pause responses, this removal response and the
        /// select response below carry a TKSConditionalOrderRspResultField rather than an
        /// operation-result record. Subscribers of these two events therefore receive a different
        /// record type.
        /// </summary>
        public void raise_OnRspRemoveConditionalOrder(TKSConditionalOrderRspResultField pRemoveConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            RspRemoveConditionalOrder eh = OnRspRemoveConditionalOrder_delegate;
            if (eh != null)
            {
                eh.Invoke(pRemoveConditionalOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        RspSelectConditionalOrder OnRspSelectConditionalOrder_delegate;
        public event RspSelectConditionalOrder OnRspSelectConditionalOrder
        {
            add { this.OnRspSelectConditionalOrder_delegate = (RspSelectConditionalOrder)Delegate.Combine(this.OnRspSelectConditionalOrder_delegate, value); }
            remove { this.OnRspSelectConditionalOrder_delegate = (RspSelectConditionalOrder)Delegate.Remove(this.OnRspSelectConditionalOrder_delegate, value); }
        }

        public void raise_OnRspSelectConditionalOrder(TKSConditionalOrderRspResultField pSelectConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            RspSelectConditionalOrder eh = OnRspSelectConditionalOrder_delegate;
            if (eh != null)
            {
                eh.Invoke(pSelectConditionalOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        /// <summary>
        /// The profit-and-loss group repeats the same event-and-raise pattern with its own delegate
        /// fields. It is independent of the conditional-order events, so a subscriber to one group
        /// receives nothing from the other.
        /// </summary>
        RspInsertProfitAndLossOrder OnRspInsertProfitAndLossOrder_delegate;
        public event RspInsertProfitAndLossOrder OnRspInsertProfitAndLossOrder
        {
            add { this.OnRspInsertProfitAndLossOrder_delegate = (RspInsertProfitAndLossOrder)Delegate.Combine(this.OnRspInsertProfitAndLossOrder_delegate, value); }
            remove { this.OnRspInsertProfitAndLossOrder_delegate = (RspInsertProfitAndLossOrder)Delegate.Remove(this.OnRspInsertProfitAndLossOrder_delegate, value); }
        }

        public void raise_OnRspInsertProfitAndLossOrder(TKSProfitAndLossOrderOperResultField pInsertProfitAndLossOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            RspInsertProfitAndLossOrder eh = OnRspInsertProfitAndLossOrder_delegate;
            if (eh != null)
            {
                eh.Invoke(pInsertProfitAndLossOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        RspModifyProfitAndLossOrder OnRspModifyProfitAndLossOrder_delegate;
        public event RspModifyProfitAndLossOrder OnRspModifyProfitAndLossOrder
        {
            add { this.OnRspModifyProfitAndLossOrder_delegate = (RspModifyProfitAndLossOrder)Delegate.Combine(this.OnRspModifyProfitAndLossOrder_delegate, value); }
            remove { this.OnRspModifyProfitAndLossOrder_delegate = (RspModifyProfitAndLossOrder)Delegate.Remove(this.OnRspModifyProfitAndLossOrder_delegate, value); }
        }

        public void raise_OnRspModifyProfitAndLossOrder(TKSProfitAndLossOrderOperResultField pModifyProfitAndLossOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            RspModifyProfitAndLossOrder eh = OnRspModifyProfitAndLossOrder_delegate;
            if (eh != null)
            {
                eh.Invoke(pModifyProfitAndLossOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        RspRemoveProfitAndLossOrder OnRspRemoveProfitAndLossOrder_delegate;
        public event RspRemoveProfitAndLossOrder OnRspRemoveProfitAndLossOrder
        {
            add { this.OnRspRemoveProfitAndLossOrder_delegate = (RspRemoveProfitAndLossOrder)Delegate.Combine(this.OnRspRemoveProfitAndLossOrder_delegate, value); }
            remove { this.OnRspRemoveProfitAndLossOrder_delegate = (RspRemoveProfitAndLossOrder)Delegate.Remove(this.OnRspRemoveProfitAndLossOrder_delegate, value); }
        }

        /// <summary>
        /// Removal here receives a TKSProfitAndLossOrderRemoveField, while insert, modify and query
        /// in this group receive TKSProfitAndLossOrderOperResultField.
        /// </summary>
        public void raise_OnRspRemoveProfitAndLossOrder(TKSProfitAndLossOrderRemoveField pRemoveProfitAndLossOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            RspRemoveProfitAndLossOrder eh = OnRspRemoveProfitAndLossOrder_delegate;
            if (eh != null)
            {
                eh.Invoke(pRemoveProfitAndLossOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        RspQueryProfitAndLossOrder OnRspQueryProfitAndLossOrder_delegate;
        public event RspQueryProfitAndLossOrder OnRspQueryProfitAndLossOrder
        {
            add { this.OnRspQueryProfitAndLossOrder_delegate = (RspQueryProfitAndLossOrder)Delegate.Combine(this.OnRspQueryProfitAndLossOrder_delegate, value); }
            remove { this.OnRspQueryProfitAndLossOrder_delegate = (RspQueryProfitAndLossOrder)Delegate.Remove(this.OnRspQueryProfitAndLossOrder_delegate, value); }
        }

        public void raise_OnRspQueryProfitAndLossOrder(TKSProfitAndLossOrderOperResultField pQueryProfitAndLossOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAsAttribute(UnmanagedType.U1)] bool bIsLast)
        {

            RspQueryProfitAndLossOrder eh = OnRspQueryProfitAndLossOrder_delegate;
            if (eh != null)
            {
                eh.Invoke(pQueryProfitAndLossOrder, pRspInfo, nRequestID, bIsLast);
            }
        }
        /// <summary>
        /// The Rtn events start here. Each takes a single record with no request number, info
        /// record or last-part flag.
        /// </summary>
        RtnCOSAskSelect OnRtnCOSAskSelect_delegate;
        public event RtnCOSAskSelect OnRtnCOSAskSelect
        {
            add { this.OnRtnCOSAskSelect_delegate = (RtnCOSAskSelect)Delegate.Combine(this.OnRtnCOSAskSelect_delegate, value); }
            remove { this.OnRtnCOSAskSelect_delegate = (RtnCOSAskSelect)Delegate.Remove(this.OnRtnCOSAskSelect_delegate, value); }
        }

        /// <summary>
        /// Forwards a TKSCOSAskSelectField record unchanged; with no handler attached, the call
        /// does nothing.
        /// </summary>
        public void raise_OnRtnCOSAskSelect(TKSCOSAskSelectField pCOSAskSelect)
        {

            RtnCOSAskSelect eh = OnRtnCOSAskSelect_delegate;
            if (eh != null)
            {
                eh.Invoke(pCOSAskSelect);
            }
        }
        RtnCOSStatus OnRtnCOSStatus_delegate;
        public event RtnCOSStatus OnRtnCOSStatus
        {
            add { this.OnRtnCOSStatus_delegate = (RtnCOSStatus)Delegate.Combine(this.OnRtnCOSStatus_delegate, value); }
            remove { this.OnRtnCOSStatus_delegate = (RtnCOSStatus)Delegate.Remove(this.OnRtnCOSStatus_delegate, value); }
        }

        /// <summary>
        /// Forwards a TKSCOSStatusField record. As with every raise method here, nothing is queued
        /// or retained, so a notification that arrives while no handler is attached is dropped.
        /// </summary>
        public void raise_OnRtnCOSStatus(TKSCOSStatusField pCOSStatus)
        {

            RtnCOSStatus eh = OnRtnCOSStatus_delegate;
            if (eh != null)
            {
                eh.Invoke(pCOSStatus);
            }
        }
        RtnPLStatus OnRtnPLStatus_delegate;
        public event RtnPLStatus OnRtnPLStatus
        {
            add { this.OnRtnPLStatus_delegate = (RtnPLStatus)Delegate.Combine(this.OnRtnPLStatus_delegate, value); }
            remove { this.OnRtnPLStatus_delegate = (RtnPLStatus)Delegate.Remove(this.OnRtnPLStatus_delegate, value); }
        }

        /// <summary>
        /// Forwards a TKSPLStatusField record through the same snapshot, null test and invoke
        /// steps.
        /// </summary>
        public void raise_OnRtnPLStatus(TKSPLStatusField pPLStatus)
        {

            RtnPLStatus eh = OnRtnPLStatus_delegate;
            if (eh != null)
            {
                eh.Invoke(pPLStatus);
            }
        }

    
        /// <summary>
        /// Overridable cleanup hook. It is empty, so calling Dispose neither releases the native
        /// pointers nor clears any event subscription; any cleanup has to come from an override.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        /// <summary>
        /// Public entry of the dispose pattern. Calling it more than once only repeats the empty
        /// cleanup call.
        /// </summary>
        public void Dispose()
        {
            // Passes true to mark an explicit call rather than finalization, which is the
            // convention the parameter follows in the standard pattern.
            this.Dispose(true);
            // Tells the runtime not to run a finalizer for this object. The class declares none,
            // so this affects only a finalizer added by a derived class.
            GC.SuppressFinalize(this);
        }
    }

}
