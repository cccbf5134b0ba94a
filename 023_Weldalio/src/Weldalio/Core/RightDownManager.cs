/*
 * Keeps a record of rights notices in workspace/ReduceLevelMarket.json under the application base
 * directory. The single instance is created lazily behind a double-checked lock, and its
 * constructor reads the file once into LastReduceLevel, which stays null if reading fails. Callers
 * fill ReduceLevelToWrite and call SaveReduceLevel to write it. Neither saving nor
 * DeleteReduceLevel changes LastReduceLevel, so it reflects the file as read at construction.
 */
using Weldalio.Util;
using System.Collections.Generic;
using System.IO;

namespace Weldalio.Core
{
    /// <summary>
    /// 消除等级持久化
    /// </summary>
    public class RightDownManager
    {
        private static RightDownManager instance;

        public static RightDownManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check stops
                // two threads that both saw null from creating two instances.
                if (instance == null)
                {
                    lock (lockkey)
                    {
                        if (instance == null)
                            instance = new RightDownManager();
                    }
                }
                return instance;
            }
        }

        public bool IsCMERightDown
        {
            get
            {
                // True only when a file was read and its notice list holds the exact entry
                // "CME_L2".
                return LastReduceLevel != null && LastReduceLevel.RightDownInfo.Contains("CME_L2");
            }
        }

        public RightDown LastReduceLevel;
        public RightDown ReduceLevelToWrite = new RightDown();

        private RightDownManager()
        {
            string filePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "workspace");
            ReduceLevelFile = Path.Combine(filePath, "ReduceLevelMarket.json");
            LastReduceLevel = GetReduceLevel();
        }

        /// <summary>
        /// 保存消除等级
        /// </summary>
        public void SaveReduceLevel()
        {
            // Nothing is written while Account is null or empty, so an unfilled record never
            // replaces the file.
            if (string.IsNullOrEmpty(ReduceLevelToWrite.Account))
                return;

            JsonHelper.SaveJsonFile(ReduceLevelToWrite, ReduceLevelFile);
        }

        /// <summary>
        /// 获取消除等级
        /// </summary>
        /// <returns></returns>
        public RightDown GetReduceLevel()
        {
            // Returns null whenever JsonHelper reports failure, whatever it parsed.
            RightDown redudceLevel = JsonHelper.ReadJsonFileData<RightDown>(ReduceLevelFile, out bool isSucceed);
            if (isSucceed)
                return redudceLevel;

            return null;
        }

        /// <summary>
        /// 删除消除等级文件
        /// </summary>
        public void DeleteReduceLevel()
        {
            if (File.Exists(ReduceLevelFile))
                File.Delete(ReduceLevelFile);
        }

        private string ReduceLevelFile = string.Empty;//消除等级文件在workspace的路径

        private static object lockkey = new object();
    }

    public class RightDown
    {
        public string Account { get; set; }//账号
        public List<string> RightDownInfo { get; set; } = new List<string>();//权益通知列表
        public Dictionary<string, string> RightDownMessage { get; set; } = new Dictionary<string, string>();//权益通知消息
        public bool isAutoLogin { get; set; }//是否自动登录
    }

}
