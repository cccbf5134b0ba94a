using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using F10BoxState = Weldalio.Widgets.F10BoxState;
using Logger = Weldalio.Core.Protocols.Logger;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The simple-F10 box of the trend chart (used by 063's F10Box and CourierBox): it floats on the
    /// chart's element mask (Container) and names the security with its industry, the two brief-profile fields of the
    /// realtime quote. It shows while is_show (the "simple F10" setting, not in mini mode) is on and the quote gave a
    /// name; like the courier box it is full while the mouse is over it or a state sets it so, and fades out after
    /// ten idle seconds (Stewing).
    /// </summary>
    public class F10BoxControl : Border
    {
        private const int StewingSeconds = 10;
        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(8, 4, 8, 4), TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly DoubleAnimation _fadeIn = new DoubleAnimation(1, 1, new Duration(TimeSpan.FromMilliseconds(100)));
        private readonly DoubleAnimation _fadeOut = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(3)));
        private CancellationTokenSource _stewing = new CancellationTokenSource();
        private Security _security = Security.BadSecurity;
        private bool _isShow;

        public F10BoxControl()
        {
            BorderThickness = new Thickness(1);
            CornerRadius = new CornerRadius(4);
            this.SetBorderBrushKey(BrushKeys.F3);
            this.SetBackgroundKey(BrushKeys.F1);
            _text.SetForegroundKey(BrushKeys.C2);
            Child = _text;
            MouseEnter += (sender, e) =>
            {
                _stewing.Cancel();
                SetState(F10BoxState.Selected);
            };
            MouseLeave += (sender, e) => _ = Stewing();
        }

        /// <summary>The canvas the box floats over (the chart's element mask).</summary>
        public Canvas Container { get; set; }

        public bool is_show
        {
            get => _isShow;
            set
            {
                _isShow = value;
                Visibility = value && !string.IsNullOrEmpty(_text.Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>A new security clears the box until its own profile comes.</summary>
        public Security Security
        {
            get => _security;
            set
            {
                value = value ?? Security.BadSecurity;
                if (_security.Equals(value))
                {
                    return;
                }
                _security = value;
                _text.Text = string.Empty;
                is_show = _isShow;
                if (!Security.IsNullOrBad(value))
                {
                    _ = RequestProfileAsync(value);
                }
            }
        }

        private async Task RequestProfileAsync(Security security)
        {
            try
            {
                var accessor = WeldalioContextHelper.DataAccessor;
                var fields = new List<QuoteField> { QuoteFields.security_name, QuoteFields.industry };
                var reply = await accessor.RequestRealtimeDataAsync(accessor.ParameterFactory.Realtime.Create(new List<Security> { security }, fields));
                // A reply for a security that is no longer shown is dropped.
                if (reply == null || !_security.Equals(security) || !reply.IsExists(security))
                {
                    return;
                }
                var name = reply.GetStringValue(security, QuoteFields.security_name);
                var industry = reply.GetStringValue(security, QuoteFields.industry);
                _text.Text = string.IsNullOrEmpty(industry) ? name : $"{name}  {industry}";
                is_show = _isShow;
            }
            catch (Exception ex)
            {
                Logger.Error("F10 box: the profile request failed" + Environment.NewLine + ex);
            }
        }

        /// <summary>Normal and Selected show the box full, Hidden fades it out; nothing animates while the container cannot hold it.</summary>
        public void SetState(F10BoxState state)
        {
            if (Container != null && (Container.ActualWidth < ActualWidth || Container.ActualHeight < ActualHeight))
            {
                return;
            }
            BeginAnimation(OpacityProperty, state == F10BoxState.Hidden ? _fadeOut : _fadeIn);
        }

        /// <summary>Restarts the idle countdown; when it runs out the box fades (a later call or the mouse cancels it).</summary>
        public async Task Stewing()
        {
            _stewing.Cancel();
            _stewing = new CancellationTokenSource();
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(StewingSeconds), _stewing.Token);
                SetState(F10BoxState.Hidden);
            }
            catch (TaskCanceledException)
            {
                // a newer countdown or the mouse took over
            }
        }
    }
}
