/*
 * Provides a WPF UserControl base whose security list can be fetched on demand from an injected
 * delegate. It also provides an event-args type that carries a security list together with a mark
 * of any type.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public class CheckSettingBaseControl : UserControl
    {
        List<Security> _scurities = new List<Security>();
        /// <summary>
        /// When GetSecuritiesHandler is set, every read calls it and caches the result in
        /// _scurities. When it is null, the last list that was set or fetched is returned.
        /// </summary>
        public virtual List<Security> Securities { get { if (GetSecuritiesHandler != null) {
                    _scurities = GetSecuritiesHandler.Invoke();
                    return _scurities;
                }
                return _scurities;
            } set { _scurities = value; } }
        protected Func<List<Security>> _getSecuritiesHandler;
        public virtual Func<List<Security>> GetSecuritiesHandler { get { return _getSecuritiesHandler; } set { _getSecuritiesHandler = value; } }
    }
    public class CheckSettingArgs<MarkT> : EventArgs
    {
        public readonly List<Security> securities;
        public readonly MarkT mark;
        public CheckSettingArgs(List<Security> securities, MarkT mark)
        {
            this.securities = securities;
            this.mark = mark;
        }

    }
}
