/*
 * Keeps the cloud warn-type catalogue as a JSON list in a per-user file under the application's
 * base directory, using System.Text.Json in both directions. Read and Write both swallow every
 * exception, so callers get an empty catalogue or a silently skipped write rather than an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;

namespace Weldalio.Sdk.StockWarn.CloudSync
{
    // Per-user on-disk catalogue file (users/<user>/CloudWarnConditionData.json).
    internal sealed class CloudConditionCache
    {
        /// <summary>
        /// Recomputed on each access, so if the current user changes, later reads and writes go to
        /// that user's folder.
        /// </summary>
        private static string Path =>
            System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users",
                Helpers.GetCurUserName(), "CloudWarnConditionData.json");

        public static IEnumerable<WarnTypeDto> Read()
        {
            try
            {
                // A missing file, blank content or any read or parse error all produce an empty
                // sequence.
                if (!File.Exists(Path)) return Enumerable.Empty<WarnTypeDto>();
                var json = File.ReadAllText(Path);
                return string.IsNullOrWhiteSpace(json)
                    ? Enumerable.Empty<WarnTypeDto>()
                    : JsonSerializer.Deserialize<List<WarnTypeDto>>(json);
            }
            catch { return Enumerable.Empty<WarnTypeDto>(); }
        }

        public static void Write(IEnumerable<WarnTypeDto> types)
        {
            try
            {
                // The users/<user> folder is created first because File.WriteAllText does not
                // create missing directories.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
                File.WriteAllText(Path, JsonSerializer.Serialize(types));
            }
            catch { }
        }
    }
}
