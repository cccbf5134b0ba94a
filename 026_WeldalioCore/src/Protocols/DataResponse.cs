/*
 * Base for server responses: subclasses decode a binary pack, export it again, render it as XML or
 * as one merged DataTable, and reset. The base keeps the originating request, instance ID, receive
 * time and timeout flag.
 */
using System;
using System.Data;

namespace Weldalio.Core.Protocols
{
    public abstract class DataResponse : IResponse
    {
        private DataRequest m_request;

        private readonly bool m_isBadSesponse;

        private readonly DataPushKey _pushKey;


        private bool _isTimeOutResponse = false;


        /// <summary>
        /// Stays -1 until assigned, while a request's InstanceID starts at 0.
        /// </summary>
        private int m_instanceID = -1;

        /// <summary>
        /// Holds DateTime.MinValue until something sets ReceiveTime.
        /// </summary>
        private DateTime m_receiveTime; // 应答时间

        private readonly bool _isPushResponse;

        public abstract DataTable AsMergedSingleDataTable();

        public abstract string ToXml();

        public abstract void FromBinaryPack(BinaryPack binary_pack);

        public abstract BinaryPack ExportBinaryPack();

        public DataRequest Request
        {
            get => m_request;
            set => m_request = value;
        }


        public virtual bool IsBad => m_isBadSesponse;


        public virtual int InstanceID
        {
            get => m_instanceID;
            set => m_instanceID = value;
        }

        /// <summary>
        ///     应答时间
        /// </summary>
        public DateTime ReceiveTime
        {
            get => m_receiveTime;
            set => m_receiveTime = value;
        }



        public virtual bool IsPushResponse => _isPushResponse;

        public virtual DataPushKey PushKey => _pushKey;
        public bool IsTimeOutResponse { get => _isTimeOutResponse; set => _isTimeOutResponse = value; }



        public abstract void Reset();
    }
}
