/*
 * Lets page script write text to one file under the system temp folder. open resolves the
 * requested relative path, creates any missing folders and the file, and replaces any writer
 * already open. write adds text through that writer, and close releases it. The writer is static,
 * so every instance shares it, and write reports 0 until open has succeeded. open answers through
 * the script's success callback with 1 on success and 0 on failure.
 */
using System;
using System.IO;
using System.Windows;

namespace Weldalio.Sdk.WebIntegration
{
    class fileWriter_cef_dispatch : base_cef_dispatch
    {
        public override string name
        {
            get { return "fileWriter"; }
        }

        public fileWriter_cef_dispatch(CefWinformBrowser webbrowser)
            : base(webbrowser)
        {

        }

        /// <summary>
        /// Holds the file from the latest successful open, or null after close or before any open.
        /// </summary>
        static System.IO.StreamWriter default_writer;

        public async void open(dynamic dic = null)
        {
            CefSharp.IJavascriptCallback callback = (CefSharp.IJavascriptCallback)cefWebCenter.instance.getCallbackProperty(dic, "success");

            var path = cefWebCenter.instance.getStringProperty(dic, "cefparams");

            // A missing or empty path returns without calling the callback, so the page gets no
            // answer.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                var folder = Path.GetTempPath();
                // Taking the full path resolves segments such as .., so ..\x.txt ends up outside
                // the temp folder and is answered with 0; a rooted path replaces the folder in
                // Combine and is checked the same way.
                path = Path.GetFullPath(Path.Combine(folder, path));
                if (!path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                {
                    if (callback != null && !callback.IsDisposed)
                    {
                        await callback.ExecuteAsync(0);
                    }
                    return;
                }

                var dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                if (!File.Exists(path))
                {
                    var stream = File.Create(path);
                    stream.Close();
                }

                // The previous file handle is released first; append set to false truncates an
                // existing file.
                default_writer?.Close();
                default_writer = null;
                default_writer = new StreamWriter(path, false);

                if (callback != null && !callback.IsDisposed)
                {
                    await callback.ExecuteAsync(1);
                }
            }
            catch (Exception)
            {
                // Any path or IO error, including a locked file, is answered with 0.
                if (callback != null && !callback.IsDisposed)
                {
                    await callback.ExecuteAsync(0);
                }
            }
        }

        public void close(dynamic dic = null)
        {
            if (default_writer != null)
            {
                default_writer.Close();
                default_writer = null;

                // With no open writer, close does nothing and sends no answer.
                cefWebCenter.CallSuccess(dic, 1);
            }
        }

        public void write(dynamic dic = null)
        {
            var text = cefWebCenter.instance.getStringProperty(dic, "cefparams");
            // Empty text is dropped without any callback.
            if (!string.IsNullOrEmpty(text))
            {
                if (default_writer != null)
                {
                    default_writer.Write(text);
                    // Flushing after each write puts the text in the file at once instead of at
                    // close.
                    default_writer.Flush();
                    cefWebCenter.CallSuccess(dic, 1);
                }
                else
                {
                    cefWebCenter.CallSuccess(dic, 0);
                }
            }
        }
    }
}
