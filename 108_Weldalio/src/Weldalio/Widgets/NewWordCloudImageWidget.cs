using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.NewWordCloudImage;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The word cloud of the China and Beijing stock pages (WidgetKeys.NewWordCloudImageWidget): the
    /// blocks the cast security belongs to, drawn by DrawingWordCloudBoard, the larger the more member
    /// stocks (SecurityBlockTags). The pages open the security's belongs window from it.
    /// </summary>
    public class NewWordCloudImageWidget : Widget, ISecuritySettable
    {
        private readonly DrawingWordCloudBoard _board = new DrawingWordCloudBoard();
        private List<TagData> _tags = new List<TagData>();
        private Security _security = Security.BadSecurity;

        public NewWordCloudImageWidget(ViewableModule module) : base(module)
        {
            Content = _board;
            SizeChanged += (o, e) => Replot();
            IsVisibleChanged += (o, e) =>
            {
                if ((bool)e.NewValue)
                    StartDataFeed();
            };
        }

        /// <summary>
        /// A new security is fetched when the cloud shows (at once when it is visible).
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (Security.IsNullOrBad(value) || value == _security)
                    return;
                _security = value;
                if (IsVisible)
                    StartDataFeed();
            }
        }

        /// <summary>
        /// Asks the security's block names; a reply for an earlier security is dropped, a failed
        /// request leaves the cloud empty.
        /// </summary>
        public override async void StartDataFeed()
        {
            var security = _security;
            if (Security.IsNullOrBad(security))
                return;
            List<TagData> tags;
            try
            {
                var reply = await NewProtocol.DataCenter.RequestSecurityBlockNamesV2(security);
                tags = SecurityBlockTags.Parse(reply?.AsString());
            }
            catch (Exception ex)
            {
                Logger.Error("NewWordCloudImageWidget " + ex, true);
                tags = new List<TagData>();
            }
            if (security != _security)
                return;
            _tags = tags;
            Replot();
        }

        private void Replot()
        {
            int width = (int)ActualWidth, height = (int)ActualHeight;
            if (width <= 0 || height <= 0)
                return;
            _board.ResizeTitle(new System.Drawing.Size(width, height));
            _board.ReplotTitle(_tags);
        }
    }
}
