/*
 * Carries one recorded user action as plain properties: a sequence number, time, environment
 * strings, security identifiers, key and mouse input, a burying type, extra key-value pairs and a
 * path. InitState fills the sequence number, time, theme, QsId, versions, mark and security values
 * from BratenorData, invoking its providers at that moment. It leaves the input, burying, user,
 * pair and path properties at their field defaults. Every property has a public setter, so any
 * value can still be changed after construction.
 */
namespace Weldalio.Bratenor
{
    using Weldalio.Core;
    using Weldalio.Core.DataModel;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// One recorded user action. The field defaults apply only when a record is built without
    /// InitState; InitState overwrites most of them from BratenorData.
    /// </summary>
    public class BratenorModel 
    {
        /// <summary>
        /// Set from BratenorData.GetOpNo by InitState, so it runs from 1 to 1000000 and then
        /// restarts.
        /// </summary>
        private int no;
        private long opTime;
        private string theme = "dark";
        /// <summary>
        /// The literal string "NULL", not a null reference. InitState does not set UserId, so
        /// records it builds keep this value unless it is assigned later.
        /// </summary>
        private string userId = "NULL";
        private string qsId = "200";
        private string osVersion = "uos";
        private string softWareVersion = "1.5.1.0";
        /// <summary>
        /// Unlike the string fields above, the security fields start as null.
        /// </summary>
        private string securityCode;
        private string securityMarket;
        private string mark = "hevofuture";
        private Dictionary<string, string> keyValuePair = new Dictionary<string, string>();
        /// <summary>
        /// Points at the shared NoneKey and NoneMouse instances. Mutating a record's input in
        /// place, instead of assigning a new object, changes the default for all records.
        /// </summary>
        private BratenorKeyInput keyInput = Weldalio.Bratenor.BratenorKeyInput.NoneKey;
        private BratenorMouseInput mouseInput = Weldalio.Bratenor.BratenorMouseInput.NoneMouse;
        /// <summary>
        /// Left at its type's default; InitState does not assign it.
        /// </summary>
        private BratenorBurying buryingType;
        private List<string> path = new List<string>();
        
        public int No
        {
            get
            {
                return this.no;
            }
            set
            {
                this.no = value;
            }
        }
        
        public long OpTime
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
        
        public string Theme
        {
            get
            {
                return theme;
            }
            set
            {
                theme = value;
            }
        }
        
        public string UserId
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
        
        public string QsId
        {
            get
            {
                return this.qsId;
            }
            set
            {
                this.qsId = value;
            }
        }
        
        public string OsVersion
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
        
        public string SoftWareVersion
        {
            get
            {
                return softWareVersion;
            }
            set
            {
                softWareVersion = value;
            }
        }
        
        public string Security_Code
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
        
        public string Security_Market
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
        
        public string Mark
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
        
        public Dictionary<string,string> KeyValuePair
        {
            get
            {
                return keyValuePair;
            }
            set
            {
                keyValuePair = value;
            }
        }
        
        public BratenorKeyInput BratenorKeyInput
        {
            get
            {
                return keyInput;
            }
            set
            {
                keyInput = value;
            }
        }
        
        public BratenorMouseInput BratenorMouseInput
        {
            get
            {
                return mouseInput;
            }
            set
            {
                mouseInput = value;
            }
        }
        
        public BratenorBurying BratenorBurying
        {
            get
            {
                return buryingType;
            }
            set
            {
                buryingType = value;
            }
        }
        
        public List<string> Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }
        
        /// <summary>
        /// Builds a record with the next sequence number and the current values of BratenorData's
        /// settings. isLazy is passed only to the OpTime provider.
        /// </summary>
        public static BratenorModel InitState(bool isLazy)
        {
            // The initializer runs in the order written, so the sequence number is taken first. If
            // a later provider such as QsId throws, that number is used up and no record is
            // returned. Version and mark values are copied even when null, replacing the field
            // defaults.
            return new BratenorModel
                   {
                       No = BratenorData.GetOpNo(),
                       QsId = BratenorData.QsId(),
                       OpTime = BratenorData.OpTime(isLazy),
                       OsVersion = BratenorData.OsVersion,
                       SoftWareVersion = BratenorData.SoftwareVersion,
                       Mark = BratenorData.Mark,
                       Theme = BratenorData.ThemeType(),
                       Security_Code = BratenorData.Security_Code(),
                       Security_Market = BratenorData.Security_Market()
                   };
        }
    }
}
