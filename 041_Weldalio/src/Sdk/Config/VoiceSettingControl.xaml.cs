/*
 * Code-behind for a voice alert settings panel that shows and edits the sound configuration held
 * by the WatchAssistService manager. On construction it assigns display texts by key, then fills
 * the sound mode radios and range checkboxes from the current config while _isInit is raised, so
 * the change handlers ignore those programmatic updates. Choosing a mode or changing a range
 * checkbox writes into the config object, saves it asynchronously and publishes a
 * VoiceSettingEvent. The restore button resets the config, reloads the controls and publishes the
 * event marked as a restore, and failures in these handlers are logged rather than thrown.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Config
{
    public partial class VoiceSettingControl : UserControl
    {
        /// <summary>
        /// Set once the speech support check has started, so later Loaded events skip it.
        /// </summary>
        private bool _isWarningVoiceChecked;
        /// <summary>
        /// True while Init updates the controls; both change handlers return early while it is set,
        /// so loading never saves or publishes.
        /// </summary>
        private bool _isInit;

        public VoiceSettingControl()
        {
            InitializeComponent();
            InitLanguage();
            Init();
        }

        private void Init()
        {
            _isInit = true;
            InitSoundMode();
            InitVoiceRange();
            _isInit = false;
        }

        private void InitLanguage()
        {
            _noSoundRadio.set_ui_text("VoiceSetting.NoSound");
            _onlyPromptRadio.set_ui_text("VoiceSetting.OnlyPrompt");
            _voiceBroadcastRadio.set_ui_text("VoiceSetting.VoiceBroadcast");
            _allMarketCheck.set_ui_text("VoiceSetting.AllMarket");
            _selectedStockCheck.set_ui_text("VoiceSetting.SelectedStock");
            _currentStockCheck.set_ui_text("VoiceSetting.CurrentStock");
            _indexCheck.set_ui_text("VoiceSetting.Index");
            _blockCheck.set_ui_text("VoiceSetting.Block");
            _defaultBtn.set_ui_text("SettingDialog.Restore");
        }

        /// <summary>
        /// Each call asks the manager again; the handlers change the returned object and pass that
        /// same object to SaveConfigAsync.
        /// </summary>
        private static SoundConfig GetSoundConfig()
        {
            return WatchAssistService.Instance.GetManager().GetSoundConfig();
        }

        private void InitSoundMode()
        {
            var config = GetSoundConfig();
            // SoundMode is stored as an int, and any value outside the three known modes is shown
            // as NoSound.
            switch (config.SoundMode)
            {
                case (int)SoundMode.NoSound:
                    _noSoundRadio.IsChecked = true;
                    break;
                case (int)SoundMode.PromptOnly:
                    _onlyPromptRadio.IsChecked = true;
                    break;
                case (int)SoundMode.FullVoice:
                    _voiceBroadcastRadio.IsChecked = true;
                    break;
                default:
                    _noSoundRadio.IsChecked = true;
                    break;
            }

            UpdateVoiceRangeControlsEnabledState();
        }

        private void InitVoiceRange()
        {
            var config = GetSoundConfig();
            // Keys are compared without regard to case, so a selected key that differs from an
            // option constant only in letter case still checks its box.
            var selectedKeys = new HashSet<string>(
                config.RangeOptions.Where(option => option.IsSelected).Select(option => option.Key),
                StringComparer.OrdinalIgnoreCase);

            // Each box depends only on this set, so an option that is not selected or is absent
            // from the config leaves its box unchecked.
            _allMarketCheck.IsChecked = selectedKeys.Contains(WatchAssistService.AllMarketOption);
            _selectedStockCheck.IsChecked = selectedKeys.Contains(WatchAssistService.FavouriteStockOption);
            _currentStockCheck.IsChecked = selectedKeys.Contains(WatchAssistService.CurrentStockOption);
            _indexCheck.IsChecked = selectedKeys.Contains(WatchAssistService.IndexOption);
            _blockCheck.IsChecked = selectedKeys.Contains(WatchAssistService.BlockOption);
        }

        private async void WarningVoice_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isWarningVoiceChecked)
            {
                // Set before the await, so a second Loaded raised while the check is pending does
                // not start another one.
                _isWarningVoiceChecked = true;
                // The red warning text is shown only when the cached check reports speech as
                // unsupported.
                if (!await SpeechHelper.IsSupportedCache.Value)
                {
                    _warningVoice.SetForegroundKey(BrushKeys.Red6);
                    _warningVoice.Visibility = Visibility.Visible;
                }
            }
        }

        private void UpdateVoiceRangeControlsEnabledState()
        {
            if (_voiceRangePanel != null)
            {
                // The range choices are disabled exactly when NoSound is checked and enabled for
                // PromptOnly or FullVoice.
                _voiceRangePanel.IsEnabled = !_noSoundRadio.IsChecked.Value;
            }
        }

        private async void DefaultBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await WatchAssistService.Instance.GetManager().ResetToDefault();
                // Reloads the controls from the reset config under the _isInit guard, so the
                // handlers do not save it again.
                Init();
                // Published only after the reset and the reload succeed; RestoreDefault lets
                // listeners tell a restore apart from an ordinary edit.
                AggregatorInstance.EventAggregator?.Publisher(new VoiceSettingEvent
                {
                    RestoreDefault = true
                });
            }
            catch (Exception)
            {
                Logger.Error("Failed to restore voice settings to default.", true);
            }
        }

        private async void SoundModeRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Ignores updates made during init, senders that are not radios, and the unchecked
            // side of a switch, so one user choice is saved once.
            if (_isInit || !(sender is RadioButton selectedRadio) || selectedRadio.IsChecked != true)
                return;

            var selectedMode = SoundMode.NoSound;
            var matchedMode = true;
            // The sender is matched by reference against the three radios; any other radio sets
            // matchedMode to false and nothing is saved.
            if (ReferenceEquals(selectedRadio, _noSoundRadio))
            {
                selectedMode = SoundMode.NoSound;
            }
            else if (ReferenceEquals(selectedRadio, _onlyPromptRadio))
            {
                selectedMode = SoundMode.PromptOnly;
            }
            else if (ReferenceEquals(selectedRadio, _voiceBroadcastRadio))
            {
                selectedMode = SoundMode.FullVoice;
            }
            else
            {
                matchedMode = false;
            }

            if (matchedMode)
            {
                try
                {
                    var config = GetSoundConfig();
                    if (config != null)
                    {
                        config.SoundMode = (int)selectedMode;
                        await WatchAssistService.Instance.GetManager().SaveConfigAsync(config);
                        // Runs after the awaited save, so an exception from saving skips both this
                        // update and the event, and only the log entry remains.
                        UpdateVoiceRangeControlsEnabledState();
                        AggregatorInstance.EventAggregator?.Publisher(new VoiceSettingEvent());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"Failed to save sound mode: {selectedMode} {ex.Message}", true);
                }
            }
        }

        private async void VoiceRangeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_isInit || !(sender is CheckBox))
                return;

            // Pairs each checkbox with its option key; the whole list is written back, not only
            // the box that raised the event.
            var mappings = new[]
            {
                (_allMarketCheck, WatchAssistService.AllMarketOption),
                (_selectedStockCheck, WatchAssistService.FavouriteStockOption),
                (_currentStockCheck, WatchAssistService.CurrentStockOption),
                (_indexCheck, WatchAssistService.IndexOption),
                (_blockCheck, WatchAssistService.BlockOption),
            };

            try
            {
                var config = GetSoundConfig();
                if (config?.RangeOptions != null)
                {
                    foreach (var mapping in mappings)
                    {
                        // Keys are matched with exact string equality here; an option missing from
                        // RangeOptions is skipped, so its box's state is not stored.
                        var option = config.RangeOptions.FirstOrDefault(o => o.Key == mapping.Item2);
                        if (option != null)
                            option.IsSelected = mapping.Item1.IsChecked == true;
                    }

                    // Saves even when no option matched, once for each handled event.
                    await WatchAssistService.Instance.GetManager().SaveConfigAsync(config);
                    AggregatorInstance.EventAggregator?.Publisher(new VoiceSettingEvent());
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to save voice range settings. " + ex.Message, true);
            }
        }
    }
}
