/*
 * Runs a silent upgrade of an installed client with no update screen, then installs add-ons listed
 * by the server, reports success or failure and shuts the WPF application down. The constructor
 * validates the command line, ending the process on bad input, and queues StartUpdateAsync on the
 * dispatcher. That run unpacks the bundled 7z packages into a versioned cache folder beside the
 * user's bin folder. It then kills processes started from the install folder, copies user data
 * into the cache, moves the new bin and transaction folders into place and applies Update.json
 * file patches. Missing or outdated add-ons are installed and recorded in bin\addon_installed.json
 * only after that succeeds. A separate path updates the add-on keyed lumi directly or stages it
 * for the next restart, reusing the add-on lists held in fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CynoLix
{
    /// <summary>
    /// One instance drives one upgrade run from construction to application shutdown, so the fields
    /// below hold the state of that single run and are shared by the update, reporting and add-on
    /// methods.
    /// </summary>
    public class WeldalioAutoUpdateLayout : UserControl
    {
        // 安装路径
        private string _userBinDir = string.Empty;
        /// <summary>
        /// Set in InitData to the transaction folder beside the bin folder, e.g.
        /// C:\app\transaction; UpdateTrade swaps it and MoveUserData copies its data into the
        /// cache.
        /// </summary>
        private string _userTransactionDir = string.Empty;
        /// <summary>
        /// These three values are sent to the log service by SendToElk, and the id and run mode
        /// also by the per-add-on callback in InstallAddonsSilentAsync; _errorCode keeps its
        /// initial failure text unless StartUpdateAsync records success.
        /// </summary>
        private string _currentElkId = ElkIds.WeldalioB2CRunUpdateId;
        private string _errorCode = "升级失败";
        private string _currentRunMode = "RunUpdate";
        private CommandLineArgs _cmdArgs;
        /// <summary>
        /// Result code for SendToElk: it stays 0 unless StartUpdateAsync sets it to 1 after a
        /// successful update.
        /// </summary>
        private int _codeReuslt { get; set; }
        /// <summary>
        /// Counter that UpdateAsync steps from its current value past 100 after a successful
        /// install, sleeping about 10 ms per step, so from 0 that wait lasts roughly a second.
        /// </summary>
        private int _percentage = 0;

        /// <summary>
        /// Add-on entries from the server config, filled by InstallAddonsSilentAsync or
        /// UpdateLumiFromUpdateLayoutAsync and read by GetSilentInstallAddons, so they must be
        /// loaded before that filter runs.
        /// </summary>
        private List<AddonResource> _availableAddons = new();
        /// <summary>
        /// Entries read from bin\addon_installed.json; they are compared with _availableAddons by
        /// key, version and MD5 to decide what needs installing.
        /// </summary>
        private List<InstalledAddon> _localInstalledAddons = new();
        private AddonInstallService _addonService = new AddonInstallService();
        /// <summary>
        /// Versioned cache folder set by UpdateAsync; it is passed to the add-on config and install
        /// calls and to the cleanup in StartUpdateAsync's finally block, where it is still null if
        /// the run failed before reaching that assignment.
        /// </summary>
        private string? _bundledAddonDirectory;
        /// <summary>
        /// Argument checks run synchronously here, so invalid input ends the process before any
        /// update work is queued.
        /// </summary>
        public WeldalioAutoUpdateLayout(string[] args)
        {
            InitData(args);
            // 静默升级：直接执行升级并关闭（跳过UI）
            Helps.OutPut("静默升级，直接运行升级", Array.Empty<object>());
            // BeginInvoke queues the update on the UI dispatcher, so it starts only after the
            // constructor has returned; the returned task is discarded, and the run ends by
            // shutting the application down itself.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Helps.OutPut("异步执行静默升级bin=" + _userBinDir, Array.Empty<object>());
                StartUpdateAsync();
            }));
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="args"></param>
        private void InitData(string[] args)
        {
            // The log goes to the user's temp folder under the product id and exe version; it is
            // set up first so every later step, argument errors included, is logged.
            Helps.InitLoger(Path.Combine(Path.GetTempPath(), ProductInfo.Current.ProductId, Helps.GetExeVersion()!), "UpdateLoggerC#.txt");
            Helps.OutPut("********C# WeldalioAutoUpdateLayout 部分********", Array.Empty<object>());

            //解析命令行
            _cmdArgs = new CommandLineArgs(args);

            //修补UserBinDir末尾\
            if (_cmdArgs.ContainsKey("UserBinDir"))
            {
                // Trailing double quotes are stripped before any other use, so a value such as
                // C:\app\bin\" becomes C:\app\bin\ and can pass the Directory.Exists check below.
                _cmdArgs["UserBinDir"] = _cmdArgs["UserBinDir"].TrimEnd('\"');
            }

            // Each parsed argument is logged as key=value, so a failed run can be traced from the
            // log alone.
            foreach (string key in _cmdArgs.Keys)
            {
                Helps.OutPut("args:" + key + "=" + _cmdArgs[key], Array.Empty<object>());
            }

            #region 校验参数
            //校验SilentUpdate
            if (!_cmdArgs.ContainsKey("SilentUpdate"))
            {
                Helps.OutPut("CommandLineArgs参数错误，当前为非静默升级，新版自动升级一定是静默升级", Array.Empty<object>());
                // Environment.Exit ends the whole process with code 0, so a run without
                // SilentUpdate stops here and sends no report.
                Environment.Exit(0);
            }

            //校验RunMode,UserBinDir,HistoryVersion,UpdateValue
            if (!_cmdArgs.ContainsKey("RunMode") || !_cmdArgs.ContainsKey("UserBinDir") || !_cmdArgs.ContainsKey("HistoryVersion") || !_cmdArgs.ContainsKey("UpdateValue") || !Directory.Exists(_cmdArgs["UserBinDir"]))
            {
                // All four keys are required and UserBinDir must name an existing folder;
                // otherwise the process exits with code 0 before anything on disk is changed.
                Helps.OutPut("CommandLineArgs参数错误", Array.Empty<object>());
                Environment.Exit(0);
            }
            #endregion 校验参数

            //拿到安装目录：本身是"C:\\sshyelivetest\\bin\\"这样的路径，不可直接GetParent取父路径
            _userBinDir = GetPureDir(_cmdArgs["UserBinDir"]);
            // With the trailing separator removed, GetParent returns the real parent: C:\app\bin\
            // becomes C:\app\bin, whose parent is C:\app.
            var parentDir = Directory.GetParent(_userBinDir).FullName;
            Helps.OutPut("parentDir=" + parentDir, Array.Empty<object>());

            //交易文件拿最新安装路径进行拼装
            _userTransactionDir = Path.Combine(parentDir, "transaction");
            // The transaction path is built from the install root even when the folder does not
            // exist; MoveUserData and UpdateTrade check for it themselves.
            Helps.OutPut("_userTransactionDir=" + _userTransactionDir, Array.Empty<object>());
            var xiadanPath = Path.Combine(_userTransactionDir, "xiadan.exe");
            // Whether xiadan.exe exists is only logged here and decides nothing.
            Helps.OutPut($"xiadan={xiadanPath}****isExists={File.Exists(xiadanPath)}", Array.Empty<object>());

            //获取userId
            if (_cmdArgs.ContainsKey("UserId"))
            {
                // UserId is optional; when given it is stored in Helps.CurrentUserId and sent with
                // the log-service and add-on reports.
                Helps.CurrentUserId = _cmdArgs["UserId"];
            }
        }

        /// <summary>
        /// Returns the path without a trailing separator: Path.GetDirectoryName on C:\app\bin\
        /// yields C:\app\bin, while C:\app\bin is returned unchanged.
        /// </summary>
        private string GetPureDir(string strPath)
        {
            if (Path.EndsInDirectorySeparator(strPath))
            {
                return Path.GetDirectoryName(strPath);
            }
            else
            {
                return strPath;
            }
        }

        /// <summary>
        /// 静默升级：直接执行升级并关闭（跳过UI界面）
        /// </summary>
        /// <returns></returns>
        private async Task<bool> StartUpdateAsync()
        {
            // Stays false if UpdateAsync throws, so an exception counts as a failed update.
            var updateIsok = false;

            try
            {
                // Only the core update decides the outcome; the result of InstallAddonsSilentAsync
                // is not read, so add-on failures never turn a successful update into a failed
                // one.
                updateIsok = await UpdateAsync(_userBinDir, _userTransactionDir);
                if (updateIsok)
                {
                    await InstallAddonsSilentAsync();
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut(ex.ToString(), Array.Empty<object>());
            }
            finally
            {
                // The finally block runs on success, failure and exception alike, so the
                // bundled-package cleanup and the reports below happen on every path.
                AddonInstallService.CleanupBundledLumiPackages(_bundledAddonDirectory);
                // Restores the taskbar entry of the host window when the control sits in one.
                ShowWindowInTaskbar(true);

                if (updateIsok)
                {
                    // 1 is the success code sent by SendToElk; on failure the field keeps its
                    // initial value 0.
                    _codeReuslt = 1;

                    _errorCode = "升级成功";

                    //升级用户埋点
                    SendMaiDian(UpdateStatues.Success);
                    Helps.OutPut("本次升级成功", Array.Empty<object>());
                }
                else
                {
                    Helps.OutPut($"本次升级失败", Array.Empty<object>());
                    //升级用户埋点
                    SendMaiDian(UpdateStatues.Failed);

                    // The error report is awaited, so that it is sent before the shutdown below.
                    await SendErrorReportAsync();
                }

                // Both outcomes are sent to the log service and the pending update report is
                // flushed here, before the shutdown that follows the finally block.
                await SendToElk();
                await LumiUpdateReport.FlushAsync();
            }

            // Shutdown is requested only once every awaited report in the finally block has
            // completed.
            Helps.OutPut("静默升级结束，关闭程序", Array.Empty<object>());
            // 静默模式：直接关闭应用
            System.Windows.Application.Current.Shutdown();
            // The constructor discards this task, so the return value is not read there.
            return updateIsok;
        }

        /// <summary>
        /// Does the file work on a thread-pool thread so the UI dispatcher stays free; updateResult
        /// is captured by the lambda and returned once the task completes. The result is false when
        /// either 7z extraction fails or UpdateExeAsync reports failure.
        /// </summary>
        private async Task<bool> UpdateAsync(string userBinDir, string userTransactionDir)
        {
            var updateResult = false;

            await Task.Run(async () =>
            {
                Helps.OutPut("*******开始解压*******", Array.Empty<object>());

                // parentDir is the folder above this updater's own folder, where 7z.exe and the
                // packages are looked up: with a base directory of D:\pkg\tool\ the inner
                // GetParent only drops the trailing separator and the outer one yields D:\pkg.
                var parentDir = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName;
                // The cache sits beside the user's bin folder, e.g. C:\app\bin gives C:\app\cache.
                var cache = Path.Combine(Directory.GetParent(userBinDir).FullName, "cache");

                // 删除现有缓存目录，确保全量安装避免旧文件残留
                if (Directory.Exists(cache))
                {
                    // The old cache is removed first so the new version is unpacked into an empty
                    // folder and no files from an earlier run get moved into the installation; a
                    // failed delete is only logged.
                    var isok = Helps.ShellExecute(cache, "", FO_Func.FO_DELETE);
                    Helps.OutPut($"删除缓存目录{cache}**delCacheResult={isok}", Array.Empty<object>());
                }

                Helps.CreateDirectory(cache);
                Helps.SetFileSecurity(cache);

                // 缓存安装包
                var cacheCurrentVerDir = Path.Combine(cache, Helps.GetExeVersion()!);
                // Stored before extraction so the add-on steps and the final cleanup see the same
                // folder, cache\<exe version>.
                _bundledAddonDirectory = cacheCurrentVerDir;

                //将安装包文件解压到当前文件夹下
                var sevenZ = Path.Combine(parentDir, "7z.exe");
                var installDotSevenPath = Path.Combine(parentDir, "install.7z");
                var coreDotSevenPath = Path.Combine(parentDir, $"{ProductInfo.Current.SystemCoreFolderName}.7z");

                Helps.OutPut("_pparentDir=" + parentDir, Array.Empty<object>());
                Helps.OutPut($"7z.exe filePath={sevenZ}****isExists={File.Exists(sevenZ)}", Array.Empty<object>());
                Helps.OutPut($"install.7z filePath={installDotSevenPath}****isExists={File.Exists(installDotSevenPath)}", Array.Empty<object>());
                Helps.OutPut($"{ProductInfo.Current.SystemCoreFolderName}.7z filePath={coreDotSevenPath}****isExists={File.Exists(coreDotSevenPath)}", Array.Empty<object>());

                //等待安装包解压完成
                var installUn7zResult = Helps.ExecuteCommand(sevenZ, parentDir, new List<string> { "x", "-y", installDotSevenPath ?? "" , "-o" + cacheCurrentVerDir });
                var coreUn7zResult = Helps.ExecuteCommand(sevenZ, parentDir, new List<string> { "x", "-y", coreDotSevenPath ?? "", "-o" + Path.Combine(cacheCurrentVerDir, "bin") });
                //复制red目录
                var redCopyResult = Helps.CopyDirectory(Path.Combine(parentDir, "red"), Path.Combine(cacheCurrentVerDir, "bin", "red"));
                // The red folder copy result is logged but, unlike the two extractions, does not
                // stop the update.
                Helps.OutPut($"installUn7zResult={installUn7zResult}***coreUn7zResult={coreUn7zResult}***redCopyResult={redCopyResult}", Array.Empty<object>());

                // Either extraction failing ends the task with updateResult false before anything
                // in the installation is touched.
                if (!installUn7zResult || !coreUn7zResult)
                {
                    Helps.OutPut("解压失败", Array.Empty<object>());
                    updateResult = false;
                    return;
                }

                //移动行情客户端用户数据
                var runningFilePath = string.Empty;
                // Processes started from anywhere under the install root are killed, except those
                // under bin\UpdateWorking; when any were killed, the 1.5 s pause gives them time
                // to exit before user data is copied.
                if (IsRunHapp(Directory.GetParent(userBinDir).FullName, ref runningFilePath, Path.Combine(userBinDir, "UpdateWorking")))
                {
                    await Task.Delay(1500);
                }
                // User data is copied into the cache before UpdateExeAsync moves the cache into
                // place, so it is carried into the new installation.
                MoveUserData(cacheCurrentVerDir, userBinDir, userTransactionDir);

                //升级程序
                updateResult = await UpdateExeAsync(cache, userBinDir, userTransactionDir);

                // After a successful install the loop below only waits: _percentage climbs to 101
                // with a 10 ms sleep per step, blocking this thread-pool thread, not the
                // dispatcher.
                if (updateResult)
                {
                    Helps.OutPut("UpdateAsync等待安装完成", Array.Empty<object>());
                    while (_percentage <= 100)
                    {
                        Thread.Sleep(10);
                        _percentage++;
                    }
                }
                else
                {
                    Helps.OutPut("UpdateAsync无需等待安装完成", Array.Empty<object>());
                }
            });

            // Logged after the task has completed, when updateResult holds its final value.
            Helps.OutPut("UpdateAsync Task返回了", Array.Empty<object>());

            return updateResult;
        }

        /// <summary>
        /// 迁移数据
        /// </summary>
        /// <param name="cacheCurrentVerDir"></param>
        /// <param name="userBinDir"></param>
        /// <param name="userTransactionDir"></param>
        private void MoveUserData(string cacheCurrentVerDir, string userBinDir, string userTransactionDir)
        {
            Helps.OutPut("*******开始迁移行情客户端用户数据*******", Array.Empty<object>());

            var userFrom = Path.Combine(userBinDir, "users");
            var userTo = Path.Combine(cacheCurrentVerDir, "bin");
            Helps.OutPut("userFrom=" + userFrom + "***userTo=" + userTo, Array.Empty<object>());

            //迁移用户数据
            if (Directory.Exists(userFrom))
            {
                // The users folder is copied toward the cache's bin folder, which UpdateMain later
                // moves over the live bin folder, so user data survives the swap.
                var userRetult = Helps.ShellExecute(userFrom, userTo, FO_Func.FO_COPY);
                Helps.OutPut($"copyUsersResult={userRetult}", Array.Empty<object>());
            }


            //迁移用户渠道文件channel_info.xml
            var oldPath = Path.Combine(userBinDir, "channel_info.xml");

            var newPath = Path.Combine(cacheCurrentVerDir, "bin", "channel_info.xml");
            if (File.Exists(oldPath))
            {
                // Overwrite is true, so the user's channel file replaces any copy shipped in the
                // package.
                File.Copy(oldPath, newPath, true);
            }

            Helps.OutPut("*******开始迁移交易数据*******", Array.Empty<object>());
            //迁移交易文件
            var userTransactionCopyTo = Path.Combine(cacheCurrentVerDir, "transaction");

            //若用户未安装交易，或升级包没有带交易，无需迁移
            if (Directory.Exists(userTransactionDir) && Directory.Exists(userTransactionCopyTo))
            {
                // Runs under the same condition UpdateTrade checks before it swaps the transaction
                // folders, so data is only copied into a package folder that will actually be
                // moved into place.
                var result = Helps.DirctoryCopyOverWrite_False(userTransactionDir, userTransactionCopyTo);
                Helps.OutPut($"迁移交易数据result={result}", Array.Empty<object>());
            }
            else
            {
                Helps.OutPut("本地没有交易，或者升级包没有带交易，交易无需升级，不需要迁移用户数据", Array.Empty<object>());
            }

            var uninstFilePathFrom = Path.Combine(userBinDir, "WeldalioUnist.exe");
            var uninstFilePathTo = Path.Combine(cacheCurrentVerDir, "bin", "WeldalioUnist.exe");
            Helps.OutPut("uninstFilePathFrom=" + uninstFilePathFrom + "***uninstFilePathTo=" + uninstFilePathTo, Array.Empty<object>());
            if (File.Exists(uninstFilePathFrom))
            {
                // The existing uninstaller is copied into the new bin folder so it is still
                // present after the swap.
                var uninstFileCopyResult = Helps.ShellExecute(uninstFilePathFrom, uninstFilePathTo, FO_Func.FO_COPY);
                Helps.OutPut($"uninstFile copy result={uninstFileCopyResult}", Array.Empty<object>());
            }

            // Autostart is rewritten only when already enabled; the command starts happ.exe
            // through cmd with the bin folder as working directory, e.g. cmd /c start "" /d
            // "C:\app\bin\" "C:\app\bin\happ.exe".
            if (Helps.IsAutoStart(ProductInfo.Current.ProductName))
            {
                var appDir = userBinDir + @"\";
                var param = "cmd /c start \"\" /d \"" + appDir + "\" \"" + Path.Combine(userBinDir, "happ.exe") + "\"";

                Helps.SetAutostart(ProductInfo.Current.ProductName, param);
                Helps.OutPut("重新设置开机自启动param=" + param, Array.Empty<object>());
            }
        }


        /// <summary>
        /// 升级ovs等差异文件
        /// </summary>
        /// <param name="userBinDir"></param>
        /// <returns></returns>
        private bool UpdateFiles(string userBinDir)
        {
            // Applies per-file patches listed in bin\UpdateFiles\Update.json, with source and
            // destination paths relative to the install root. A file is copied only when both
            // files exist and the destination's MD5 differs from the entry's Md5Value; entries
            // with a missing file are skipped without affecting the result. Returns true when
            // there is no Update.json, and false when a copy fails or an exception occurs.
            var returnValue = true;
            try
            {
                // UpdateExeAsync calls this after UpdateMain, so the Update.json read here is the
                // one from the newly moved bin folder.
                var updateJsonpath = Path.Combine(userBinDir, "UpdateFiles", "Update.json");
                var parentDir = Directory.GetParent(userBinDir).FullName;

                var isExistUpdateJson = File.Exists(updateJsonpath);

                Helps.OutPut($"updateJsonpath={updateJsonpath},isExistUpdateJson={isExistUpdateJson}", Array.Empty<object>());

                if (isExistUpdateJson)
                {
                    // Deserialized with default options, so JSON property names must match the
                    // UpdateFileData names exactly, case included; a null result or FileList
                    // throws and is caught below as a failure.
                    var fileData = JsonSerializer.Deserialize<UpdateFileData>(File.ReadAllText(updateJsonpath), (JsonSerializerOptions?)null);
                    var fileProperties = fileData.FileList;

                    foreach (var fileproperty in fileProperties)
                    {
                        //拼装源路径和目标路径
                        var sourceFilePath = Path.Combine(parentDir, fileproperty.SourceFilePath);
                        // Example: with the root C:\app and DestFilePath bin\x.dat the target is
                        // C:\app\bin\x.dat; a rooted path in the entry replaces the root, since
                        // Path.Combine drops the earlier parts.
                        var destFilePath = Path.Combine(parentDir, fileproperty.DestFilePath);

                        var isExistSourceFile = File.Exists(sourceFilePath);
                        var isExistDestFile = File.Exists(destFilePath);

                        Helps.OutPut($"sourceFilePath={sourceFilePath},isExistSourceFile={isExistSourceFile};destFilePath={destFilePath},isExistDestFile={isExistDestFile}", Array.Empty<object>());

                        //1.源文件和目标文件都存在
                        if (isExistSourceFile & isExistDestFile)
                        {
                            // Md5Value is compared with the current destination, so a destination
                            // that already has the expected hash is left alone; the source file's
                            // own hash is not checked.
                            var destFileMd5 = Helps.GetMD5FromFile(destFilePath);
                            Helps.OutPut("sourceFileMd5=" + fileproperty.Md5Value + ";destFileMd5=" + destFileMd5, Array.Empty<object>());

                            //2.如果目标文件md5值不等于要比较的md5文件件，说明需要升级文件，替换文件

                            if (destFileMd5 != fileproperty.Md5Value)
                            {
                                var copyResult = Helps.CopyFile(sourceFilePath, destFilePath);
                                Helps.OutPut($"{fileproperty.FileName} copyResult={copyResult}", Array.Empty<object>());
                                // A failed copy marks the result false but does not stop the loop,
                                // so the remaining files are still processed. An exception
                                // abandons the rest of the files and marks the result false.
                                if (!copyResult)
                                {
                                    returnValue = false;
                                }
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // Any exception, e.g. malformed JSON, ends processing of the remaining entries and
                // returns false; UpdateExeAsync only logs this result.
                Helps.OutPut(ex.ToString() ?? "", Array.Empty<object>());
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// 升级流程
        /// </summary>
        /// <param name="cacheDir"></param>
        /// <param name="userBinDir"></param>
        /// <param name="userTransactionDir"></param>
        /// <returns></returns>
        private async Task<bool> UpdateExeAsync(string cacheDir, string userBinDir, string userTransactionDir)
        {
            // Swaps the new version into place: kills processes from the install root, moves the
            // cache bin folder over the user's bin folder, swaps the transaction folder via a
            // backup, then applies file patches. Returns true only when both the main and the
            // transaction step succeed; UpdateFiles runs only then and does not affect the return
            // value.
            var backupDir = Path.Combine(cacheDir, _cmdArgs["HistoryVersion"] ?? "");
            var cacheCurrentVerDir = Path.Combine(cacheDir, $"{Helps.GetExeVersion()}");

            // When HistoryVersion equals this exe's version, the backup folder would be the cache
            // version folder itself, so Old is appended: a version V gives cache\VOld instead of
            // cache\V.
            if (_cmdArgs["HistoryVersion"] == Helps.GetExeVersion())
            {
                //逻辑执行到此说明,用户是版本回滚安装
                backupDir = Path.Combine(cacheDir, _cmdArgs["HistoryVersion"] + "Old");
            }
            var userInstallDir = Directory.GetParent(userBinDir).FullName;

            //UpdateWorking线程数据目录
            var updateWorkingDir = Path.Combine(userBinDir, "UpdateWorking");

            Helps.OutPut("userInstallDir=" + userInstallDir, Array.Empty<object>());
            var runfilepath = string.Empty;
            // Same kill pass as in UpdateAsync; after a kill it runs once more 1.5 s later to
            // catch processes started in between, and the second result is ignored.
            if (IsRunHapp(userInstallDir, ref runfilepath, updateWorkingDir))
            {
                await Task.Delay(1500);
                IsRunHapp(userInstallDir, ref runfilepath, updateWorkingDir);
            }

            //升级主程序
            var mainResult = UpdateMain(cacheCurrentVerDir, backupDir, userBinDir);
            var tradeResult = false;
            if (mainResult)
            {
                //升级交易程序
                tradeResult = UpdateTrade(cacheCurrentVerDir, backupDir, userTransactionDir);
            }

            if (mainResult && tradeResult)
            {
                var updateFilesResult = UpdateFiles(userBinDir);
                Helps.OutPut($"updateFilesResult={updateFilesResult}", Array.Empty<object>());
            }

            return mainResult && tradeResult;
        }

        /// <summary>
        /// 升级主程序：将缓存中的bin目录移动到用户安装目录
        /// </summary>
        /// <param name="cacheCurrentVerDir"></param>
        /// <param name="backupDir"></param>
        /// <param name="userBinDir"></param>
        /// <returns></returns>
        private bool UpdateMain(string cacheCurrentVerDir, string backupDir, string userBinDir)
        {
            // gradeini.txt is deleted from the live bin folder before the new files are moved over
            // it; Helps.MoveDirectory signals failure by throwing, which is caught below and
            // turned into a false result.
            Helps.Delete(Path.Combine(userBinDir, "gradeini.txt"));

            Helps.OutPut("静默升级，无需备份", Array.Empty<object>());
            string cacheBindir = Path.Combine(cacheCurrentVerDir, "bin");
            Helps.OutPut("剪切主程序:" + cacheBindir + "***到***" + userBinDir, Array.Empty<object>());

            var moveResult = false;
            try
            {
                Helps.MoveDirectory(cacheBindir, userBinDir); // 移动文件夹
                moveResult = true;
            }
            catch(Exception e) 
            { 
                moveResult = false;
                Helps.OutPut($"移动文件夹失败:{cacheBindir}***到***{userBinDir}, {e}", Array.Empty<object>()); 
            }

            Helps.OutPut($"movehsetupBinResult={moveResult}", Array.Empty<object>());
            if (!moveResult)
            {
                Helps.OutPut("主程序升级失败", Array.Empty<object>());
                return false;
            }

            // Whether xiadan.exe exists after the move is only logged and does not change the
            // result.
            var xiadanPath = Path.Combine(_userTransactionDir, "xiadan.exe");
            Helps.OutPut($"xiadan={xiadanPath}****isExists={File.Exists(xiadanPath)}", Array.Empty<object>());

            //记录界面日志
            Helps.OutPut("主程序升级成功", Array.Empty<object>());
            return true;
        }

        /// <summary>
        /// 升级交易程序
        /// </summary>
        /// <param name="cacheCurrentVerDir"></param>
        /// <param name="backupDir"></param>
        /// <param name="userTransactionDir"></param>
        /// <returns></returns>
        private bool UpdateTrade(string cacheCurrentVerDir, string backupDir, string userTransactionDir)
        {
            // The swap is move-based: the live transaction folder moves to <backup>\transaction,
            // the new one moves in, and if that second move fails the backup is moved back so the
            // user keeps the previous folder. Returns true when there is nothing to swap.
            var cacheTransactionDir = Path.Combine(cacheCurrentVerDir, "transaction");
            var backuptransactionDir = Path.Combine(backupDir, "transaction");

            //先备份
            if (Directory.Exists(userTransactionDir) && Directory.Exists(cacheTransactionDir))
            {
                Helps.OutPut("备份交易程序:" + userTransactionDir + "***剪贴到***" + backuptransactionDir, Array.Empty<object>());

                var bakResult = Helps.ShellExecute(userTransactionDir, backuptransactionDir, FO_Func.FO_MOVE);
                Helps.OutPut($"moveTransactionResult={bakResult}", Array.Empty<object>());
                // If the backup move fails nothing else was touched yet, so the step fails without
                // a restore.
                if (!bakResult)
                {
                    Helps.OutPut("交易升级失败", Array.Empty<object>());
                    return false;
                }

                Helps.OutPut("剪切交易:" + cacheTransactionDir + "***剪贴到***" + userTransactionDir, Array.Empty<object>());

                var transactionResult = Helps.ShellExecute(cacheTransactionDir, userTransactionDir, FO_Func.FO_MOVE);
                Helps.OutPut($"movehTransactionResult={transactionResult}", Array.Empty<object>());
                if (!transactionResult)
                {
                    // The restore result is only logged; the step reports failure either way.
                    var restoreResult = Helps.ShellExecute(backuptransactionDir, userTransactionDir, FO_Func.FO_MOVE);
                    Helps.OutPut($"restoreTransactionResult={restoreResult}", Array.Empty<object>());
                    Helps.OutPut("交易升级失败", Array.Empty<object>());
                    return false;
                }

                Helps.OutPut("交易升级成功", Array.Empty<object>());
            }
            else
            {
                Helps.OutPut("本地没有交易，或者升级包没有带交易，交易无需升级", Array.Empty<object>());
                return true;
            }

            return true;
        }

        /// <summary>
        /// 任务栏显示gui程序
        /// </summary>
        /// <param name="isShow"></param>
        private void ShowWindowInTaskbar(bool isShow)
        {
            // GetWindow returns null when the control is not inside a window, and then nothing
            // changes.
            var hosWindow = System.Windows.Window.GetWindow(this);

            if (hosWindow!=null)
            {
                hosWindow.ShowInTaskbar = isShow;
            }
        }

        /// <summary>
        /// 判断路径是否在目录中（包括子目录）
        /// </summary>
        /// <param name="filePath">进程路径（如：D:\weldalio\bin\weldalio.exe）</param>
        /// <param name="directoryPath">目标目录（如：D:\weldalio）</param>
        /// <returns>是否在目录中</returns>
        private static bool IsFileInDirectory(string filePath, string directoryPath)
        {
            // A null or blank argument throws; IsRunHapp swallows that per process, so a blank
            // directory matches nothing. GetFullPath resolves relative parts, e.g.
            // D:\app\tmp\..\x.dll becomes D:\app\x.dll, which the zip entry checks depend on.
            if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(directoryPath))
            {
                throw new ArgumentException("进程路径和目录路径不能为空");
            }

            // 统一转换为绝对路径并清理尾部斜杠
            string fullFilePath = Path.GetFullPath(filePath);
            // The trailing separator is trimmed and then added back once, so "D:\weldalio" and
            // "D:\weldalio\" both become "D:\weldalio\". Without it, "D:\weldalio2\x.exe" would match
            // the directory "D:\weldalio" as a prefix.
            string fullDirPath = Path.GetFullPath(directoryPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar; // 确保匹配子目录

            // The comparison ignores case, as Windows paths do: D:\APP\bin\a.exe lies in d:\app.
            return fullFilePath.StartsWith(fullDirPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Kills every other process whose main module lies under Installpath but not under
        /// excludepath: with C:\app and C:\app\bin\UpdateWorking, C:\app\bin\happ.exe is killed
        /// while C:\app\bin\UpdateWorking\x.exe is spared. filePath receives the path of the last
        /// process killed. Processes whose MainModule cannot be read, or that fail to die, are
        /// skipped by the empty catch; returns true once any Kill call returned without throwing.
        /// </summary>
        private bool IsRunHapp(string Installpath, ref string filePath, string excludepath)
        {
            Helps.OutPut("检测安装目录Installpath=" + Installpath + " 是否有进程运行, excludePath=" + excludepath, Array.Empty<object>());

            var isrunning = false;
            using (var curprocess = Process.GetCurrentProcess())
            {
                int curprocessId = curprocess.Id;
                Process[] processes = Process.GetProcesses();
                foreach (Process process in processes)
                {
                    try
                    {
                        // The updater skips its own process, so it never kills itself even if it
                        // runs from inside the install root.
                        if (process.Id == curprocessId)
                            continue;
                        var processPath = process.MainModule.FileName;

                        if (IsFileInDirectory(processPath, Installpath)
                            && !IsFileInDirectory(processPath, excludepath)
                            )
                        {
                            filePath = processPath;
                            Helps.OutPut("杀死进程 Process=" + processPath, Array.Empty<object>());
                            // Kill does not wait for the process to exit; callers add a delay
                            // afterwards.
                            process.Kill();
                            isrunning = true;
                        }

                    }
                    catch
                    {

                    }
                    finally
                    {
                        // Every Process object from GetProcesses is disposed, whether it was
                        // killed or not.
                        process.Dispose();
                    }
                }
                return isrunning;
            }
                
        }

        #region 数据上报ELK服务

        /// <summary>
        /// 获取升级埋点数据Key
        /// </summary>
        /// <param name="statue"></param>
        /// <returns></returns>
        private static string GetId(UpdateStatues statue)
        {
            // Maps a status and the product id to a fixed tracking id; any other product id, or a
            // status not listed, leaves the id empty.
            var id = string.Empty;

            switch (statue)
            {
                case UpdateStatues.Now:
                    if (ProductInfo.Current.ProductId == "WeldalioB2C")
                    {
                        id = "Weldalio_5ebe0657_529";
                    }
                    else if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                    {
                        id = "Weldalio_5ebe08e4_829";
                    }
                    break;

                case UpdateStatues.Later:
                    if (ProductInfo.Current.ProductId == "WeldalioB2C")
                    {
                        id = "Weldalio_5ebe0753_381";
                    }
                    else if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                    {
                        id = "Weldalio_5ebe0929_819";
                    }
                    break;

                case UpdateStatues.Success:
                    if (ProductInfo.Current.ProductId == "WeldalioB2C")
                    {
                        id = "Weldalio_5ebe07b9_753";
                    }
                    else if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                    {
                        id = "Weldalio_5ebe095e_750";
                    }
                    break;

                case UpdateStatues.Failed:
                    if (ProductInfo.Current.ProductId == "WeldalioB2C")
                    {
                        id = "Weldalio_5ebe07f3_823";
                    }
                    else if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                    {
                        id = "Weldalio_5ebe0989_69";
                    }
                    break;
            }

            return id;
        }

        /// <summary>
        /// 隐秘埋点
        /// </summary>
        /// <param name="statue"></param>
        private static void SendMaiDian(UpdateStatues statue)
        {
            // Sends one GET with the current time and the id from GetId, only for the two listed
            // product ids; Wait blocks the calling thread until the request completes or fails,
            // and failures are ignored.
            if (ProductInfo.Current.ProductId == "WeldalioB2C" || ProductInfo.Current.ProductId == "WeldalioFuturePro")
            {
                var dateTimeNow = DateTime.Now;
                // DateTime.ToString() uses the current culture's format, so the ts value depends
                // on regional settings.
                String timeStamp = dateTimeNow.ToString();
                var url = "http://stat.vendor.example/q?ts=" + timeStamp + "&ld=client&id=" + GetId(statue);
                using (HttpClient client = new HttpClient())
                {
                    // The request is waited for before the client is disposed. A failed request
                    // is ignored.
                    try { client.GetAsync(url).Wait(); } catch { }
                }
            }
        }

        /// <summary>
        /// 升级失败错误上报
        /// </summary>
        private async Task SendErrorReportAsync()
        {
            //tmp目录

            var tempPath = Helps.GetLoggerStr( Path.Combine(Path.GetTempPath(), ProductInfo.Current.ProductId, Helps.GetExeVersion()!, "UpdateLogger.txt"));

            // The payload combines the in-memory log with the text Helps.GetLoggerStr returns for
            // UpdateLogger.txt in the product's temp folder; it is sent only for the two listed
            // product ids.
            if (ProductInfo.Current.ProductId == "WeldalioB2C" || ProductInfo.Current.ProductId == "WeldalioFuturePro")
            {
                await Helps.TrySend($"{ProductInfo.Current.ProductId}_UpdateFailed", Helps.LoggerStr.ToString() + tempPath);
            }
        }

        /// <summary>
        /// ELKWeldalioB2C也上传
        /// </summary>
        /// <returns></returns>
        private async Task SendToElk()
        {
            // Only this product id reports here; exceptions are logged so a reporting error does
            // not stop the shutdown that follows.
            if (ProductInfo.Current.ProductId == "WeldalioB2C")
            {
                try
                {
                    //升级：交易客户端、行情客户端 都拿Elk升级ID
                    await Helps.SendLoggerToElk(_currentElkId, _codeReuslt, _currentRunMode, _errorCode, Helps.CurrentUserId);
                }
                catch (Exception ex)
                {
                    Helps.OutPut(ex.ToString(), Array.Empty<object>());
                }
            }
        }

        #endregion 数据上报ELK服务



        #region 插件安装相关

        /// <summary>
        /// Returns an empty list when the file is missing, deserializes to null, or cannot be read
        /// or parsed, so callers never receive null.
        /// </summary>
        private List<InstalledAddon> ReadLocalInstalledAddons()
        {
            string configPath = Path.Combine(_userBinDir, "addon_installed.json");

            if (!File.Exists(configPath))
            {
                Helps.OutPut("本地插件配置不存在: " + configPath, Array.Empty<object>());
                return new List<InstalledAddon>();
            }

            try
            {
                var json = File.ReadAllText(configPath);
                // Default options, so property names in the file must match InstalledAddonsConfig
                // exactly, case included.
                var config = JsonSerializer.Deserialize<InstalledAddonsConfig>(json);

                Helps.OutPut($"读取到 {config?.InstalledAddons?.Count ?? 0} 个本地已安装插件", Array.Empty<object>());

                return config?.InstalledAddons ?? new List<InstalledAddon>();
            }
            catch (Exception ex)
            {
                Helps.OutPut("读取本地插件配置异常: " + ex.Message, Array.Empty<object>());
                return new List<InstalledAddon>();
            }
        }

        /// <summary>
        /// 静默过滤插件：读取后台返回的配置，实现双重过滤
        /// 
        /// 过滤来源1 - 交集（需要安装或更新的插件）：
        ///   在后台配置中 AND 本地已安装 → 版本/MD5不一致时加入安装列表
        /// 
        /// 过滤来源2 - 后台默认安装：
        ///   后台 DefaultInstall=true 且 本地未安装或版本/MD5不一致 → 加入安装列表
        /// </summary>
        private List<AddonResource> GetSilentInstallAddons()
        {
            // Example: the server lists A (DefaultInstall false), B and C (both true); locally A
            // has an older version and C matches. The first pass adds A; the second adds B, which
            // is not installed, and skips C. Local entries unknown to the server are ignored, and
            // a server add-on with DefaultInstall false that is not installed locally is never
            // chosen. addedKeys keeps each key once across both passes.
            var addedKeys = new HashSet<string>();
            var updateAddons = new List<AddonResource>();

            // 本地已安装（用于过滤来源1 和 确认哪些插件已经安装过）
            foreach (var local in _localInstalledAddons)
            {
                // FirstOrDefault means only the first server entry with a matching key is
                // considered.
                var matched = _availableAddons.FirstOrDefault(a =>
                    a.Key.Equals(local.Key, StringComparison.OrdinalIgnoreCase));

                if (matched != null && !addedKeys.Contains(matched.Key))
                {
                    bool versionMatch = string.Equals(matched.Version, local.Version, StringComparison.OrdinalIgnoreCase);
                    bool md5Match = string.Equals(matched.MD5, local.MD5, StringComparison.OrdinalIgnoreCase);

                    // Both version and MD5 must match to skip; either differing triggers a
                    // reinstall, e.g. the same version with a rebuilt package and a new MD5.
                    if (versionMatch && md5Match)
                    {
                        Helps.OutPut($"来源1-交集(跳过): {matched.Key} ({matched.Name}), 版本和MD5一致，无需重复安装",
                            Array.Empty<object>());
                    }
                    else
                    {
                        var reasons = new List<string>();
                        if (!versionMatch) reasons.Add($"版本 {local.Version}->{matched.Version}");
                        if (!md5Match) reasons.Add($"MD5 {local.MD5}->{matched.MD5}");

                        Helps.OutPut($"来源1-交集: {matched.Key} ({matched.Name}), {string.Join(", ", reasons)}，需要更新",
                            Array.Empty<object>());
                        updateAddons.Add(matched);
                        addedKeys.Add(matched.Key);
                    }
                }
            }

            // 自动安装：后台 defaultInstall=true 且 本地未安装或版本/MD5不一致
            foreach (var addon in _availableAddons)
            {
                if (addon.DefaultInstall && !addedKeys.Contains(addon.Key))
                {
                    var localMatch = _localInstalledAddons.FirstOrDefault(l =>
                        l.Key.Equals(addon.Key, StringComparison.OrdinalIgnoreCase));

                    // A DefaultInstall add-on absent locally goes straight to the list; one that
                    // is present is added only when its version or MD5 differs.
                    if (localMatch != null)
                    {
                        bool versionMatch = string.Equals(addon.Version, localMatch.Version, StringComparison.OrdinalIgnoreCase);
                        bool md5Match = string.Equals(addon.MD5, localMatch.MD5, StringComparison.OrdinalIgnoreCase);
                        if (versionMatch && md5Match)
                        {
                            Helps.OutPut($"来源2-默认安装(跳过): {addon.Key} ({addon.Name}), 本地已安装且版本和MD5一致，无需重复安装",
                                Array.Empty<object>());
                            continue;
                        }
                    }

                    updateAddons.Add(addon);
                    addedKeys.Add(addon.Key);

                    Helps.OutPut($"来源2-默认安装: {addon.Key} ({addon.Name})",
                        Array.Empty<object>());
                }
            }

            // Sorted by Priority ascending so lower values install first; List.Sort is not stable,
            // so add-ons with equal priority may come out in any order.
            updateAddons.Sort((a, b) => a.Priority.CompareTo(b.Priority));

            Helps.OutPut($"共 {updateAddons.Count} 个插件需要静默安装", Array.Empty<object>());
            return updateAddons;
        }

        /// <summary>
        /// Merges successfully installed add-ons into bin\addon_installed.json: entries with the
        /// same key, matched case-insensitively, are updated in place, new ones appended, and
        /// entries of add-ons not installed this time are kept. If the existing file cannot be read
        /// or parsed, the write starts from a fresh config and its earlier entries are dropped.
        /// Errors are logged, not thrown.
        /// </summary>
        private void SaveInstalledAddonsConfigSilent(List<AddonResource> installedAddons)
        {
            try
            {
                var configPath = Path.Combine(_userBinDir, "addon_installed.json");
                var userInstallDir = Directory.GetParent(_userBinDir).FullName;

                var config = new InstalledAddonsConfig();
                if (File.Exists(configPath))
                {
                    try
                    {
                        var existingJson = File.ReadAllText(configPath);
                        var existingConfig = JsonSerializer.Deserialize<InstalledAddonsConfig>(existingJson);
                        if (existingConfig?.InstalledAddons != null)
                        {
                            config.InstalledAddons = existingConfig.InstalledAddons;
                        }
                    }
                    catch
                    {
                    }
                }

                foreach (var addon in installedAddons)
                {
                    var localAddon = config.InstalledAddons.FirstOrDefault(a =>
                        a.Key.Equals(addon.Key, StringComparison.OrdinalIgnoreCase));

                    if (localAddon != null)
                    {
                        localAddon.Version = addon.Version;
                        localAddon.Name = addon.Name;
                        localAddon.TargetFolder = addon.TargetFolder;
                        // InstallPath is recorded under the install root (userInstallDir), where
                        // the add-ons were installed.
                        localAddon.InstallPath = Path.Combine(userInstallDir, addon.TargetFolder);
                        localAddon.DownloadUrl = addon.DownloadUrl;
                        localAddon.MD5 = addon.MD5;
                        // InstalledTime is local time without a zone, in the yyyy-MM-ddTHH:mm:ss
                        // form.
                        localAddon.InstalledTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    }
                    else
                    {
                        config.InstalledAddons.Add(new InstalledAddon
                        {
                            Key = addon.Key,
                            Name = addon.Name,
                            Version = addon.Version,
                            TargetFolder = addon.TargetFolder,
                            InstallPath = Path.Combine(userInstallDir, addon.TargetFolder),
                            DownloadUrl = addon.DownloadUrl,
                            MD5 = addon.MD5,
                            InstalledTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
                        });
                    }
                }

                var json = JsonSerializer.Serialize(config, new JsonSerializerOptions
                {
                    WriteIndented = true
                });
                // The whole file is rewritten with the merged list.
                File.WriteAllText(configPath, json);

                Helps.OutPut("已保存插件配置到: " + configPath, Array.Empty<object>());
            }
            catch (Exception ex)
            {
                Helps.OutPut("保存插件配置异常: " + ex.Message, Array.Empty<object>());
            }
        }


        /// <summary>
        /// Returns true when installation is skipped (install mode Skip, an empty server list or
        /// nothing to update) and otherwise the install's IsAllSuccess; an exception is reported on
        /// the report object and gives false.
        /// </summary>
        private async Task<bool> InstallAddonsSilentAsync()
        {
            // One report object follows the stage from check to config; its UpdateId is also
            // passed to InstallAddonsAsync.
            var report = new LumiUpdateReport
            {
                Source = "client_upgrade",
                UserId = Helps.CurrentUserId,
                ClientVersion = LumiUpdateReport.FileVersion(Path.Combine(_userBinDir, "app.exe")),
                Stage = "check"
            };
            var shouldDeployPluginUpdater = false;
            try
            {
                // The install mode Skip bypasses the server request entirely.
                var installMode = AddonConfigService.GetInstallMode();
                if (installMode == "Skip")
                {
                    report.ErrorType = "ConfigSkip";
                    report.Report("skipped");
                    Helps.OutPut("config.ini中installMode=Skip，已跳过获取附加资源配置", Array.Empty<object>());
                    return true;
                }

                // Local records are loaded before the server list so GetSilentInstallAddons can
                // compare both.
                _localInstalledAddons = ReadLocalInstalledAddons();

                var addonConfigService = new AddonConfigService();
                var userInstallDir = Directory.GetParent(_userBinDir).FullName;

                // The callback reports the config stage: success gives completed, a
                // SystemNotSupported error gives skipped, any other error gives failed. The
                // bundled cache folder is passed with the request.
                var addonResources = await addonConfigService.GetAddonResourcesAsync(result =>
                {
                    report.Stage = "config";
                    report.ErrorType = result.ErrorType.ToString();
                    report.ErrorMessage = result.ErrorMessage;
                    report.Report(result.IsSuccess ? "completed" :
                        result.ErrorType == AddonConfigErrorType.SystemNotSupported ? "skipped" : "failed");
                    return Task.CompletedTask;
                }, null, true, _bundledAddonDirectory);

                _availableAddons = addonResources;

                if (_availableAddons.Count == 0)
                {
                    report.ErrorType = "NoAvailableAddons";
                    report.Report("skipped");
                    Helps.OutPut("后台未返回插件配置，跳过插件安装", Array.Empty<object>());
                    return true;
                }

                var silentInstallAddons = GetSilentInstallAddons();
                if (silentInstallAddons.Count == 0)
                {
                    report.Stage = "check";
                    report.ErrorType = "NoUpdateRequired";
                    report.Report("skipped");
                    Helps.OutPut("没有需要静默安装的插件", Array.Empty<object>());
                    return true;
                }
                // Set before installing so the finally block deploys the plugin updater even if
                // the install throws; every skipped path leaves it false.
                shouldDeployPluginUpdater = true;

                Helps.OutPut($"开始静默安装 {silentInstallAddons.Count} 个插件到: {userInstallDir}", Array.Empty<object>());

                var installResult = await _addonService.InstallAddonsAsync(
                    silentInstallAddons,
                    userInstallDir,
                    null,
                    async (addonKey, phase, isSuccess) =>
                    {
                        // Progress for the add-on keyed lumi is not sent to the log service; every
                        // other add-on sends one success or failure message per download and
                        // install phase.
                        if (string.Equals(addonKey, "lumi", StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                        string step = phase == AddonInstallPhase.Download ? "下载" : "安装";
                        string stepDesc = $"{addonKey}{(isSuccess ? $"{step}成功" : $"{step}失败")}";
                        await Helps.SendAddonElk(_currentElkId, isSuccess ? 1 : 0, _currentRunMode, stepDesc);
                    },
                    CancellationToken.None,
                    _bundledAddonDirectory,
                    "client_upgrade", report.UpdateId);

                // Only successful add-ons are recorded, so failed ones keep their old local record
                // and are picked again by the next run's comparison.
                if (installResult.SuccessResources.Count > 0)
                {
                    SaveInstalledAddonsConfigSilent(installResult.SuccessResources);
                }

                Helps.OutPut($"插件安装完成: 成功 {installResult.SuccessResources.Count}, 失败 {installResult.FailedResources.Count}",
                    Array.Empty<object>());

                return installResult.IsAllSuccess;
            }
            catch (Exception ex)
            {
                report.ErrorType = ex.GetType().Name;
                report.ErrorMessage = ex.Message;
                report.Report("failed");
                Helps.OutPut("静默安装插件异常: " + ex.Message, Array.Empty<object>());
                return false;
            }
            finally
            {
                if (shouldDeployPluginUpdater)
                {
                    Helps.DeployPluginUpdater(_userBinDir);
                }
            }
        }

        /// <summary>
        /// Updates the add-on keyed lumi on its own: loads the server list only if none is loaded
        /// and the install mode is not Skip, compares version and MD5 with the local record, then
        /// replaces the files now or stages them for the next restart. All exceptions are logged
        /// and swallowed.
        /// </summary>
        private async Task UpdateLumiFromUpdateLayoutAsync()
        {
            try
            {
                Helps.OutPut("[LumiUpdate] 开始检查 Lumi 是否需要更新", Array.Empty<object>());

                // With mode Skip and no list loaded, _availableAddons stays empty and the lookup
                // below finds nothing.
                if (_availableAddons.Count == 0 && AddonConfigService.GetInstallMode() != "Skip")
                {
                    _localInstalledAddons = ReadLocalInstalledAddons();
                    var addonConfigService = new AddonConfigService();
                    _ = Directory.GetParent(_userBinDir).FullName;
                    // Unlike InstallAddonsSilentAsync, this request passes no callback and no
                    // bundled folder.
                    _availableAddons = await addonConfigService.GetAddonResourcesAsync(null, null, false, null);
                }

                var lumiConfig = _availableAddons.FirstOrDefault(a =>
                    a.Key.Equals("lumi", StringComparison.OrdinalIgnoreCase));

                if (lumiConfig == null)
                {
                    Helps.OutPut("[LumiUpdate] 后台配置中未找到 Lumi 插件，跳过", Array.Empty<object>());
                    return;
                }

                var localMatch = _localInstalledAddons.FirstOrDefault(a =>
                    a.Key.Equals("lumi", StringComparison.OrdinalIgnoreCase));

                // A missing local record counts as needing an update, the same as an outdated one.
                if (localMatch != null)
                {
                    bool versionMatch = string.Equals(lumiConfig.Version, localMatch.Version, StringComparison.OrdinalIgnoreCase);
                    bool md5Match = string.Equals(lumiConfig.MD5, localMatch.MD5, StringComparison.OrdinalIgnoreCase);
                    if (versionMatch && md5Match)
                    {
                        Helps.OutPut("[LumiUpdate] Lumi 版本一致，无需更新: " + lumiConfig.Version, Array.Empty<object>());
                        return;
                    }
                }

                var userInstallDir = Directory.GetParent(_userBinDir).FullName;

                Helps.OutPut("[LumiUpdate] 检测到 Lumi 需要更新: " + (localMatch?.Version ?? "未安装") + " -> " + lumiConfig.Version, Array.Empty<object>());

                // 尝试退出 Lumi 进程
                if (await TryStopLumiProcessAsync())
                {
                    // Lumi 已退出，直接覆盖
                    Helps.OutPut("[LumiUpdate] Lumi 进程已退出，执行直接覆盖更新", Array.Empty<object>());
                    // TryStopLumiProcessAsync returns true only when no matching process was
                    // running or all closed on request; after a forced kill it returns false, so
                    // the staged path below is taken.
                    await InstallLumiDirectAsync(lumiConfig, userInstallDir);
                }
                else
                {
                    // 进程未退出或超时，降级为下次重启时切换
                    Helps.OutPut("[LumiUpdate] Lumi 进程未退出或超时，降级为下次重启切换模式", Array.Empty<object>());
                    await PrepareLumiForNextRestartAsync(lumiConfig, userInstallDir);
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut("[LumiUpdate] 异常(不影响主升级流程): " + ex.Message, Array.Empty<object>());
            }
        }

        /// <summary>
        /// Targets only processes named Lumi whose executable is exactly the install root's
        /// lumi\Lumi.exe, e.g. C:\app\bin gives C:\app\lumi\Lumi.exe, so copies elsewhere are left
        /// alone. Any exception gives false.
        /// </summary>
        private async Task<bool> TryStopLumiProcessAsync()
        {
            try
            {
                var lumiExePath = Path.GetFullPath(Path.Combine(_userBinDir, "..", "lumi", "Lumi.exe"));

                var lumiProcesses = Process.GetProcessesByName("Lumi");
                var targetProcesses = new List<Process>();

                foreach (var lumiProc in lumiProcesses)
                {
                    try
                    {
                        // A process that exits between listing and inspection, or whose module
                        // cannot be read, is dropped by the empty catch.
                        if (!lumiProc.HasExited)
                        {
                            var procPath = lumiProc.MainModule?.FileName;
                            if (procPath != null && procPath.Equals(lumiExePath, StringComparison.OrdinalIgnoreCase))
                            {
                                targetProcesses.Add(lumiProc);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                if (targetProcesses.Count == 0)
                {
                    Helps.OutPut("[LumiUpdate] Lumi 进程未运行，无需退出", Array.Empty<object>());
                    return true;
                }

                Helps.OutPut($"[LumiUpdate] 发现 {targetProcesses.Count} 个 Lumi 进程，尝试通知退出", Array.Empty<object>());

                foreach (var proc in targetProcesses)
                {
                    try
                    {
                        if (!proc.HasExited)
                        {
                            Helps.OutPut($"[LumiUpdate] 请求 Lumi 进程退出: PID={proc.Id}", Array.Empty<object>());
                            // CloseMainWindow only asks the main window to close and returns false
                            // for a process without one, which is then left to the timeout and
                            // kill below.
                            if (proc.CloseMainWindow())
                            {
                                Helps.OutPut($"[LumiUpdate] 已发送关闭请求到 Lumi: PID={proc.Id}", Array.Empty<object>());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helps.OutPut($"[LumiUpdate] 请求 Lumi 退出失败: {ex.Message}", Array.Empty<object>());
                    }
                }

                int waitTime = 0;
                bool allExited = false;
                // Polls every 200 ms for up to 5000 ms, at most 25 delays, and stops early once
                // every target has exited.
                while (waitTime < 5000)
                {
                    allExited = targetProcesses.All(p => p.HasExited);
                    if (allExited) break;
                    await Task.Delay(200);
                    waitTime += 200;
                }

                if (allExited)
                {
                    Helps.OutPut("[LumiUpdate] Lumi 进程已正常退出", Array.Empty<object>());
                    return true;
                }

                Helps.OutPut($"[LumiUpdate] Lumi 退出超时({waitTime}ms)，尝试强制结束", Array.Empty<object>());

                foreach (var proc in targetProcesses)
                {
                    try
                    {
                        if (!proc.HasExited)
                        {
                            proc.Kill();
                            Helps.OutPut($"[LumiUpdate] 已强制结束 Lumi 进程: PID={proc.Id}", Array.Empty<object>());
                        }
                    }
                    catch (Exception ex)
                    {
                        Helps.OutPut($"[LumiUpdate] 强制结束 Lumi 失败: {ex.Message}", Array.Empty<object>());
                    }
                }

                Helps.OutPut("[LumiUpdate] 强制结束后等待文件句柄释放...", Array.Empty<object>());
                // After killing, waits up to 3 s in 200 ms steps for the processes to be gone,
                // then 1 s more, and still returns false.
                for (int fileWait = 0; fileWait < 3000; fileWait += 200)
                {
                    bool allFilesReleased = true;
                    foreach (var proc in targetProcesses)
                    {
                        try
                        {
                            if (!proc.HasExited)
                            {
                                allFilesReleased = false;
                            }
                        }
                        catch { }
                    }
                    if (allFilesReleased) break;
                    await Task.Delay(200);
                }
                await Task.Delay(1000);

                return false;
            }
            catch (Exception ex)
            {
                Helps.OutPut($"[LumiUpdate] TryStopLumiProcessAsync 异常: {ex.Message}", Array.Empty<object>());
                return false;
            }
        }

        /// <summary>
        /// Downloads the package to a timestamped temp folder, checks its MD5, extracts it, moves
        /// the old target folder to lumi.bak_&lt;timestamp&gt; under the install root and moves the
        /// extracted content into a fresh target folder. The install is recorded only after all
        /// moves succeed; a failure after the backup move is logged and leaves the old files in
        /// that backup folder.
        /// </summary>
        private async Task InstallLumiDirectAsync(AddonResource config, string userInstallDir)
        {
            try
            {
                // The stamp has one-second resolution, so two runs within the same second share a
                // folder.
                var tempPath = Path.Combine(Path.GetTempPath(), $"WeldalioLumiUpdate_{DateTime.Now:yyyyMMddHHmmss}");
                Directory.CreateDirectory(tempPath);

                var zipPath = Path.Combine(tempPath, "lumi.zip");
                // TargetFolder comes from the server config and is resolved against the install
                // root.
                var lumiDir = Path.Combine(userInstallDir, config.TargetFolder);

                if (!await DownloadAddonResourceAsync(config, zipPath))
                {
                    Helps.OutPut("[LumiUpdate] 下载失败", Array.Empty<object>());
                    return;
                }

                // A hash mismatch stops before anything in the install root changes.
                var md5 = Helps.GetMD5FromFile(zipPath);
                if (!string.Equals(md5, config.MD5, StringComparison.OrdinalIgnoreCase))
                {
                    Helps.OutPut("[LumiUpdate] MD5 校验失败: 期望=" + config.MD5 + ", 实际=" + md5, Array.Empty<object>());
                    return;
                }

                using (var archive = System.IO.Compression.ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Each entry path is resolved and checked against the temp folder, so an
                        // entry such as ..\x.dll that would land outside it is skipped.
                        var entryDestPath = Path.GetFullPath(Path.Combine(tempPath, entry.FullName));
                        if (!IsFileInDirectory(entryDestPath, tempPath))
                        {
                            Helps.OutPut("[LumiUpdate] 跳过超出解压目录的条目: " + entry.FullName, Array.Empty<object>());
                            continue;
                        }
                        var entryDir = Path.GetDirectoryName(entryDestPath);
                        if (!string.IsNullOrEmpty(entryDir))
                        {
                            Directory.CreateDirectory(entryDir);
                        }
                        // Directory entries have an empty Name; for them only the folders above
                        // are created.
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            entry.ExtractToFile(entryDestPath, true);
                        }
                    }

                    // The files may sit at the top level or one folder down; the first subfolder
                    // holding Lumi.exe becomes the source, and the top level is used if none does.
                    string extractedDir = tempPath;
                    if (!File.Exists(Path.Combine(tempPath, "Lumi.exe")))
                    {
                        foreach (var subDir in Directory.GetDirectories(tempPath))
                        {
                            if (File.Exists(Path.Combine(subDir, "Lumi.exe")))
                            {
                                extractedDir = subDir;
                                break;
                            }
                        }
                    }

                    // 备份旧版到带时间戳的目录，随后后台清理旧备份
                    if (Directory.Exists(lumiDir))
                    {
                        // A folder with the same stamp is deleted first so Directory.Move does not
                        // fail on an existing target.
                        var backupStamp = DateTime.Now.ToString("yyyyMMddHHmmss");
                        var backupDir = Path.Combine(userInstallDir, "lumi.bak_" + backupStamp);
                        if (Directory.Exists(backupDir))
                        {
                            try { Directory.Delete(backupDir, true); } catch { }
                        }

                        Directory.Move(lumiDir, backupDir);
                        Helps.OutPut($"[LumiUpdate] 旧 Lumi 已备份到: {backupDir}", Array.Empty<object>());
                    }

                    // Subfolders and files are moved one by one, replacing same-named items; since
                    // the old folder was moved away just before, the target is normally empty.
                    Directory.CreateDirectory(lumiDir);
                    foreach (var dir in Directory.GetDirectories(extractedDir))
                    {
                        var dest = Path.Combine(lumiDir, Path.GetFileName(dir));
                        if (Directory.Exists(dest)) Directory.Delete(dest, true);
                        Directory.Move(dir, dest);
                    }
                    foreach (var file in Directory.GetFiles(extractedDir))
                    {
                        var dest = Path.Combine(lumiDir, Path.GetFileName(file));
                        if (File.Exists(dest)) File.Delete(dest);
                        File.Move(file, dest);
                    }

                    SaveLumiInstalledRecord(config);
                    // The cleanup runs in the background once the new files are in place, and
                    // matches every lumi.bak_* folder, including the backup created above.
                    CleanupOldLumiBackupsAsync(userInstallDir);
                    Helps.OutPut("[LumiUpdate] Lumi 直接更新成功: " + config.Version, Array.Empty<object>());
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut("[LumiUpdate] InstallLumiDirectAsync 异常: " + ex.Message, Array.Empty<object>());
            }
            finally
            {
                // All WeldalioLumiUpdate_* temp folders are removed, not only this run's folder.
                // Folders still in use stay behind because delete errors are ignored.
                try
                {
                    foreach (var dir in Directory.GetDirectories(Path.GetTempPath(), "WeldalioLumiUpdate_*"))
                    {
                        try { Directory.Delete(dir, true); } catch { }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Uses the same download, MD5 check and guarded extraction as InstallLumiDirectAsync, but
        /// into a WeldalioLumiReady_&lt;timestamp&gt; temp folder that is kept. Installed files are
        /// not touched; instead lumi_update_ready.json in the install root records the version, the
        /// prepared folder and the MD5. Failures are logged and do not write that file.
        /// </summary>
        private async Task PrepareLumiForNextRestartAsync(AddonResource config, string userInstallDir)
        {
            try
            {
                var tempPath = Path.Combine(Path.GetTempPath(), $"WeldalioLumiReady_{DateTime.Now:yyyyMMddHHmmss}");
                Directory.CreateDirectory(tempPath);

                var zipPath = Path.Combine(tempPath, "lumi.zip");

                if (!await DownloadAddonResourceAsync(config, zipPath))
                {
                    Helps.OutPut("[LumiUpdate] 下载失败，无法为下次重启准备", Array.Empty<object>());
                    return;
                }

                var md5 = Helps.GetMD5FromFile(zipPath);
                if (!string.Equals(md5, config.MD5, StringComparison.OrdinalIgnoreCase))
                {
                    Helps.OutPut("[LumiUpdate] MD5 校验失败: 期望=" + config.MD5 + ", 实际=" + md5, Array.Empty<object>());
                    return;
                }

                using (var archive = System.IO.Compression.ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var entryDestPath = Path.GetFullPath(Path.Combine(tempPath, entry.FullName));
                        if (!IsFileInDirectory(entryDestPath, tempPath))
                        {
                            Helps.OutPut("[LumiUpdate] 跳过超出解压目录的条目: " + entry.FullName, Array.Empty<object>());
                            continue;
                        }
                        var entryDir = Path.GetDirectoryName(entryDestPath);
                        if (!string.IsNullOrEmpty(entryDir))
                        {
                            Directory.CreateDirectory(entryDir);
                        }
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            entry.ExtractToFile(entryDestPath, true);
                        }
                    }

                    // If Lumi.exe sits one folder down, that folder's contents are moved up to the
                    // temp root and the folder removed, so ExtractDir points at the folder holding
                    // Lumi.exe.
                    if (!File.Exists(Path.Combine(tempPath, "Lumi.exe")))
                    {
                        foreach (var subDir in Directory.GetDirectories(tempPath))
                        {
                            if (File.Exists(Path.Combine(subDir, "Lumi.exe")))
                            {
                                foreach (var dir in Directory.GetDirectories(subDir))
                                {
                                    var dest = Path.Combine(tempPath, Path.GetFileName(dir));
                                    Directory.Move(dir, dest);
                                }
                                foreach (var file in Directory.GetFiles(subDir))
                                {
                                    var dest = Path.Combine(tempPath, Path.GetFileName(file));
                                    File.Move(file, dest);
                                }
                                try { Directory.Delete(subDir, true); break; } catch { break; }
                            }
                        }
                    }

                    // The file carries the properties Version, ExtractDir and MD5 and is
                    // overwritten on each call.
                    var updateInfo = new { Version = config.Version, ExtractDir = tempPath, MD5 = config.MD5 };
                    var readyFile = Path.Combine(userInstallDir, "lumi_update_ready.json");
                    var json = JsonSerializer.Serialize(updateInfo, new JsonSerializerOptions { WriteIndented = true });
                    File.WriteAllText(readyFile, json);

                    Helps.OutPut("[LumiUpdate] Lumi 更新已准备就绪，将在下次重启时切换: " + config.Version, Array.Empty<object>());
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut("[LumiUpdate] PrepareLumiForNextRestartAsync 异常: " + ex.Message, Array.Empty<object>());
            }
        }

        /// <summary>
        /// Tries the download up to three times with a new HttpClient per attempt and a 10-minute
        /// timeout each; returns true as soon as one attempt has copied the whole body to savePath.
        /// </summary>
        private async Task<bool> DownloadAddonResourceAsync(AddonResource resource, string savePath)
        {
            int retryCount = 3;
            int attempt = 1;

            while (attempt <= retryCount)
            {
                try
                {
                    Helps.OutPut($"[LumiUpdate] 开始下载 [第{attempt}/{retryCount}次]: {resource.Name}, URL: {resource.DownloadUrl}",
                        Array.Empty<object>());

                    using (var httpClient = new System.Net.Http.HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromMinutes(10);
                        // ResponseHeadersRead returns once the headers arrive, so the body is
                        // streamed to disk instead of being buffered in memory.
                        using (var response = await httpClient.GetAsync(resource.DownloadUrl, System.Net.Http.HttpCompletionOption.ResponseHeadersRead))
                        {
                            // A non-success status throws here and counts as a failed attempt.
                            response.EnsureSuccessStatusCode();

                            // FileMode.Create truncates any partial file left by an earlier
                            // attempt.
                            using (var contentStream = await response.Content.ReadAsStreamAsync())
                            using (var fileStream = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                            {
                                await contentStream.CopyToAsync(fileStream);

                                Helps.OutPut($"[LumiUpdate] 下载完成: {resource.Name}, 大小={new FileInfo(savePath).Length} bytes",
                                    Array.Empty<object>());
                                return true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helps.OutPut($"[LumiUpdate] 下载 [第{attempt}/{retryCount}次] 失败: {ex.Message}", Array.Empty<object>());

                    // Between attempts the partial file is deleted and 1 s passes; after the third
                    // failure there is no delay and the method returns false.
                    if (attempt < retryCount)
                    {
                        if (File.Exists(savePath))
                        {
                            try { File.Delete(savePath); } catch { }
                        }
                        await Task.Delay(1000);
                    }
                }
                attempt++;
            }

            return false;
        }

        /// <summary>
        /// Applies the same merge as SaveInstalledAddonsConfigSilent to a single add-on, matching
        /// its key case-insensitively; errors are logged, not thrown.
        /// </summary>
        private void SaveLumiInstalledRecord(AddonResource config)
        {
            try
            {
                var configPath = Path.Combine(_userBinDir, "addon_installed.json");
                var userInstallDir = Directory.GetParent(_userBinDir).FullName;
                var localConfig = new InstalledAddonsConfig();

                if (File.Exists(configPath))
                {
                    try
                    {
                        var existingJson = File.ReadAllText(configPath);
                        var existingConfig = JsonSerializer.Deserialize<InstalledAddonsConfig>(existingJson);
                        if (existingConfig?.InstalledAddons != null)
                            localConfig = existingConfig;
                    }
                    catch { }
                }

                var localAddon = localConfig.InstalledAddons.FirstOrDefault(a =>
                    a.Key.Equals(config.Key, StringComparison.OrdinalIgnoreCase));

                if (localAddon != null)
                {
                    localAddon.Version = config.Version;
                    localAddon.Name = config.Name;
                    localAddon.TargetFolder = config.TargetFolder;
                    localAddon.InstallPath = Path.Combine(userInstallDir, config.TargetFolder);
                    localAddon.DownloadUrl = config.DownloadUrl;
                    localAddon.MD5 = config.MD5;
                    localAddon.InstalledTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                }
                else
                {
                    localConfig.InstalledAddons.Add(new InstalledAddon
                    {
                        Key = config.Key,
                        Name = config.Name,
                        Version = config.Version,
                        TargetFolder = config.TargetFolder,
                        InstallPath = Path.Combine(userInstallDir, config.TargetFolder),
                        DownloadUrl = config.DownloadUrl,
                        MD5 = config.MD5,
                        InstalledTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
                    });
                }

                var json = JsonSerializer.Serialize(localConfig, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(configPath, json);

                Helps.OutPut("[LumiUpdate] 已保存 Lumi 安装记录: version=" + config.Version, Array.Empty<object>());
            }
            catch (Exception ex)
            {
                Helps.OutPut("[LumiUpdate] 保存安装记录异常: " + ex.Message, Array.Empty<object>());
            }
        }

        /// <summary>
        /// Starts the deletion on a thread-pool task and returns at once with nothing to await;
        /// every lumi.bak_* folder under the install root is removed, and each failure is logged.
        /// </summary>
        private void CleanupOldLumiBackupsAsync(string userInstallDir)
        {
            _ = Task.Run(() =>
            {
                try
                {
                    var backupDirs = Directory.GetDirectories(userInstallDir, "lumi.bak_*");
                    foreach (var dir in backupDirs)
                    {
                        try
                        {
                            Directory.Delete(dir, true);
                            Helps.OutPut($"[LumiUpdate] 清理旧备份目录成功: {dir}", Array.Empty<object>());
                        }
                        catch (Exception ex)
                        {
                            Helps.OutPut($"[LumiUpdate] 清理旧备份目录失败(可手动删除): {dir}, {ex.Message}", Array.Empty<object>());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helps.OutPut($"[LumiUpdate] CleanupOldLumiBackups 异常: {ex.Message}", Array.Empty<object>());
                }
            });
        }

        #endregion
    }
}
