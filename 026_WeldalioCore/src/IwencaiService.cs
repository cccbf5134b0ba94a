/*
 * Holds plain data containers for field descriptors, quotation tables and security lists, plus a
 * service class whose only shown behaviour is releasing its native iwencai_service object on
 * disposal. IwencaiQuotationTableData and IwencaiSecuritiesData store the lists and dictionaries
 * handed to their constructors by reference, so later changes made through either the caller's
 * variables or the properties are seen by both. IwencaiService follows the standard dispose
 * pattern: the public Dispose runs the protected overload with true and then suppresses
 * finalization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Weldalio.Core
{
    public class IwencaiFieldData
    {
        private string _name = default(string);
        private string _keyindex = default(string);
        private string _timespan = default(string);
        /// <summary>
        /// Stores the three strings as given, with no null or empty checks; isNotCached starts
        /// false here, which is also what a bool field would hold by default.
        /// </summary>
        public IwencaiFieldData(string name, string keyindex, string timespan)
        {
            isNotCached = false;
            _name = name;
            _keyindex = keyindex;
            _timespan = timespan;
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string keyindex
        {
            get { return _keyindex; }
            set { _keyindex = value; }
        }
        public string timespan
        {
            get { return _timespan; }
            set { _timespan = value; }
        }
        public bool isNotCached;
    };

    public class IwencaiQuotationTableData
    {
        /// <summary>
        /// The outer key is a string and the inner key an int, each mapping to an untyped object,
        /// so readers must cast values themselves; nothing in this class ties these keys to the
        /// securities or fields lists.
        /// </summary>
        private Dictionary<string, Dictionary<int, object>> _data = default(Dictionary<string, Dictionary<int, object>>);
        private List<IwencaiFieldData> _fields = default(List<IwencaiFieldData>);
        private List<string> _securities = default(List<string>);
        public IwencaiQuotationTableData(List<string> securities, Dictionary<string, Dictionary<int, object>> data, List<IwencaiFieldData> fields)
        {
            _securities = securities;
            _data = data;
            _fields = fields;
        }
        public Dictionary<string, Dictionary<int, object>> data
        {
            get { return _data; }
            set { _data = value; }
        }
        public List<IwencaiFieldData> fields
        {
            get { return _fields; }
            set { _fields = value; }
        }
        public List<string> securities
        {
            get { return _securities; }
            set { _securities = value; }
        }
    };


    public class IwencaiSecuritiesData
    {
        private List<string> _chunks_info = default(List<string>);
        private List<string> _securities = default(List<string>);
        private string _errorcode = default(string);
        private string _errormsg = default(string);
        public IwencaiSecuritiesData(List<string> securities, string errorcode, string errormsg, List<string> chunks_info)
        {
            _securities = securities;
            _errorcode = errorcode;
            _errormsg = errormsg;
            _chunks_info = chunks_info;
        }
        public List<string> chunks_info
        {
            get { return _chunks_info; }
            set { _chunks_info = value; }
        }
        public List<string> securities
        {
            get { return _securities; }
            set { _securities = value; }
        }

        public string errorcode
        {
            get { return _errorcode; }
            set { _errorcode = value; }
        }
        public string errormsg
        {
            get { return _errormsg; }
            set { _errormsg = value; }
        }
    };

    public class IwencaiService : Weldalio.Core.IService, IDisposable
    {
        /// <summary>
        /// Only the disposing path frees anything; with disposing false the method does nothing.
        /// The empty try with the release in finally keeps the native Dispose call from being cut
        /// short by a thread abort on .NET Framework, and the bool is marshalled as a single byte.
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
                    native_iwencai_service.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private readonly weldalio_cpp.iwencai_service native_iwencai_service;
    };

}
