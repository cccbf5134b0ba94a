/*
 * Publishes one BratenorField per record field number as static members, so code can refer to a
 * field by name and read its id through UUID. Most are private readonly instances exposed through
 * get-only properties, which hand out the same object on every access. Security_Code,
 * Security_Market, Op_Type and Input_Type are public fields instead and can be reassigned. Because
 * each instance's Value is settable, writing Value through any of these members changes it for
 * every other reader of that field.
 */
namespace Weldalio.Bratenor
{
    /// <summary>
    /// Catalog of field numbers: 1 to 20, and 9999 for Mark.
    /// </summary>
    public static class BratenorFields
    {
        /// <summary>
        /// Returns the instance built in the field initializer below. Static initializers run
        /// before the first access to the class, so the result is never null here.
        /// </summary>
        public static BratenorField Op_No
        {
            get
            {
                return opNo;
            }
        }

        public static BratenorField Op_Time
        {
            get
            {
                return opTime;
            }
        }

        public static BratenorField Action_Name
        {
            get
            {
                return actionName;
            }
        }

        public static BratenorField Key_Input
        {
            get
            {
                return keyInput;
            }
        }

        public static BratenorField Mouse_Input
        {
            get
            {
                return mouseInput;
            }
        }

        public static BratenorField Theme_Type
        {
            get
            {
                return themeType;
            }
        }

        public static BratenorField Is_Delegate
        {
            get
            {
                return isDelegate;
            }
        }

        public static BratenorField User_ID
        {
            get
            {
                return userId;
            }
        }

        public static BratenorField Qs_ID
        {
            get
            {
                return qsId;
            }
        }

        public static BratenorField OS_Version
        {
            get
            {
                return osVersion;
            }
        }

        public static BratenorField Software_Version
        {
            get
            {
                return softwareVersion;
            }
        }

        public static BratenorField Burying_Type
        {
            get
            {
                return buryingType;
            }
        }

        public static BratenorField Extra_01
        {
            get
            {
                return extra01;
            }
        }

        public static BratenorField Extra_02
        {
            get
            {
                return extra02;
            }
        }

        public static BratenorField Extra_03
        {
            get
            {
                return extra03;
            }
        }

        public static BratenorField Extra_Fields
        {
            get
            {
                return extraFields;
            }
        }

        public static BratenorField Mark
        {
            get
            {
                return mark;
            }
        }

        /// <summary>
        /// Ids 1 to 12 are held privately below. Ids 13 to 15 and 20 are public fields further
        /// down, and 16 to 19 are the extras.
        /// </summary>
        private static readonly BratenorField opNo = new BratenorField(1);        //用户操作序号。从1开始，按操作顺序即使编号

        private static readonly BratenorField opTime = new BratenorField(2);      //用户操作时间。按UTC+0时区记录操作时间（毫秒）。用户所在软件服务器与PC时间不同步问题。对于后台操作，即用户不在PC前操作，同一设备ID的上一条记录时间为操作时间expected_time, 按规则进行填充, 含操作时间的记录上传后，后台IDC会进行重新处理. 

        private static readonly BratenorField actionName = new BratenorField(3);  //操作名称。中文名称，如触发add_button按钮的操作命名为“添加按钮按钮”
        
        private static readonly BratenorField keyInput = new BratenorField(4);    //键盘操作

        private static readonly BratenorField mouseInput = new BratenorField(5);  //鼠标操作
        
        private static readonly BratenorField themeType = new BratenorField(6);   //主题类型,默认为深色，取值：dark/light

        private static readonly BratenorField isDelegate = new BratenorField(7);     //是否为委托事件,委托事件的操作是系统自动执行的。设置为0表示用户触发事件

        private static readonly BratenorField userId = new BratenorField(8);     //用户ID.一般为用户的账号

        private static readonly BratenorField qsId = new BratenorField(9);

        private static readonly BratenorField osVersion = new BratenorField(10);    //操作系统版本

        private static readonly BratenorField softwareVersion = new BratenorField(11);    // 软件版本

        private static readonly BratenorField buryingType = new BratenorField(12); // 采集点类型,不属于Extra_Fields 取值：basic / hardware , 默认为basic（基本采集点）hardware（硬件特征采集点）

        /// <summary>
        /// Not readonly, unlike the private fields around it. Assigning a new BratenorField here
        /// replaces the catalog entry for every later reader.
        /// </summary>
        public static BratenorField Security_Code = new BratenorField(14);    // 证券代码

        public static BratenorField Security_Market = new BratenorField(15);   //证券市场，取值：sse/sse_virtual/szse/szse_virtual

        // The input device and the input kind of the older record rule (BratenorData).
        public static BratenorField Op_Type = new BratenorField(13);
        /// <summary>
        /// Id 20 comes after the extras' 16 to 19 in number, though it is declared before them.
        /// </summary>
        public static BratenorField Input_Type = new BratenorField(20);

        /// <summary>
        /// The three extras carry no fixed meaning in this code; their ids 16 to 18 follow the
        /// security fields.
        /// </summary>
        private static readonly BratenorField extra01 = new BratenorField(16);     // 补充字段1

        private static readonly BratenorField extra02 = new BratenorField(17);     // 补充字段2

        private static readonly BratenorField extra03 = new BratenorField(18);     // 补充字段3

        private static readonly BratenorField extraFields = new BratenorField(19);   //上述字段中不包含的字段，可以通过aaa=bbb&ccc=ddd的格式补充，aaa,ccc为key,bbb,ddd为value
        
        /// <summary>
        /// Its number stands apart from the 1 to 20 run. Its Value is separate from the
        /// BratenorData.Mark string, which this class does not read.
        /// </summary>
        private static readonly BratenorField mark = new BratenorField(9999);
    }
}
