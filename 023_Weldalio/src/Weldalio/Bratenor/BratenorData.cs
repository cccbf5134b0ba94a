/*
 * Holds process-wide settings and callbacks that BratenorModel.InitState reads each time it builds
 * a record. Fixed strings such as the mark and versions sit beside Func providers for per-record
 * values such as time, theme, QsId and security. InitState invokes the providers at that moment,
 * so each record gets their current results rather than values fixed at setup. The class also
 * holds flags, a public cache list and status rules. Two events pass a string and a right-now flag
 * to subscribers through the internal raise methods, and GetOpNo hands out increasing sequence
 * numbers using Interlocked.
 */
namespace Weldalio.Bratenor
{
    using Weldalio.Core;
    using Weldalio.Core.DataModel;
    using Weldalio.Util;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Xml.XPath;
    
    
    public static class BratenorData
    {
        
        /// <summary>
        /// Copied into each record by InitState. The default equals BratenorModel's own mark
        /// default, so records carry the same mark whether or not InitState built them, until this
        /// is changed.
        /// </summary>
        private static string mark = "hevofuture";
        
        /// <summary>
        /// Each entry pairs a string-producing Func with a list of status names. The property
        /// setter replaces the whole list, so anyone holding the old list stops seeing later
        /// changes.
        /// </summary>
        private static List<GlobalStatus> statusFuncRules = new List<GlobalStatus>();
        
        private static bool isSendRightNow = false;
        
        private static bool isBratenorEnabled  = true;
        
        public static List<BratenorModel> CachedData = new List<BratenorModel>();
        
        private static int opNo = 0;
        
        /// <summary>
        /// Null until assigned, and the same holds for osVersion. InitState copies both as they
        /// are, so a record built before assignment gets null, which replaces BratenorModel's
        /// version defaults.
        /// </summary>
        private static string softwareVersion;
        
        private static string osVersion;
        
        public static string Mark
        {
            get
            {
                return mark;
            }
            set
            {
                mark = value;
            }
        }
        
        /// <summary>
        /// The Func providers start as null and must be assigned before BratenorModel.InitState runs,
        /// or invoking them throws NullReferenceException.
        /// </summary>
        private static Func<String> userId;
        
        /// <summary>
        /// The bool argument is the isLazy flag passed through from BratenorModel.InitState.
        /// </summary>
        private static Func<Boolean, long> opTime;
        
        private static Func<String> themeType;
        
        private static Func<String> qsId;
        
        private static Func<String> securityCode;
        
        private static Func<String> securityMarket;
        
        public static List<GlobalStatus> StatusFuncRules
        {
            get
            {
                return statusFuncRules;
            }
            set
            {
                statusFuncRules = value;
            }
        }
        
        public static bool IsSendRightNow
        {
            get
            {
                return isSendRightNow;
            }
            set
            {
                isSendRightNow = value;
            }
        }
        
        public static bool IsBratenorEnabled 
        {
            get
            {
                return isBratenorEnabled ;
            }
            set
            {
                isBratenorEnabled  = value;
            }
        }
        
        public static string SoftwareVersion
        {
            get
            {
                return softwareVersion;
            }
            set
            {
                softwareVersion = value;
            }
        }
        
        public static string OsVersion
        {
            get
            {
                return osVersion;
            }
            set
            {
                osVersion = value;
            }
        }
        
        public static Func<String> UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }
        
        public static Func<Boolean, long> OpTime
        {
            get
            {
                return opTime; 
            }
            set
            {
                opTime = value;
            }
        }
        
        public static Func<String> ThemeType
        {
            get
            {
                return themeType;
            }
            set
            {
                themeType = value;
            }
        }
        
        public static Func<String> QsId
        {
            get
            {
                return qsId;
            }
            set
            {
                qsId = value;
            }
        }
        
        public static Func<String> Security_Code
        {
            get
            {
                return securityCode;
            }
            set
            {
                securityCode = value;
            }
        }
        
        public static Func<String> Security_Market
        {
            get
            {
                return securityMarket;
            }
            set
            {
                securityMarket = value;
            }
        }
        
        public static event Action<string, bool> OnPushBratenor;
        
        public static event Action<string, bool> OnPushHardwareBratenor;
        
        /// <summary>
        /// The null-conditional invoke reads the event delegate once. Raising with no subscribers
        /// does nothing, and a handler removed concurrently cannot lead to a call on null.
        /// </summary>
        internal static void RaisePushBratenor(string data, bool rightNow)
        {
            OnPushBratenor?.Invoke(data, rightNow);
        }
        
        internal static void RaisePushHardwareBratenor(string data, bool rightNow)
        {
            OnPushHardwareBratenor?.Invoke(data, rightNow);
        }
        
        /// <summary>
        /// Returns sequence numbers starting at 1. Increment is atomic, so concurrent callers get
        /// distinct values below the limit.
        /// </summary>
        internal static int GetOpNo()
        {
            int next = Interlocked.Increment(ref opNo);
            // Wrap rule, traced single-threaded: with opNo at 999999 the increment yields 1000000.
            // Exchange then stores 0 and returns the 1000000 it replaced, and the following call
            // yields 1. Numbers therefore run from 1 to 1000000 and then repeat.
            if (next >= 1000000)
            {
                return Interlocked.Exchange(ref opNo, 0);
            }
            return next;
        }
    }
}
