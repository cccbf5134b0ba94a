/*
 * Wraps single-file operations such as delete, create, copy, XML save, text read and write, and
 * process start, catching exceptions and returning false or null instead. Most methods report
 * failures to the performance monitor, while ReadFile and SaveFile log through the logger. It also
 * builds FileSystemWatcher instances that switch themselves off after the first file is created.
 */
using Weldalio.Measurablity;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

namespace Weldalio.Util {
    /// <summary>
    /// 文件控制类
    /// </summary>
    public static class WeldalioFileHelper {

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="Path">文件路径</param>
        /// <returns></returns>
        public static bool Delete( string Path ) {

            try {

                // A missing file returns false without a report; here the monitor is called
                // without a null check, so the catch expects ToolSet.Current.PerformanceMonitor to
                // be set.
                if ( System.IO.File.Exists( Path ) ) {
                    System.IO.File.Delete( Path );
                    return true;
                }
            } catch ( Exception ex ) {
                ToolSet.Current.PerformanceMonitor.OnBusinessException( "WeldalioFileHelper", "Delete", Path + " Delete Exception", ex );
            }
            return false;
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="fileName">文件的名称</param>
        /// <returns></returns>
        public static bool Create( string fileName ) {
            try {
                // 独立实现FileStream类,输出FileStream对象
                using ( FileStream fs = File.Create( fileName ) ) {
                    return true;
                }
            } catch ( Exception ex ) {
                ToolSet.Current.PerformanceMonitor.OnBusinessException( "WeldalioFileHelper", "Create", fileName + ":Create File Error!", ex );
            }
            return false;
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="sourceFilePath">原始文件路径</param>
        /// <param name="targetFilePath">目标文件路径</param>
        /// <returns></returns>
        public static bool Copy( string sourceFilePath, string targetFilePath ) {
            try {
                // Copying does not overwrite, so an existing target file makes this return false.
                System.IO.File.Copy( sourceFilePath, targetFilePath );
                return true;
            } catch ( Exception ex ) {
                ToolSet.Current.PerformanceMonitor.OnBusinessException( "WeldalioFileHelper", "Copy", sourceFilePath + " to " + targetFilePath + " :Create File Error!", ex );
            }
            return false;
        }

        /// <summary>
        /// Extension method on XmlDocument; Save overwrites any file already at fileName.
        /// </summary>
        public static bool XmlSave( this XmlDocument xml, string fileName ) {
            try {
                xml.Save( fileName );
                return true;
            } catch ( Exception ex ) {
                ToolSet.Current.PerformanceMonitor.OnBusinessException( "WeldalioFileHelper", "XmlSave", fileName + "xml保存异常", ex );
            }
            return false;
        }

        public static bool WriteAllText( string configFile, string content ) {
            try {
                System.IO.File.WriteAllText( configFile, content );
                return true;
            } catch ( Exception ex ) {
                // The report carries an empty message, so the file path is not included.
                ToolSet.Current.PerformanceMonitor.OnBusinessException( "WeldalioFileHelper", "WriteAllText", string.Empty, ex );
            }
            return false;
        }

        /// <summary>
        /// 启动启动器
        /// </summary>
        /// <param name="launcherPath">启动器路径</param>
        /// <param name="arg">参数(ModsPath入参需要url编码）</param>
        public static void StartLauncherWithParameter( string launcherPath, string arg ) {
            // A missing launcher returns silently, without a report; the started process is not
            // tracked or awaited.
            if ( !File.Exists( launcherPath ) ) {
                return;
            }

            try {
                Process.Start( launcherPath, arg );
            } catch ( Exception ex ) {
                ToolSet.Current.PerformanceMonitor.OnBusinessException( "WeldalioFileHelper", "StartLauncherWithParameter", string.Empty, ex );
            }

        }

        /// <summary>
        /// C# 文件读取 写入 读取
        /// </summary>
        /// <param name="date_path"></param> 文件路径
        /// <returns></returns>
        public static string ReadFile( string date_path ) {
            string s = null;
            try {
                // FileMode.Open needs an existing file, otherwise null is returned; text is
                // decoded with Encoding.Default unless a byte order mark is found.
                using ( FileStream fs = new FileStream( date_path, FileMode.Open ) ) {
                    using ( StreamReader sr = new StreamReader( fs, Encoding.Default ) ) {
                        s = sr.ReadToEnd();
                    }
                }
            } catch ( Exception ex ) {
                ToolSet.Current.Logger?.Error( "Read File Content. " + ex.ToString() );
                return null;
            }
            return s;
        }
        public static bool SaveFile( string date_path, string Message ) {

            string path = Path.GetDirectoryName( date_path );
            // The parent directory is created outside the try block, so a failure there throws to
            // the caller instead of returning false.
            if ( !string.IsNullOrEmpty( path ) && !Directory.Exists( path ) ) {
                Directory.CreateDirectory( path );
            }
            try {
                // FileMode.Create replaces any existing content, and a null Message produces an
                // empty file.
                using ( FileStream fs = new FileStream( date_path, FileMode.Create ) ) {
                    using ( StreamWriter sw = new StreamWriter( fs, Encoding.Default ) ) {
                        sw.Write( Message ?? "" );
                    }
                }
                return true;
            } catch ( Exception ex ) {
                ToolSet.Current.Logger?.Error( "Save File Content. " + ex.ToString() );
            }
            return false;

        }

        /// <summary>
        /// 监听文件是否产生
        /// </summary>
        /// <param name="path"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static FileSystemWatcher GenerationFileWatcher( string path, string filter ) {
            FileSystemWatcher watcher = new FileSystemWatcher() {
                Path = path,
                Filter = filter
            };
            // FileCreated is subscribed first and turns off events on the first creation, so the
            // watcher reports at most one file until events are enabled again; other Created
            // handlers still receive that first event.
            watcher.Created += FileCreated;
            watcher.EnableRaisingEvents = true;
            // Only files directly inside path are watched.
            watcher.IncludeSubdirectories = false;
            return watcher;
        }
        private static void FileCreated( object source, FileSystemEventArgs e ) {
            FileSystemWatcher watcher = source as FileSystemWatcher;
            // The sender is the watcher that raised the event, so each watcher disarms only
            // itself.
            watcher.EnableRaisingEvents = false;
        }
    }

}
