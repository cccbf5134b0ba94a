/*
 * Wraps directory creation, deletion and recursive copying so that failures become a false return
 * instead of an exception, with the exception passed to the performance monitor when one is set.
 */
using System;
using System.IO;
using Weldalio.Measurablity;

namespace Weldalio.Util {
    /// <summary>
    /// 目录控制类
    /// </summary>
    public static class WeldalioDirectory {

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CreateDirectory( string path ) {
            try {
                // Parent directories are created as needed and an existing directory is not an
                // error, so true means the directory exists afterwards.
                System.IO.Directory.CreateDirectory( path );
                return true;
            } catch ( Exception ex ) {
                ToolSet.Current.PerformanceMonitor?.OnBusinessException( "WeldalioDirectory", "CreateDirectory", path + ":Create Directory Error!", ex );
            }
            return false;
        }

        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="dirPath">目录路径</param>
        /// <returns></returns>
        public static bool DeleteDirectory( string dirPath ) {
            try {
                // A missing directory returns false without any report; the recursive delete
                // removes all files and subdirectories.
                if ( System.IO.Directory.Exists( dirPath ) ) {
                    System.IO.Directory.Delete( dirPath, true );
                    return true;
                }

            } catch ( Exception ex ) {
                ToolSet.Current.PerformanceMonitor?.OnBusinessException( "WeldalioFileHelper", "DeleteDirectory", dirPath + "Delete Exception", ex );
            }
            return false;
        }

        /// <summary>
        /// 复制目录
        /// </summary>
        /// <param name="sourceDir"></param>
        /// <param name="targetDir"></param>
        /// <returns></returns>
        public static bool CopyDirectory( string sourceDir, string targetDir ) {
            try {
                if ( !Directory.Exists( targetDir ) ) {
                    // The target is created first, then this level's files are copied, then each
                    // subdirectory is copied by recursion.
                    Directory.CreateDirectory( targetDir );
                }

                foreach ( var file in Directory.GetFiles( sourceDir ) ) {
                    FileInfo fileInfo = new FileInfo( file );
                    string destFileName = Path.Combine( targetDir, fileInfo.Name );
                    // File.Copy does not overwrite, so an existing file of the same name throws
                    // and the method returns false; files copied before that stay in place.
                    File.Copy( file, destFileName );
                }

                foreach ( var subDir in Directory.GetDirectories( sourceDir ) ) {
                    DirectoryInfo dirInfo = new DirectoryInfo( subDir );
                    string targetSubDir = Path.Combine( targetDir, dirInfo.Name );
                    // A failing subdirectory stops the remaining siblings and passes false up
                    // every level; the failing call has already reported its own exception.
                    if ( !CopyDirectory( subDir, targetSubDir ) ) {
                        return false;
                    }
                }

                return true;
            } catch ( Exception ex ) {
                ToolSet.Current.PerformanceMonitor?.OnBusinessException( "WeldalioDirectory", "CopyDirectory", sourceDir + ":Copy Directory Error!", ex );
            }
            return false;
        }

    }
}
