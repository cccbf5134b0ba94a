/*
 * Pairs a string-producing Func with a list of status names. BratenorData keeps a list of these as
 * its status rules.
 */
namespace Weldalio.Bratenor
{
    using Weldalio.Core;
    using Weldalio.Core.DataModel;
    using Weldalio.Util;
    using System;
    using System.Collections.Generic;
    using System.Xml.XPath;
    
    
    public class GlobalStatus
    {
        /// <summary>
        /// Defaults to returning the empty string, so calling Func on a new instance does not
        /// throw.
        /// </summary>
        private Func<String> func = () => string.Empty;
        
        private List<string> statusNameList = new List<string>();
        
        public Func<String> Func
        {
            get
            {
                return func;
            }
            set
            {
                func = value;
            }
        }
        
        public List<string> StatusNameList
        {
            get
            {
                return statusNameList;
            }
            set
            {
                statusNameList = value;
            }
        }
    }
}
