/*
 * Declares shared contracts: delegates that carry a new font size or language id, and interfaces
 * through which objects start, stop or restart a data feed, take a market change, and answer
 * window-state, theme, font-size and language changes.
 */
using System;
using System.Windows;

namespace Weldalio.UI
{
    /// <summary>
    /// Internal, so only code in this assembly can name a conversion direction.
    /// </summary>
    enum ChineseConversionDirection
    {
        SimplifiedToTraditional,
        TraditionalToSimplified
    }

    public delegate void FontSizeChangedEventHandler(double fontsize);

    public interface IActivatable
    {
        void StartDataFeed();
        void StopDataFeed();
        void RestartDataFeed();
        void MarketChanged(string market);
    }

    public interface IWeldalioWindowStateChanged
    {
        void HandleWeldalioWindowStateChanged(WindowState main_window_state);
    }

    public interface INewThemeColorChangedInterface
    {
        void HandleThemeColorChanged();
    }

    public interface IWeekEventFont
    {
        void FontSizeChangedEvent(Type managerType, EventArgs e);
    }

    public interface IWeekEventLanguage
    {
        bool LanguageChangedEvent(Type managerType, object sender, EventArgs e);
    }

    public delegate void LanguageChangedEventHandler(string lang_id);
}
