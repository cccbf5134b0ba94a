using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The trading session the quotes client shares with the order client (xiadan): whether an
    /// account is logged in, which one, the two windows' handles, the messages queued for the order
    /// window until it runs, the current holdings' position lines and the code-to-market and
    /// related-security lookups the pages fill in. Setting the login flag or the order window's
    /// handle to a new value raises <see cref="IsLoginChanged"/> or <see cref="XiadanHandlerChanged"/>.
    /// </summary>
    public class trader_instance
    {
        /// <summary>The running session; a product with a session of its own (the B2B editions') puts it in at its start.</summary>
        public static trader_instance instance = new trader_instance();

        public static trader_instance get_instance()
        {
            return instance;
        }

        public static event Action IsLoginChanged;

        public static event Action XiadanHandlerChanged;

        /// <summary>An event the order client reported (its id and text), handed on by <see cref="do_invoke"/>.</summary>
        public event Action<int, string> Invoked;

        private bool _is_loging;

        private int _handle_xiadan;

        public bool is_loging
        {
            get { return _is_loging; }
            set
            {
                if (_is_loging == value) return;
                _is_loging = value;
                IsLoginChanged?.Invoke();
            }
        }

        /// <summary>The order client's window (0 while none runs).</summary>
        public int handle_xiadan
        {
            get { return _handle_xiadan; }
            set
            {
                if (_handle_xiadan == value) return;
                _handle_xiadan = value;
                XiadanHandlerChanged?.Invoke();
            }
        }

        /// <summary>The main window, the sender of the messages to the order client.</summary>
        public int handle_mainwindow;

        /// <summary>The logged-in trading account.</summary>
        public string account_trade_code = string.Empty;

        /// <summary>Messages for the order client, kept until its window is there to take them.</summary>
        public ConcurrentQueue<trader_req_queue> m_list_xiadan_queue = new ConcurrentQueue<trader_req_queue>();

        /// <summary>Market of a code, as the pages last resolved it.</summary>
        public ConcurrentDictionary<string, string> m_code_to_market = new ConcurrentDictionary<string, string>();

        /// <summary>The related index (market or industry) each security's overlay resolved.</summary>
        public ConcurrentDictionary<Security, Security> m_sec_to_relate_sec = new ConcurrentDictionary<Security, Security>();

        /// <summary>Names of securities as the quotes replies gave them.</summary>
        public ConcurrentDictionary<Security, string> m_sec_to_name = new ConcurrentDictionary<Security, string>();

        /// <summary>The two prices of each held code's position line (by code).</summary>
        public ConcurrentDictionary<string, KeyValuePair<double, double>> m_dic_position = new ConcurrentDictionary<string, KeyValuePair<double, double>>();

        public void do_invoke(int evt, string data)
        {
            Invoked?.Invoke(evt, data);
        }
    }
}
