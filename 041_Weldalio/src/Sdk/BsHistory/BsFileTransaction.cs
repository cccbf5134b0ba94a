/*
 * Writes a set of files as one unit. Each new content is first written to a temporary file beside
 * its target and checked, and the targets are swapped in one by one only after every item has
 * passed. Before staging, any existing target is copied to a backup. If staging or swapping
 * throws, the targets already swapped are put back in reverse order, or deleted if they did not
 * exist before. Per-file outcomes live in result objects shared by the plans and the returned
 * result, and temporary and backup files are removed at the end unless a restore failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Weldalio.Sdk.BsHistory
{
    public sealed class BsFileTransactionItem
    {
        public string Path { get; set; } = string.Empty;
        public string Content { get; set; } = string.Empty;
        /// <summary>
        /// Optional per-item check on the temporary path, run after the shared readAndValidate;
        /// returning false throws, which aborts the whole transaction and rolls it back.
        /// </summary>
        public Func<string, bool> Validate { get; set; }
    }

    public sealed class BsFileTransactionFileResult
    {
        public string Path { get; set; } = string.Empty;
        public bool OriginalExisted { get; set; }
        public bool Replaced { get; set; }
        public bool RestoreAttempted { get; set; }
        /// <summary>
        /// Starts true so items that never needed restoring report success; only a throwing restore
        /// sets it false, which also keeps that item's backup.
        /// </summary>
        public bool RestoreSucceeded { get; set; } = true;
        public string RestoreFailureReason { get; set; } = string.Empty;
    }

    public sealed class BsFileTransactionResult
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; } = string.Empty;
        public List<BsFileTransactionFileResult> Files { get; } = new List<BsFileTransactionFileResult>();
    }

    public static class BsFileTransaction
    {
        /// <summary>
        /// readAndValidate's return value is not used, so it can reject a file only by throwing.
        /// When given, replaceTarget and restoreTarget take the place of File.Replace/File.Move and
        /// File.Copy and receive source, target and whether the original existed.
        /// </summary>
        public static BsFileTransactionResult Execute(
            IEnumerable<BsFileTransactionItem> items,
            Action<string, string> writeTemporary,
            Func<string, string> readAndValidate,
            Action<string, string, bool> replaceTarget = null,
            Action<string, string, bool> restoreTarget = null)
        {
            if (writeTemporary == null)
                throw new ArgumentNullException(nameof(writeTemporary));
            if (readAndValidate == null)
                throw new ArgumentNullException(nameof(readAndValidate));

            // Plans are built outside the try, so a null item throws out of Execute before any
            // file is touched; a null items sequence gives an empty, successful result.
            var plans = (items ?? Enumerable.Empty<BsFileTransactionItem>()).Select(item => new Plan(item)).ToList();
            var result = new BsFileTransactionResult();
            // The same per-file result objects are referenced by plans and by result.Files, so
            // updates made through a plan show in the returned list.
            result.Files.AddRange(plans.Select(plan => plan.Result));
            try
            {
                foreach (var plan in plans)
                {
                    var directory = Path.GetDirectoryName(plan.Item.Path);
                    if (!string.IsNullOrWhiteSpace(directory))
                        Directory.CreateDirectory(directory);
                    // The original is copied, not moved, so the target stays intact until the
                    // commit loop.
                    plan.Result.OriginalExisted = File.Exists(plan.Item.Path);
                    if (plan.Result.OriginalExisted)
                        File.Copy(plan.Item.Path, plan.BackupPath, true);
                    writeTemporary(plan.TempPath, plan.Item.Content);
                    readAndValidate(plan.TempPath);
                    if (plan.Item.Validate != null && !plan.Item.Validate(plan.TempPath))
                        throw new InvalidDataException(plan.Item.Path + " temporary file validation failed.");
                }

                // Commit starts only after every item was staged and validated; a throw here
                // leaves earlier items swapped and later ones untouched.
                foreach (var plan in plans)
                {
                    if (replaceTarget != null)
                        replaceTarget(plan.TempPath, plan.Item.Path, plan.Result.OriginalExisted);
                    else if (plan.Result.OriginalExisted)
                        File.Replace(plan.TempPath, plan.Item.Path, null);
                    else
                        File.Move(plan.TempPath, plan.Item.Path);
                    // Set only after the swap returns, so rollback restores just the targets that
                    // were actually swapped.
                    plan.Result.Replaced = true;
                }

                result.Success = true;
                return result;
            }
            catch (Exception exception)
            {
                result.FailureReason = exception.Message;
                // Every plan is visited in reverse; unswapped items are flagged RestoreAttempted
                // but left alone, and each restore has its own try so one failure does not stop
                // the rest.
                foreach (var plan in plans.AsEnumerable().Reverse())
                {
                    plan.Result.RestoreAttempted = true;
                    try
                    {
                        if (plan.Result.Replaced)
                        {
                            if (plan.Result.OriginalExisted)
                            {
                                if (restoreTarget != null) restoreTarget(plan.BackupPath, plan.Item.Path, true);
                                else File.Copy(plan.BackupPath, plan.Item.Path, true);
                            }
                            else if (File.Exists(plan.Item.Path))
                            {
                                // A target created by this transaction has no backup, so undoing
                                // it means removing it.
                                File.Delete(plan.Item.Path);
                            }
                        }
                    }
                    catch (Exception restoreException)
                    {
                        plan.Result.RestoreSucceeded = false;
                        plan.Result.RestoreFailureReason = restoreException.Message;
                        // Keep the .bak file for manual recovery when restoration itself failed.
                    }
                }
                return result;
            }
            finally
            {
                // Runs on both return paths: leftover temporary files are removed, and a backup is
                // deleted unless its own restore failed.
                foreach (var plan in plans)
                {
                    TryDelete(plan.TempPath);
                    if (result.Success || plan.Result.RestoreSucceeded)
                        TryDelete(plan.BackupPath);
                }
            }
        }

        private static void TryDelete(string path)
        {
            // Cleanup errors are swallowed so they cannot replace the transaction's own result.
            try { if (File.Exists(path)) File.Delete(path); } catch { }
        }

        /// <summary>
        /// The temporary and backup names append a fresh GUID in N format to the target path, so
        /// they sit in the target's directory and differ on every run.
        /// </summary>
        private sealed class Plan
        {
            public Plan(BsFileTransactionItem item)
            {
                Item = item ?? throw new ArgumentNullException(nameof(item));
                TempPath = item.Path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                BackupPath = item.Path + "." + Guid.NewGuid().ToString("N") + ".bak";
                Result = new BsFileTransactionFileResult { Path = item.Path };
            }

            public BsFileTransactionItem Item { get; }
            public string TempPath { get; }
            public string BackupPath { get; }
            public BsFileTransactionFileResult Result { get; }
        }
    }
}
