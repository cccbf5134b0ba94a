/*
 * Holds one notification as the notification center stores and shows it, keeping its creation time
 * as text in BuildTime and parsing it into Time on each read. The main constructor fills an empty
 * time with the server time in TimeFormatProvider format, and the copy constructor turns any
 * INotifyData into this class. Static helpers parse the function JSON, read a valid-time number
 * and hide a window.
 */
using Weldalio.Context.Misc;
using System;
using System.Text.Json;

namespace Weldalio.Sdk
{
    public class NotifyData:INotifyData
    {
		public string Title { get; set; } = string.Empty;
		public string Message { get; set; } = string.Empty;
		public string Url { get; set; } = string.Empty;
		/// <summary>
		/// Get-only, so only the constructors set it; Time is derived from it.
		/// </summary>
		public string BuildTime { get; } = string.Empty;
		/// <summary>
		/// Public field, exposed to the interface as GropuType.
		/// </summary>
		public int Type = NotificationTypes.None;
		public string Funcation { get; set; } = string.Empty;
		public string Expand1 { get; set; } = string.Empty;
		public string Expand2 { get; set; } = string.Empty;
		public string ValidTime { get; set; } = string.Empty;
        public bool IsPopu { get; set; }
		public string PushId { get; set; } = "none";
		public bool IsRead {  get; set; }

		/// <summary>
		/// True for null, empty or "none", which is the constructor's default.
		/// </summary>
		public bool IsDefaultPushId => string.IsNullOrEmpty(PushId) || PushId == "none";

		public string ImgUrl { get; set; } = string.Empty;

		public bool IsRichText
		{
			// The match ignores case, so "PT" also counts; setting false overwrites Expand1 with
			// an empty string, whatever it held before.
			get { return !string.IsNullOrEmpty(Expand1) && Expand1.Equals("pt", StringComparison.CurrentCultureIgnoreCase); }
			set { Expand1 = value ? "pt" : ""; }
		}

		public NotifyData(int type, string title, string mes, string url, string time = "", string pushid = "none", string validtime = "", string funcation = "", string expand1 = "", string expand2 = "", bool ispopu = false)
        {
            if(string.IsNullOrEmpty(time))
            {
                // Formatted with TimeFormatProvider, so the exact parse in Time can read it back.
                time = NewProtocol.DataCenter.ServerTimeV2.ToString(TimeFormatProvider);
            }
            
            BuildTime = time;
            Title = title;
            Message = mes;
            Url = url;
            PushId = pushid;
            Funcation = funcation;
            ValidTime = validtime;
            Expand1 = expand1;
            Expand2 = expand2;
            Type = type;
            IsPopu = ispopu;
        }

        /// <summary>
        /// Reads fun_name, fun_act and fun_data from a JSON object; JsonElement.ToString gives a
        /// string's value, or the raw JSON for other kinds. On invalid JSON or a missing property
        /// it returns the object with whatever was filled in before the failure.
        /// </summary>
        public static FunData GetFunction(string value)
        {
            FunData fun = new FunData();
            try
            {
                using JsonDocument document = JsonDocument.Parse(value);
                JsonElement root = document.RootElement;
                fun.fun_name = root.GetProperty("fun_name").ToString();
                fun.fun_act = root.GetProperty("fun_act").ToString();
                fun.fun_data = root.GetProperty("fun_data").ToString();
            }
            catch(Exception ex)
            {
                return fun;
            }
            return fun;
        }

        /// <summary>
        /// Hides the window whose Deactivated event it handles: the message center attaches it to
        /// its window so that the window hides when the user leaves it, and takes it off while its own
        /// confirmation dialogs are open.
        /// </summary>
        public static void HiddenEvent(object sender, EventArgs e)
        {
            (sender as System.Windows.Window)?.Hide();
        }

        /// <summary>
        /// Returns the parsed integer and otherwise 3: "10" gives 10, while "", null or "abc" give
        /// 3.
        /// </summary>
        public static int GetIntValidTime(string time)
        {
            if(!string.IsNullOrEmpty(time))
            {
                int seconds;
                if(int.TryParse(time, out seconds))
                {
                    return seconds;
                }
            }
            return 3;            
        }

		public NotifyData(INotifyData data)
		{
			BuildTime = data.BuildTime;
			Title = data.Title;
			Message = data.Message;
			Url = data.Url;
			PushId = data.PushId;
			Funcation = data.Funcation;
			Expand1 = data.Expand1;
			Expand2 = data.Expand2;
			ValidTime = data.ValidTime;
			Type = data.GropuType;
			IsPopu = data.IsPopu;
            IsRead = data.IsRead;
		}

		/// <summary>
		/// Parsed again on every read. In a custom format "/" stands for the culture's date
		/// separator, and the constructor formats with the same current culture, so the two agree.
		/// If the exact parse fails, a general parse is tried; if that also fails, the current
		/// server time is returned, which changes from one read to the next.
		/// </summary>
		public DateTime Time
		{
			get
			{
                try
                {
                    return DateTime.ParseExact(BuildTime, TimeFormatProvider, System.Globalization.CultureInfo.CurrentCulture);
				}
				catch
                {
                    DateTime result;
                    if(DateTime.TryParse(BuildTime, out result))
                    {
                        return result;
                    }
                    else
                    {
                        return NewProtocol.DataCenter.ServerTimeV2;
                    }                    
				}
			}
		}

        public static readonly string TimeFormatProvider = "yyyy/MM/dd HH:mm:ss";

        public int GropuType
        {
            get
            {
                return Type;
            }
        }
    }
}
