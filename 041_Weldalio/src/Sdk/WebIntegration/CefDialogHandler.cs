/*
 * Answers Chromium's file-dialog requests with modal WinForms dialogs instead of the browser's
 * own. The save, folder and open modes each show a dialog and then either hand the chosen paths to
 * the callback or cancel it. The page's accepted extensions become a WinForms filter string
 * through the helper, which the save and open branches share.
 */
using CefSharp;
using CefSharp.Enums;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace Weldalio.Sdk.WebIntegration
{
    internal class CefDialogHandler : IDialogHandler
    {
        /// <summary>
        /// Builds label|pattern pairs joined by '|', always starting with the all-files entry; for
        /// example [".png"] gives "All files (*.*)|*.*|(*.png)|*.png", and an empty list leaves
        /// only the all-files pair.
        /// </summary>
        private string MakeFilters(List<string> acceptFilters)
        {
            var filters = "All files (*.*)|*.*";
            foreach (var filter in acceptFilters)
            {
                filters += "|(*" + filter + ")|*" + filter;
            }

            return filters;
        }

        /// <summary>
        /// Returns true in every mode, marking the request as handled here, and completes the
        /// callback exactly once, with either Continue or Cancel.
        /// </summary>
        public bool OnFileDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFileDialogMode mode, CefFileDialogFlags flags, string title, string defaultFilePath, List<string> acceptFilters, int selectedAcceptFilter, IFileDialogCallback callback)
        {
            if (mode == CefFileDialogMode.Save)
            {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = MakeFilters(acceptFilters);
                saveFileDialog.FileName = defaultFilePath;

                var dlgRet = saveFileDialog.ShowDialog();
                if (dlgRet == DialogResult.OK)
                {
                    // The chosen file is passed on when the user confirms; on cancel the request
                    // is cancelled.
                    callback.Continue(0, new List<string>() { saveFileDialog.FileName });
                }
                else
                {
                    callback.Cancel();
                }
            }
            else if (mode == CefFileDialogMode.OpenFolder)
            {
                var openFolderDialog = new FolderBrowserDialog();

                var dlgRet = openFolderDialog.ShowDialog();
                if (dlgRet == DialogResult.OK)
                {
                    callback.Continue(0, new List<string>() { openFolderDialog.SelectedPath });
                }
                else
                {
                    callback.Cancel();
                }
            }
            else
            {
                // Every mode other than Save and OpenFolder lands here, including single-file
                // open.
                var fileDialog = new OpenFileDialog();
                fileDialog.Filter = MakeFilters(acceptFilters);
                // Multiselect is enabled only for OpenMultiple, and the same test below picks
                // FileNames over FileName.
                fileDialog.Multiselect = (mode == CefFileDialogMode.OpenMultiple);

                var dlgRes = fileDialog.ShowDialog();
                if (dlgRes == DialogResult.OK)
                {
                    if (mode == CefFileDialogMode.OpenMultiple)
                    {
                        callback.Continue(0, System.Linq.Enumerable.ToList(fileDialog.FileNames));
                    }
                    else
                    {
                        callback.Continue(0, new List<string>() { fileDialog.FileName });
                    }
                }
                else
                {
                    callback.Cancel();
                }
            }
            return true;
        }
    }
}
