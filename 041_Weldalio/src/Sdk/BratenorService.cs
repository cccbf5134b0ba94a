/*
 * Records user actions as analytics events and passes them on. A caller supplies a page and action
 * names, and SendAction runs StartTask on the calling thread or on a thread pool task. StartTask
 * builds a model under a lock and either parks it in BratenorData.CachedData (lazy) or serializes
 * it at once. It serializes through the ToMe handler when one is attached and through BratenorData
 * otherwise. PushWeldalio then raises FromBratenor and hands the text to DataCenter when analytics
 * is enabled.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public class BratenorService
    {
        private bool isenablecbas;
        /// <summary>
        /// This is ORed with each call's own flag, so while it stays true every push is marked
        /// immediate whatever the caller passes.
        /// </summary>
        public static bool IsSendRightNow { get; set; } = true;
        public static readonly BratenorService Current = new BratenorService();
        public bool isenableblur;
        /// <summary>
        /// When set, its returned string replaces the default BratenorData serialization.
        /// </summary>
        public event TransferHandler ToMe = null;
        public event MonitorBratenorHandler FromBratenor;

        public delegate string TransferHandler(BratenorModel model);
        public delegate void MonitorBratenorHandler(int bratenorId, int requestId, string value);
        public static BratenorModel BratenorModel = new BratenorModel();
        public void SendPathAction()
        {
            // The first path entry becomes the page and the rest become action names, so a path of
            // Home, Trade, Buy sends page Home with actions Trade and Buy.
            var actionname = BratenorData.curpagepath.Skip(1).ToArray();
            // Synchronous, not lazy, and forced immediate.
            SendAction(24578, BratenorData.curpagepath[0], false, true, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Action, null, false, false, true, actionname);
        }
        public void SendPathActionLazy()
        {
            var actionname = BratenorData.curpagepath.Skip(1).ToArray();
            // Same as SendPathAction, but the event goes into BratenorData.CachedData instead of being
            // sent.
            SendAction(24578, BratenorData.curpagepath[0], false, true, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Action, null, false, true, true, actionname);
        }
        /// <summary>
        /// With isasync the work is queued through Task.Factory.StartNew and not awaited, so the
        /// caller returns before the event is built and exceptions stay on that task.
        /// </summary>
        public void SendAction(int id, string page, bool needcachepage, bool isPath, BratenorInputDevice optype, BratenorUserInput inputtype, BratenorBurying buryingtype, Dictionary<string, string> keyvaluepair, bool isasync, bool islazy, bool isrightnow, params string[] actionname)
        {
            if (isasync)
            {
                Task.Factory.StartNew((Action)(() =>
                {
                    StartTask(id, page, needcachepage, isPath, optype, inputtype, buryingtype, keyvaluepair, islazy, isrightnow, actionname);
                }));
            }
            else
            {
                StartTask(id, page, needcachepage, isPath, optype, inputtype, buryingtype, keyvaluepair, islazy, isrightnow, actionname);
            }

        }
        /// <summary>
        /// Guards StartTask so that concurrent async sends do not interleave their use of the
        /// shared BratenorData state.
        /// </summary>
        private object lockobj = new object();
        /// <summary>
        /// An event is built only when the cache flag is set, the page is the first entry of the
        /// current path, or it is the global page; any other call does nothing.
        /// </summary>
        private void StartTask(int id, string page, bool needcachepage, bool isPath, BratenorInputDevice optype, BratenorUserInput inputtype, BratenorBurying buryingtype, Dictionary<string, string> keyValuePair, bool islazy, bool isrightnow = false, params string[] actionname)
        {
            // Serializes use of the shared BratenorData state across async callers.
            lock(lockobj)
            if ((needcachepage || page.Equals(BratenorData.curpagepath[0])) || page.Equals(PageNames.GlobalPage))
            {
                BratenorModel bm = BratenorModel.InitState(islazy);
                bm.Id = id;
                bm.BratenorInputDevice = optype;
                bm.BratenorUserInput = inputtype;
                bm.BratenorBurying = buryingtype;
                bm.Security = BratenorData.CurrentSecurity;
                // Null or empty names are dropped before the page goes in front, so page Home with
                // actions "" and Buy gives the path Home, Buy.
                bm.Path = new List<string>(actionname.Where(it => !string.IsNullOrEmpty(it)));
                bm.Path.Insert(0, page);
                bm.KeyValuePair = keyValuePair;
                bm.IsPath = isPath;
                if (islazy)
                {
                    BratenorData.CachedData.Add(bm);

                }
                else
                {
                    BratenorData.DealWithLazyFields(bm);
                    if (ToMe != null)
                    {
                        var json = ToMe(bm);
                        PushWeldalio(id, json, (IsSendRightNow || isrightnow));
                    }
                    else
                    {
                        BratenorData.ConvertToStatic(bm);
                        var sb = BratenorData.GetData();
                        PushWeldalio(id, sb.ToString(), (IsSendRightNow || isrightnow));
                    }
                    // Input values are cleared only after a sent event, so the next event does not
                    // carry them; lazy events leave them in place.
                    foreach (BratenorField item in BratenorData.InputKeyValuePairs)
                    {
                        item.Value = string.Empty;
                    }
                }
            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await the push, and FromBratenor fires with
        /// request id 1507 even when analytics is disabled.
        /// </summary>
        private async void PushWeldalio(int id, string value, bool isrightnow = false)
        {
            FromBratenor?.Invoke(id, 1507, value);
            if (DataCenter.Current.BratenorEnabled)
                await DataCenter.Current.PushBratenor(value, isrightnow);

        }
    }
}
