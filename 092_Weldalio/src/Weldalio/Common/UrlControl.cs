/*
 * Shows one replaceable address: a caption from the key's description, the read-only real address
 * and an editable test address. The config is taken from the saved HttpManager list or created
 * new. Reading RepeatConfig copies the test box into it, so a config read through the property
 * reflects what the user typed.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Weldalio.Common
{
    public class UrlControl : StackPanel
    {
        /// <summary>
        /// May be the same object held in HttpManager.HttpReplaceConfig, so syncing the text box
        /// into it changes that saved entry in memory before any save.
        /// </summary>
        private ReplaceConfig _replaceConfig;
        private TextBox _tbtest;
        public ReplaceConfig RepeatConfig
        {
            get
            {
                GetRepeatConfig();
                return _replaceConfig;
            }
            set
            {
                // Setting a config replaces the rows already in the panel with a fresh set.
                _replaceConfig = value;
                this.Children.Clear();
                CreateControl();
            }
        }

        public UrlControl(UrlType urlType)
        {
            _replaceConfig = HttpManager.HttpReplaceConfig?.Find(o => o.MatchKeyString == urlType);
            if (_replaceConfig == null)
            {
                _replaceConfig = new ReplaceConfig() { MatchKeyString = urlType};
            }
            CreateControl();
        }
         
        /// <summary>
        /// Only empties the box; the config keeps its old address until RepeatConfig is next read.
        /// </summary>
        public void Clear()
        {
            _tbtest.Text = string.Empty;
        }

        /// <summary>
        /// Text of only spaces sets NewUrlString to null; any other text is stored as typed,
        /// untrimmed.
        /// </summary>
        private void GetRepeatConfig()
        {
            if(_tbtest != null && !string.IsNullOrEmpty(_tbtest.Text.Trim()))
            {
                _replaceConfig.NewUrlString = _tbtest.Text;
            }
            else
            {
                _replaceConfig.NewUrlString = null;
            }
        }

        private void CreateControl()
        {
            if(_replaceConfig != null)
            { 
                var tvUrlType=new TextBlock() { Text = _replaceConfig.MatchKeyString.GetDescription()};
                tvUrlType.SetForegroundKey(BrushKeys.Blue6);

                var panelReal = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(6, 6, 0, 0) };
                var tvReal = new TextBlock() { Text = "正式地址:" };
               
                // The key must exist in ReplaceUrls or the indexer throws; HttpUrlReplacePage
                // builds controls only for keys taken from that dictionary.
                var tbReal = new TextBox() { Text = WeldalioHttpReplaceUrl.ReplaceUrls[_replaceConfig.MatchKeyString], Width = 400, IsReadOnly = true };
                panelReal.Children.Add(tvReal);
                panelReal.Children.Add(tbReal);

                var panelTest = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(6, 6, 0, 0) };
                var tvTest = new TextBlock() { Text = "测试地址:" };
                // The field is replaced on each rebuild, so after one, GetRepeatConfig and Clear
                // act on the new box.
                _tbtest = new TextBox() { Text = _replaceConfig.NewUrlString,Width=400 };
                panelTest.Children.Add(tvTest);
                panelTest.Children.Add(_tbtest);

                this.Children.Add(tvUrlType);
                this.Children.Add(panelReal);
                this.Children.Add(panelTest);
            }
        }
    }
}
