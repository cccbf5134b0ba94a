/*
 * Lets a page, under the dispatcher name "fileReader", open one text file inside the system temp
 * folder, read it and close it. open resolves the path, replaces the shared reader and reports 1
 * or 0 through the "success" callback. read and close do nothing until an open has succeeded.
 */
using CefSharp;
using System;
using System.IO;

namespace Weldalio.Sdk.WebIntegration
{
    class fileReader_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Static, so one reader is shared by all instances.
        /// </summary>
        static StreamReader default_writer;
        public fileReader_cef_dispatch(CefWinformBrowser webbrowser) : base(webbrowser)
		{

        }

        public override string name
        {
            get
            {
                return "fileReader";
            }
        }

        public async void open(dynamic dic = null)
        {

            IJavascriptCallback async_callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
			var path = cefWebCenter.instance.getStringProperty(dic, "cefparams");
			if (String.IsNullOrEmpty(path))
			{
				return;
			}
			var folder = Path.GetTempPath();
			try
			{
				// Normalizing removes "..", so "..\x.txt" ends up outside the temp folder and
				// fails the check below.
				path = Path.GetFullPath(Path.Combine(folder, path));
			}
			catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is IOException)
			{
				path = string.Empty;
			}
			if (!path.StartsWith(folder, StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
			{
				if (async_callback != null && !async_callback.IsDisposed)
				{
					await async_callback.ExecuteAsync(0);
				}
				return;
			}

			StreamReader reader;
			try
			{
				reader = new StreamReader(path);
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				if (async_callback != null && !async_callback.IsDisposed)
				{
					await async_callback.ExecuteAsync(0);
				}
				return;
			}
			// The old reader is closed only after the new one has opened, so a failed open leaves
			// it in place.
			default_writer?.Close();
			default_writer = reader;
			if (async_callback != null && !async_callback.IsDisposed)
			{
				await async_callback.ExecuteAsync(1);
			}

        }

		public void close(dynamic dic = null)
		{
			if (default_writer != null)
			{
				default_writer.Close();
				default_writer = null;
				cefWebCenter.CallSuccess(dic, 1);
			}

		}

		public void read(dynamic dic = null)
		{
			if (default_writer != null)
			{
				// Reads from the current position, so a second read returns an empty string.
				var str = default_writer.ReadToEnd();
				cefWebCenter.CallSuccess(dic, str);
			}
		}
    }
}
