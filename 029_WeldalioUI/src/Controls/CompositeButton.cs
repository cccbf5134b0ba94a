/*
 * Button subclasses for windows and dialogs. WindowButton, DialogButton and OkButton can take a
 * content resource key through ContentControlExtension.SetContentKey, and the parameterless
 * OkButton and CancelButton use the common dialog keys. NoBorderButton shows its Content from a
 * ContentKey resource. It also fills a template TextBlock named RightBlock from RightText, plus
 * either RightBlockForegroundKey or RightForeground. Values are applied when the template loads,
 * and text and brush are applied again when they change later.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public class WindowButton:Button
    {
        public WindowButton()
        {
        }
        /// <summary>
        /// new WindowButton() picks the parameterless overload, so this constructor runs only when
        /// an argument is passed. An empty or null key leaves the content unset.
        /// </summary>
        public WindowButton(string content_key="")
        {
            if (!string.IsNullOrEmpty(content_key))
            {
                ContentControlExtension.SetContentKey(this, content_key);
            }
        }
    }
    public class DialogButton : Button
    {
       
    

        public DialogButton(string content_key="")
        {
            if (!string.IsNullOrEmpty(content_key))
            {
                ContentControlExtension.SetContentKey(this, content_key);
            }
        }

        /// <summary>
        /// Chains with an empty key, so no content key is applied.
        /// </summary>
        public DialogButton():this("")
        {
        }
    }
    public class OkButton : Button
    {
        public OkButton()
        {
            ContentControlExtension.SetContentKey(this, "Common.DialogOK");
            // Makes this the button activated by Enter in its window.
            this.IsDefault = true;
        }

        /// <summary>
        /// Runs only when an argument is given. This path neither sets IsDefault nor falls back to
        /// the Common.DialogOK key.
        /// </summary>
        public OkButton(string content_key = "")
        {
            if (!string.IsNullOrEmpty(content_key))
            {
                ContentControlExtension.SetContentKey(this, content_key);
            }
        }
    }
    /// <summary>
    /// The dialog's second button, beside OkButton: it reads "Common.DialogCancel" unless the
    /// caller gives it other content.
    /// </summary>
    public class CancelButton : Button
    {
        public CancelButton()
        {
            ContentControlExtension.SetContentKey(this, "Common.DialogCancel");
        }
    }
    public class NoBorderButton : Button
    {
        /// <summary>
        /// Looked up from the applied template on first use and then cached. It stays null, and is
        /// looked up again on each read, until a template holding a TextBlock named RightBlock is
        /// applied.
        /// </summary>
        private TextBlock RightBlock
        {
            get
            {
                if (_RightBlock == null)
                {
                    _RightBlock = GetTemplateChild("RightBlock") as TextBlock;
                }

                return this._RightBlock;
            }
        }
        private TextBlock _RightBlock;
        private string _ContentKey = string.Empty;
        public string ContentKey
        {
            get
            {
                return _ContentKey;
            }
            set
            {
                _ContentKey = value;
                // Content follows the resource with this key and updates when that resource
                // changes.
                this.SetResourceReference(ContentProperty, value);
            }
        }
        public NoBorderButton()
        {
            IsTabStop = false;
        }

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Copies values that were set before the template existed, when the callbacks found no
            // RightBlock. This throws if the template has no TextBlock named RightBlock.
            RightBlock.Text = RightText;
            // A foreground key takes precedence: when it is set, RightForeground is not applied
            // here.
            if (RightBlockForegroundKey != null)
            {
                RightBlock.SetForegroundKey(RightBlockForegroundKey);
                return;
            }
            if (RightForeground != null)
            {
                RightBlock.Foreground = RightForeground;
            }
        }
        #endregion

        #region RightBlockForegroundKey

        #region Public Properties

        /// <summary>
        /// default(PropertyChangedCallback) selects the callback overload with a null callback. So
        /// there is no change handler, and the default value is null.
        /// </summary>
        public static readonly DependencyProperty RightBlockForegroundKeyProperty = DependencyProperty.Register(
            "RightBlockForegroundKey", typeof(string), typeof(NoBorderButton), new PropertyMetadata(default(PropertyChangedCallback)));
        #endregion
        /// <summary>
        /// 获取或设置 <see cref="BrushKeys"/> 中定义的前景色键.
        /// </summary>
        public string RightBlockForegroundKey
        {
            get { return (string)GetValue(RightBlockForegroundKeyProperty); }
            set { SetValue(RightBlockForegroundKeyProperty, value); }
        }

        #endregion

        #region 扩展RightText属性

        public static readonly DependencyProperty RightTextProperty = DependencyProperty.Register(
            "RightText", typeof(string), typeof(NoBorderButton), new FrameworkPropertyMetadata(SetRightTextCallback));

        public string RightText
        {
            get { return (string)GetValue(RightTextProperty); }
            set { SetValue(RightTextProperty, value); }
        }

        private static void SetRightTextCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NoBorderButton)d;
            var value =e.NewValue as string;
            // Before the template is applied, RightBlock is null and the text waits for
            // OnApplyTemplate. A null new value leaves the current text in place.
            if (value != null && control.RightBlock != null)
            {
                control.RightBlock.Text = value;
            }
        }
        #endregion

        #region 扩展 Foreground 属性

        public static readonly DependencyProperty RightForegroundProperty = DependencyProperty.Register(
            "RightForeground", typeof(Brush), typeof(NoBorderButton), new FrameworkPropertyMetadata(SetRightForegroundCallback));

        public Brush RightForeground
        {
            get { return (Brush)GetValue(RightForegroundProperty); }
            set { SetValue(RightForegroundProperty, value); }
        }

        private static void SetRightForegroundCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NoBorderButton)d;
            // Same pattern as RightText: the change is ignored before the template exists, and for
            // a null or non-Brush value.
            if (control.RightBlock != null)
            {
                var value = e.NewValue as Brush;
                if (value != null)
                {
                    control.RightBlock.Foreground = value;
                }
            }
        }
        #endregion
    }
}
