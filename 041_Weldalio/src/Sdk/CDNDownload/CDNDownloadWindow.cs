/*
 * Progress content that the download manager places in its dialog: a status line above a bar with
 * a range of 0 to 100. SetProgressBarValue can be called from any thread because it posts the
 * update to the dispatcher; it sets the bar and picks the error text for negative stage values and
 * the downloading text for all others.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.CDNDownload;

public class CDNDownloadWindow : UserControl
{
    private const string _downloadingText = "文件下载中，请稍候...";
    private const string _downloadErrorText = "文件下载失败，请稍后重试。";

    public TextBlock _downloadingTextBlock;
    ProgressBar _downloadProgressBar;

    public CDNDownloadWindow()
    {
        _downloadingTextBlock = new TextBlock()
        {
            Text = _downloadingText,
            Margin = new Thickness(12,12,0,0)
        };
        var progressBar = new ProgressBar()
        {
            Width = 350,
            Height = 12,
            Maximum = 100,
            Value = 0,
            Margin = new Thickness(12, 12, 12, 8),
        };
        _downloadProgressBar = progressBar;
        _downloadingTextBlock.SetFontSizeKey(UI.FontKeys.Bigger);
        _downloadingTextBlock.SetForegroundKey(UI.BrushKeys.C2);

        Content = new StackPanel()
        {
            Orientation = Orientation.Vertical,
            Children =
            {
               _downloadingTextBlock,
               _downloadProgressBar,
            },
        };

    }

    /// <summary>
    /// A stage of -1 sets the bar to -1, which WPF coerces to its minimum of 0, and shows the error
    /// text; a stage of 30 fills the bar to 30 and restores the downloading text.
    /// </summary>
    public void SetProgressBarValue(int newValue)
    {
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            _downloadProgressBar.Value = newValue;
            if (newValue < 0)
            {
                DownloadError();
            }
            else
            {
                Downloading();
            }
        });
      
    }

    void Downloading()
    {
        _downloadingTextBlock.Text = _downloadingText;
    }

    void DownloadError()
    {
        _downloadingTextBlock.Text = _downloadErrorText;
    }
}
