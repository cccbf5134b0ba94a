using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The danmaku state shared by every chart: the canvases the comments are drawn on, the open
    /// switch, the user's own choice (saved under "danmaku/is_open"), the playing state the views
    /// share and the id that numbers each request's batch. DanmakuView, the chart widgets, the danmaku
    /// widget and controller read it.
    /// </summary>
    public class DanmakuInstance
    {
        public static readonly DanmakuInstance instance = new DanmakuInstance();

        public static DanmakuInstance get_instance()
        {
            return instance;
        }

        /// <summary>The canvas of the trend chart shown now: the views draw their comments here.</summary>
        public Canvas cur_danmaku_canvas;
        public Canvas cur_animation_canvas;
        /// <summary>Every danmaku canvas a chart made (cleared together).</summary>
        public List<Canvas> list_all_canvas = new List<Canvas>();
        /// <summary>Where the send tips pop up.</summary>
        public UIElement target_element;
        /// <summary>The danmaku view of each chart widget.</summary>
        public Dictionary<FrameworkElement, DanmakuView> dic_wid_to_danmaku_view = new Dictionary<FrameworkElement, DanmakuView>();
        /// <summary>The animations' frame rate; 0 leaves WPF's own.</summary>
        public int damaku_rate;
        /// <summary>1 idle, 0 a batch playing, -1 hidden (DanmakuView's states).</summary>
        public int m_is_has_finish = 1;
        public bool is_danmaku_open;
        /// <summary>Whether the user left the danmaku open.</summary>
        public bool is_user_open_danmaku = (personal_center.instance.GetValue("danmaku/is_open") ?? "").ToLower() == "true";
        int index_id;

        /// <summary>
        /// Opens the danmaku of the visible charts. A call by the user records the choice; other
        /// calls (a widget starting) open it only where the user had left it open.
        /// </summary>
        public void show_danmaku(bool by_user)
        {
            if (by_user)
                is_user_open_danmaku = true;
            if (!is_user_open_danmaku)
                return;
            is_danmaku_open = true;
            foreach (var pair in new List<KeyValuePair<FrameworkElement, DanmakuView>>(dic_wid_to_danmaku_view))
            {
                if (!pair.Key.IsVisible)
                    continue;
                pair.Value.show_danmaku(true);
                pair.Value.show();
            }
        }

        /// <summary>Closes the danmaku of every chart; a call by the user records the choice.</summary>
        public void hide_danmaku(bool by_user)
        {
            if (by_user)
                is_user_open_danmaku = false;
            is_danmaku_open = false;
            foreach (var view in new List<DanmakuView>(dic_wid_to_danmaku_view.Values))
                view.show_danmaku(false);
        }

        public void clear_all_canvas_child()
        {
            foreach (var canvas in list_all_canvas)
                canvas.Children.Clear();
        }

        public void set_next_index_id()
        {
            Interlocked.Increment(ref index_id);
        }

        public int get_cur_index_id()
        {
            return Volatile.Read(ref index_id);
        }
    }
}
