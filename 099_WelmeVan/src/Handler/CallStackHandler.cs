/*
 * Takes a brief CPU-sample trace of the target process over EventPipe and turns one thread's
 * managed call stack into text. GetStackString passes the id of CommonVariable.AppProcess to the
 * private async GetStack. That method records to a temporary .nettrace file, converts it to an
 * ETLX log and groups the samples by thread. It then hands the first sample of the first thread
 * enumerated to the string-building overload. Temporary files are removed in finally, and any
 * exception is swallowed, so the caller gets whatever text was built, usually empty.
 */
using Microsoft.Diagnostics.Symbols;
using Microsoft.Diagnostics.Tracing;
using Microsoft.Diagnostics.Tracing.Etlx;
using Microsoft.Diagnostics.Tracing.Parsers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace WelmeVan.Handler
{
    using Microsoft.Diagnostics.NETCore.Client;
    using Microsoft.Diagnostics.Tracing.Stacks;
    using System.Diagnostics.Tracing;

    class CallStackHandler
    {
        public CallStackHandler() { }

        public async Task<string> GetStackString()
        {
            return await GetStack(CommonVariable.AppProcess.Id);
        }

        private static async Task<string> GetStack(int ProcessId)
        {
            // Random name relative to the current directory, so the trace is written wherever the
            // process is running from.
            string tempNetTraceFilename = Path.GetRandomFileName() + ".nettrace";
            string tempEtlxFilename = "";
            string strReturn = "";
            try
            {

                // A non-positive id skips tracing; cleanup in finally then finds no files to
                // delete.
                if (ProcessId <= 0)
                    return "";

                {

                    var client = new DiagnosticsClient(ProcessId);

                    // The sample profiler provider emits periodic stack samples of every managed
                    // thread, which is all this capture needs.
                    var providers = new List<EventPipeProvider>()
                {
                    new EventPipeProvider(
                        name: "Microsoft-DotNETCore-SampleProfiler",
                        eventLevel: EventLevel.Informational,
                        keywords: 0xF00000000000)
                };

                    // Rundown is requested so method names can be resolved after the session
                    // stops; the last argument is the circular buffer size in MB.
                    using (EventPipeSession session = client.StartEventPipeSession(providers, true, 256))
                    using (var fs = File.OpenWrite(tempNetTraceFilename))
                    {
                        // Copying starts before Stop so the stream is drained while the session
                        // runs, giving a sampling window of roughly 10 ms.
                        var copyTask = session.EventStream.CopyToAsync(fs);
                        await Task.Delay(TimeSpan.FromMilliseconds(10));

                        // send StopTracing command
                        session.Stop();

                        // allow 5s to flush the buffer and finish issuing events
                        Task timeoutTask = Task.Delay(TimeSpan.FromSeconds(5));

                        Task completedTask = await Task.WhenAny(copyTask, timeoutTask);

                        // Awaiting the copy ensures the file is complete before the stream closes
                        // and TraceLog reads it.
                        await copyTask;
                    }
                }


                //convert to etlx to extract managed callstacks
                tempEtlxFilename = TraceLog.CreateFromEventPipeDataFile(tempNetTraceFilename);


                {
                    // Symbol reader output is discarded; symbols are looked up on the public
                    // Microsoft symbol server.
                    using (var symbolReader = new SymbolReader(TextWriter.Null) { SymbolPath = SymbolPath.MicrosoftSymbolServerPath })
                    using (var eventLog = new TraceLog(tempEtlxFilename))
                    {
                        // Native frames are collapsed so only managed methods appear in the
                        // stacks.
                        var stackSource = new MutableTraceEventStackSource(eventLog)
                        {
                            OnlyManagedCodeStacks = true
                        };

                        // Converts the raw samples into per-thread stacks, each rooted under a
                        // "Thread (<id>)" pseudo-frame.
                        var computer = new SampleProfilerThreadTimeComputer(eventLog, symbolReader);
                        computer.GenerateThreadTimeStacks(stackSource);

                        
                        // Thread id to all samples taken on that thread.
                        Dictionary<int, List<StackSourceSample>> samplesForThread = new Dictionary<int, List<StackSourceSample>>();
                        stackSource.ForEach(delegate (StackSourceSample sample)
                        {
                            var stackIndex = sample.StackIndex;
                            // Walks toward the root until the thread pseudo-frame is reached.
                            while (!stackSource.GetFrameName(stackSource.GetFrameIndex(stackIndex), false).StartsWith("Thread ("))
                                stackIndex = stackSource.GetCallerIndex(stackIndex);

                            var scan = "Thread (";
                            var threadText = stackSource.GetFrameName(stackSource.GetFrameIndex(stackIndex), false); // called "Thread (<ID>)"
                            // For "Thread (1234)" the length is 13 and the prefix is 8, so
                            // Substring(8, 13 - 9 = 4) gives "1234"; a parse failure falls to the
                            // outer catch.
                            var threadId = int.Parse(threadText.Substring(scan.Length, threadText.Length - (scan.Length + 1)));

                            if (samplesForThread.TryGetValue(threadId, out List<StackSourceSample> samples))
                                samples.Add(sample);
                            else
                                samplesForThread[threadId] = new List<StackSourceSample>() { sample };
                        });

                        // The break means only one thread's first sample is rendered.
                        foreach (var (threadId, samples) in samplesForThread)
                        {
                            strReturn += GetStack(threadId, samples[0], stackSource) + "\r\n \r\n";
                            break;
                        }
                        // A marker file beside the executable turns on a preview of up to 150
                        // characters; Math.Min keeps the range valid for shorter text.
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "WeldalioTest"))
                        {
                            MessageBox.Show(strReturn[..Math.Min(150, strReturn.Length)]);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (File.Exists(tempNetTraceFilename))
                    File.Delete(tempNetTraceFilename);
                if (File.Exists(tempEtlxFilename))
                    File.Delete(tempEtlxFilename);
            }
            return strReturn;
        }

        /// <summary>
        /// Builds one line from the leaf frame upward, prefixing each frame name with two spaces,
        /// and stops before the thread pseudo-frame.
        /// </summary>
        private static string GetStack(int threadId, StackSourceSample stackSourceSample, StackSource stackSource)
        {
            var stackIndex = stackSourceSample.StackIndex;
            var scanString = "";
            while (!stackSource.GetFrameName(stackSource.GetFrameIndex(stackIndex), false).StartsWith("Thread ("))
            {
                scanString += "  " + stackSource.GetFrameName(stackSource.GetFrameIndex(stackIndex), false);
                stackIndex = stackSource.GetCallerIndex(stackIndex);
            }
            // Renames the label the stack source uses for collapsed native time.
            scanString = scanString.Replace("UNMANAGED_CODE_TIME", "[Native Frames]");
            return scanString;
        }
    }
}
