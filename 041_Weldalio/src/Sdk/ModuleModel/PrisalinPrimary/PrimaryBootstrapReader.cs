/*
 * Decides from the command-line arguments whether the process starts as a managed child, and in
 * that case reads its startup record: one newline-terminated JSON object of at most 8192 bytes.
 * ReadAsync runs ReadRecordAsync on the thread pool under a timeout of up to 30 seconds. It maps
 * timeouts and parse or validation errors to PrimaryStartupException with the reason
 * "bootstrap_timeout" or "invalid_bootstrap". ReadRecordAsync checks the exact field set and each
 * field's format before returning a PrimaryBootstrap.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.ModuleModel.PrisalinPrimary {
    /// <summary>
    /// Carries only a short reason code as its message.
    /// </summary>
    public sealed class PrimaryStartupException : Exception {
        public PrimaryStartupException(string reason) : base(reason) {
        }
    }

    public static class PrimaryBootstrapReader {
        private const int MaxBytes = 8192;

        /// <summary>
        /// Any argument starting with --prisalin-primary, in any letter case, selects the child
        /// role. A variant spelling or a repeated flag is logged as an error but still counts; for
        /// example, "--PRISALIN-PRIMARY" yields PrisalinChild.
        /// </summary>
        public static PrimaryStartupRole ParseRequestedRole(string[] args) {
            var requested = false;
            foreach (var argument in args) {
                if (argument.StartsWith("--prisalin-primary", StringComparison.OrdinalIgnoreCase)) {
                    if (argument != "--prisalin-primary" || requested) {
                        Logger.Error("ParseRequestedRole invalid_primary_arguments");
                    }
                    requested = true;
                }
            }
            return requested ? PrimaryStartupRole.PrisalinChild : PrimaryStartupRole.StandaloneWeldalio;
        }

        public static async Task<PrimaryBootstrap> ReadAsync(Stream input, TimeSpan timeout, CancellationToken token) {
            // The accepted range is above zero, up to and including 30 seconds.
            if (timeout <= TimeSpan.Zero || timeout > TimeSpan.FromSeconds(30)) {
                throw new ArgumentOutOfRangeException(nameof(timeout));
            }
            using var source = CancellationTokenSource.CreateLinkedTokenSource(token);
            source.CancelAfter(timeout);
            // Runs on the thread pool so a read that ignores the token cannot hold up the race
            // below.
            var work = Task.Run(() => ReadRecordAsync(input, source.Token));
            var cancelled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Completes when either the caller's token or the timeout fires, whether or not the
            // read itself notices cancellation.
            using var registration = source.Token.Register(() => cancelled.TrySetResult(true));
            if (await Task.WhenAny(work, cancelled.Task).ConfigureAwait(false) != work) {
                // The blocking read may hold a pipe handle arbitrarily long. Abort the pipe asynchronously
                // rather than letting it delay the timeout result. Its eventual result is intentionally ignored.
                _ = Task.Run(() => { try { input.Dispose(); } catch (IOException) { } });
                // Observes a later fault of the abandoned read so it is not reported as an
                // unobserved task exception.
                _ = work.ContinueWith(task => _ = task.Exception, TaskContinuationOptions.OnlyOnFaulted);
                // Cancellation by the caller surfaces as OperationCanceledException; only the
                // timeout becomes bootstrap_timeout.
                token.ThrowIfCancellationRequested();
                throw new PrimaryStartupException("bootstrap_timeout");
            }
            try {
                return await work.ConfigureAwait(false);
            } catch (OperationCanceledException) when (!token.IsCancellationRequested) {
                throw new PrimaryStartupException("bootstrap_timeout");
            } catch (Exception ex) when (ex is JsonException or IOException or InvalidDataException or InvalidOperationException
                                          or FormatException or OverflowException) {
                throw new PrimaryStartupException("invalid_bootstrap");
            }
        }

        private static async Task<PrimaryBootstrap> ReadRecordAsync(Stream input, CancellationToken token) {
            var bytes = new byte[MaxBytes];
            var next = new byte[1];
            try {
                var length = 0;
                while (true) {
                    // Reads one byte at a time so nothing past the newline is taken from the
                    // stream. End of stream before a newline is an error.
                    if (await input.ReadAsync(next, 0, 1, token).ConfigureAwait(false) == 0) {
                        throw new InvalidDataException("Incomplete bootstrap");
                    }
                    if (next[0] == (byte)'\n') {
                        break;
                    }
                    // The newline is not stored, so up to 8192 content bytes are accepted and the
                    // 8193rd non-newline byte fails.
                    if (length == MaxBytes) {
                        throw new InvalidDataException("Bootstrap too large");
                    }
                    bytes[length++] = next[0];
                }
                // An empty line or malformed JSON throws JsonException here; MaxDepth 4 limits
                // nesting.
                using var document = JsonDocument.Parse(new ReadOnlyMemory<byte>(bytes, 0, length),
                    new JsonDocumentOptions { MaxDepth = 4 });
                var root = document.RootElement;
                string[] required = {
                    "pipeName", "sessionId",
                    "secret", "clientPid",
                    "clientPath", "clientCreationFileTime"
                };
                // Exactly these six names are required, each once: the total must be six and each
                // required name must appear exactly once, so an extra, missing or duplicated
                // property fails.
                if (root.ValueKind != JsonValueKind.Object || root.EnumerateObject().Count() != required.Length
                    || required.Any(name => root.EnumerateObject().Count(property => property.Name == name) != 1)) {
                    throw new InvalidDataException("Invalid bootstrap fields");
                }
                // GetString and GetInt32 throw on a wrong JSON kind or an out-of-range number, and
                // ReadAsync maps that to invalid_bootstrap. A JSON null becomes an empty string,
                // which then fails the checks below.
                var bootstrap = new PrimaryBootstrap {
                    PipeName = root.GetProperty("pipeName").GetString() ?? "",
                    SessionId = root.GetProperty("sessionId").GetString() ?? "",
                    Secret = root.GetProperty("secret").GetString() ?? "",
                    ClientPid = root.GetProperty("clientPid").GetInt32(),
                    ClientPath = root.GetProperty("clientPath").GetString() ?? "",
                    ClientCreationFileTime = root.GetProperty("clientCreationFileTime").GetString() ?? ""
                };
                // Pipe name: 1 to 100 ASCII letters, digits, '_' or '-'. Session id: a hyphenated
                // GUID. Pid: positive. Secret: exactly 64 hex digits. Path: at most 1024 chars,
                // with ':' second and a slash third, and not starting with two backslashes.
                // Creation time: at most 19 plain digits (NumberStyles.None rejects a sign or
                // whitespace) parsing to a positive long, so "0" and "-1" fail.
                if (bootstrap.PipeName.Length == 0 || bootstrap.PipeName.Length > 100
                    || bootstrap.PipeName.Any(c => !(c >= 'a' && c <= 'z') && !(c >= 'A' && c <= 'Z') && !(c >= '0' && c <= '9')
                                                   && c != '_' && c != '-')
                    || !Guid.TryParseExact(bootstrap.SessionId, "D", out _)
                    || bootstrap.ClientPid <= 0 || bootstrap.Secret.Length != 64 || bootstrap.Secret.Any(c => !Uri.IsHexDigit(c))
                    || bootstrap.ClientPath.Length > 1024
                    || !(bootstrap.ClientPath.Length >= 3 && bootstrap.ClientPath[1] == ':' && (bootstrap.ClientPath[2] == '\\' || bootstrap.ClientPath[2] == '/')) || bootstrap.ClientPath.StartsWith(@"\\", StringComparison.Ordinal)
                    || bootstrap.ClientCreationFileTime.Length > 19
                    || !long.TryParse(bootstrap.ClientCreationFileTime, NumberStyles.None, CultureInfo.InvariantCulture, out var fileTime) || fileTime <= 0) {
                    throw new InvalidDataException("Invalid bootstrap values");
                }
                return bootstrap;
            } finally {
                // Zeroes both buffers on every exit, success or failure, so the raw record bytes
                // do not remain in them.
                Array.Clear(bytes, 0, bytes.Length);
                Array.Clear(next, 0, next.Length);
            }
        }
    }
}
