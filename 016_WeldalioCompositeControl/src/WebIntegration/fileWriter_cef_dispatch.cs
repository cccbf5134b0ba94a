/*
 * Lets browser script write to one shared text file under the "fileWriter" dispatch name. open
 * resolves the requested path inside the user's temp folder, creates any missing folder and file,
 * and keeps a single writer in a static field. write sends text to that writer and flushes it, and
 * close releases it. Each call reports 1 or 0 through an optional "success" callback.
 */
using System;
using System.IO;
using CefSharp;

namespace Weldalio.CompositeControl.WebIntegration
{
    public class fileWriter_cef_dispatch : base_cef_dispatch
    {
        public fileWriter_cef_dispatch(CefWPFBrowser webbrowser) : base(webbrowser)
        {

        }


        public override string name
        {
            get { return "fileWriter"; }
        }

        /// <summary>
        /// Static, so every instance and browser shares one open file; null means no file is open.
        /// </summary>
        static StreamWriter default_writer;

        public async void open(dynamic dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            dynamic cefparams = cefWebCenter.instance.getStringProperty(dic, "cefparams");


            if (!string.IsNullOrEmpty(cefparams))
            {
                try
                {
                    string folder = Path.GetTempPath();
                    // Combining with the temp folder and normalising collapses ".." segments, so
                    // "logs/a.txt" lands inside the temp folder while "../x.txt" resolves to its
                    // parent and fails the prefix check below.
                    cefparams = Path.GetFullPath(Path.Combine(folder, cefparams));
                    // A path outside the temp folder reports 0 and opens nothing.
                    if (!cefparams.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                    {
                        if (callback != null && !callback.IsDisposed) await callback.ExecuteAsync(0);
                        return;
                    }

                    string outputdir = Path.GetDirectoryName(cefparams);
                    if (!string.IsNullOrEmpty(outputdir) && Directory.Exists(outputdir) == false)
                    {
                        Directory.CreateDirectory(outputdir);
                    }

                    if (File.Exists(cefparams) == false)
                    {
                        dynamic file = File.Create(cefparams);
                        file.Close();
                    }

                    // Any file opened earlier is closed first, so only one writer exists at a
                    // time.
                    if (default_writer != null)
                    {
                        default_writer.Close();
                        default_writer = null;
                    }
                    // Passing false overwrites the file, so each open starts with empty contents.
                    default_writer = new StreamWriter(cefparams, false);
                    if (callback != null && !callback.IsDisposed) await callback.ExecuteAsync(1);

                }
                catch
                {
                    // Any exception in the steps above reports 0 to script.
                    if (callback != null && !callback.IsDisposed) await callback.ExecuteAsync(0);
                }
            }
        }

        public async void close(dynamic dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");

            // If no file is open, the callback is never invoked.
            if (default_writer != null)
            {
                default_writer.Close();
                default_writer = null;
                if (callback != null && !callback.IsDisposed) await callback.ExecuteAsync(1);
            }
        }

        public async void write(dynamic dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            dynamic cefparams = cefWebCenter.instance.getStringProperty(dic, "cefparams");
            // Empty or missing text is ignored, and the callback is not invoked.
            if (!string.IsNullOrEmpty(cefparams))
            {
                if (default_writer != null)
                {
                    default_writer.Write(cefparams);
                    // Flushing after each write puts the text on disk before success is reported.
                    default_writer.Flush();
                    if (callback != null && !callback.IsDisposed) await callback.ExecuteAsync(1);
                }
                else if (callback != null && !callback.IsDisposed) await callback.ExecuteAsync(0);
            }
        }

    }

   

}
