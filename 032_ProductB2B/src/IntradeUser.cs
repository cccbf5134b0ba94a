/*
 * Keeps a process-wide map from account names to the integer window handles connected for them,
 * reached through a lazily created shared instance. Each entry holds one or more handles.
 * AddAccount moves a handle to a new account by detaching it first, and RemovehWnd and
 * CheckTradeAlive drop an entry once its handle list is empty. Methods lock on the list, and
 * nested calls rely on that lock being re-entrant.
 */
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Product.B2B
{
    class IntradeAccountManager
    {

        /// <summary>
        /// Shared by every method and also used as their lock object; entries whose HWndList
        /// becomes empty are removed.
        /// </summary>
        private List<IntradeAccountInfo> AccountInfos = new List<IntradeAccountInfo>();
        private static object _async = new object();
        private static volatile IntradeAccountManager _instance = null;
        public static IntradeAccountManager Instanse
        {
            get
            {
                // Double-checked creation: the outer test skips locking once the instance exists,
                // and the inner test under _async stops two threads that both saw null from each
                // creating one.
                if (_instance == null)
                {
                    lock (_async)
                    {
                        if (_instance == null)
                        {
                            _instance = new IntradeAccountManager();
                        }
                    }
                }
                return _instance;

            }
        }

        public IntradeAccountManager() { }

        /// <summary>
        /// Associate this account with connected hWnd 
        /// </summary>
        public void AddAccount(string account, int hWnd)
        {
            lock (AccountInfos)
            {
                //检查是否需要移除此hwnd之前的关联
                var existedInfo = FindAccontInfo(hWnd);
                // Example: AddAccount("A", 100) then AddAccount("B", 100) finds 100 under A and
                // detaches it, dropping A entirely if that was its only handle, then files 100
                // under B, so one handle never sits under two accounts through this method.
                if (existedInfo != null)
                {
                    if (existedInfo.Account != account) //当前连接的account与记录的account不一致,需要移除记录
                    {
                        // Runs while this thread already holds the lock; C# lock is re-entrant, so
                        // the nested lock in RemovehWnd does not block.
                        RemovehWnd(hWnd);
                    }
                    else//已存在就没必要再添加了
                    {
                        return;
                    }

                }

                //检查是否已经有此account存在，没有的话添加account，若有的话添加hWnd到HWndList
                var info = AccountInfos.FirstOrDefault(it => it.Account == account);
                if (info == null)
                {
                    info = new IntradeAccountInfo(account, hWnd);
                    AccountInfos.Add(info);

                }
                else if (!info.HWndList.Contains(hWnd))
                {
                    // Only appended when absent, so an account's list holds each handle at most
                    // once.
                    info.HWndList.Add(hWnd);
                }
            }

        }

        /// <summary>
        /// Remove the association of this hWnd and return its account
        /// </summary>
        public string RemovehWnd(int hWnd)
        {
            lock (AccountInfos)
            {
                var info = FindAccontInfo(hWnd);
                if (info != null && info.HWndList.Contains(hWnd))
                {
                    info.HWndList.Remove(hWnd);
                    // Removing an account's last handle removes the account too, so FindAcconthWnd
                    // then returns -1 for it.
                    if (info.HWndList.Count == 0)
                    {
                        AccountInfos.Remove(info);
                    }
                    return info.Account;
                }
            }
            return null;
        }

        public void ClearAllAccountInfos()
        {
            lock (AccountInfos)
            {
                AccountInfos.Clear();
            }
        }

        /// <summary>
        /// Find Account information according to connected hWnd 
        /// </summary>
        public IntradeAccountInfo FindAccontInfo(int hWnd)
        {
            // Takes no lock itself; callers in this class invoke it inside lock (AccountInfos).
            // Returns the first account whose list contains the handle, or null.
            return AccountInfos.FirstOrDefault(it => it.HWndList.Contains(hWnd));
        }

        public string FindAccont(int hWnd)
        {
            lock (AccountInfos)
            {
                return FindAccontInfo(hWnd)?.Account;
            }
        }

        public int FindAcconthWnd(string account)
        {
            lock (AccountInfos)
            {
                var info = AccountInfos.FirstOrDefault(it => it.Account == account);
                if (info != null)
                {
                    return info.FirstHWnd;
                }
            }
            return -1;
        }
        public List<string> GetAllAccount()
        {
            lock (AccountInfos)
            {
                return AccountInfos.Select(it => it.Account).ToList();
            }
        }

        public bool HasAnyLoggedIn()
        {
            CheckTradeAlive();
            return AccountInfos.Any();
        }

        public void CheckTradeAlive()
        {
            lock (AccountInfos)
            {
                List<IntradeAccountInfo> abnormalInfos = new List<IntradeAccountInfo>();

                foreach (var item in AccountInfos)
                {
                    //remove unexisted hwnd
                    item.HWndList.RemoveAll(hwnd => !WinApi.IsWindow(new IntPtr(hwnd)));

                    // Handles are pruned first, and emptied entries are collected and removed
                    // after the loop, because removing from AccountInfos inside the foreach would
                    // throw InvalidOperationException.
                    if (item.HWndList.Count == 0)//异常的存储起来单独处理
                    {
                        abnormalInfos.Add(item);
                    }
                }

                //remove unexisted info
                AccountInfos.RemoveAll(it => abnormalInfos.Contains(it));
            }
        }


    }

    /// <summary>
    /// One account's entry; Account is fixed at construction and HWndList starts with the handle
    /// passed in.
    /// </summary>
    class IntradeAccountInfo
    {
        public string Account { get; }
        public List<int> HWndList { get; } = new List<int>();
        public IntradeAccountInfo(string account, int hWnd)
        {
            Account = account;
            HWndList.Add(hWnd);
        }

        public int FirstHWnd
        {
            get
            {
                if (HWndList.Any())
                {
                    return HWndList.First();
                }
                return -1;
            }
        }

    }
}
