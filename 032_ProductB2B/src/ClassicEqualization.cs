/*
 * Orders configured servers, or the addresses of a DataServerGroup, by measured speed, with
 * weighted randomness among servers that measure alike. Endpoints are measured through
 * SpeedSession.SpeedAsync, and SortedAllResults turns the results into buckets, fastest first. For
 * config items, RecursionGetRandomList orders each bucket, drawing by PercentageValue through
 * GetRandomItem. For a DataServerGroup, each bucket's addresses are shuffled and written back to
 * AddressList. StartCalculate applies this per Priority group and concatenates the results.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Product.B2B
{
    internal static class ClassicEqualization
    {
        /// <summary>
        /// 调用入口方法
        /// </summary>
        /// <param name="servers"></param>
        /// <returns></returns>
        public static async Task<List<B2BServerGroupsItem>> StartCalculate(IEnumerable<B2BServerGroupsItem> servers)
        {
            // Items without a QuoteType are dropped. Priority keys are compared as strings, so
            // "10" sorts before "2". The unprioritized items form one extra group, whose task is
            // added last.
            var result = new List<B2BServerGroupsItem>();
            //获取带类型的服务器
            var serversWithType = servers.Where(it => !string.IsNullOrWhiteSpace(it.QuoteType));
            //获取无优先级的服务器
            var serversWithoutPriority = serversWithType.Where(it => string.IsNullOrWhiteSpace(it.Priority));
            //获取有优先级分类的服务器
            var serversWithPriority = serversWithType
                .Where(it => !string.IsNullOrWhiteSpace(it.Priority))
                .GroupBy(it => it.Priority)
                .OrderBy(groupItem => groupItem.Key);

            var taskList = new List<Task<List<B2BServerGroupsItem>>>();
            foreach (var groupItem in serversWithPriority)
            {
                taskList.Add(SpeedB2BServerGroupItemAsync(groupItem));
            }
            if (serversWithoutPriority.Any())
            {
                taskList.Add(SpeedB2BServerGroupItemAsync(serversWithoutPriority));
            }
            // Task.WhenAll returns results in the order the tasks were added. The output is
            // therefore the priority groups by ascending key, followed by the unprioritized group.
            foreach (var item in await Task.WhenAll(taskList))
            {
                result.AddRange(item);
            }
            return result;
        }
        public static async Task<List<B2BServerGroupsItem>> SpeedB2BServerGroupItemAsync(IEnumerable<B2BServerGroupsItem> servers)
        {
            // Measures the endpoint of every item, then walks the speed buckets fastest first and
            // adds each bucket's matching items in weighted random order. Items with no matching
            // speed result are left out.
            var sortedResultsList = SortedAllResults(await SpeedSession.SpeedAsync(servers.Select(it => it.GetEndPoint()).ToList()));
            var result = new List<B2BServerGroupsItem>();
            foreach (var homogeneousData in sortedResultsList)
            {
                var servergroup = GetServerGroupBySpeedReults(servers, homogeneousData);
                result.AddRange(servergroup);
            }
            return result;
        }

        /// <summary>
        /// 测速获取最佳服务器组
        /// </summary>
        /// <param name="servers"></param>
        /// <returns></returns>
        public static async Task SpeedB2BServerGroupItemAsync(IEnumerable<DataServerGroup> servers)
        {
            ProgramStartLogger.AddLog("SpeedB2BServerGroupItemAsync start!");
            // All groups are measured concurrently. Each task rewrites only its own group's
            // AddressList, and this method completes only after every task has finished.
            var taskList = new List<Task>();
            foreach (var group in servers) 
            {
                taskList.Add(SpeedB2BServerGroupItemAsync(group));            
            }
            await Task.WhenAll(taskList);
            ProgramStartLogger.AddLog("SpeedB2BServerGroupItemAsync end!");
        }

        public static async Task SpeedB2BServerGroupItemAsync(DataServerGroup server)
        {
            // Resolves the group's addresses and measures each one on the group's port.
            // AddressList is then replaced by the addresses ordered by speed bucket and shuffled
            // within a bucket, so the first address varies among equally fast ones. Addresses
            // without a speed result drop out of the list.
            var endPoints = new List<IPEndPoint>();
            foreach (var ip in await server.GetAddressList()) 
            {
                endPoints.Add(new IPEndPoint(ip, server.Port));
            }
            var sortedResultsList = SortedAllResults(await SpeedSession.SpeedAsync(endPoints));
            var result = new List<IPAddress>();
            foreach (var homogeneousData in sortedResultsList) 
            {       
                var servergroup = homogeneousData.Select(it => it.EndPoint.Address).OrderBy(_ => Guid.NewGuid());
                result.AddRange(servergroup);
            }
            server.AddressList = result;
        }

        //排序
        public static List<List<SpeedResult>> SortedAllResults(IEnumerable<SpeedResult> allResults)
        {
            // Null results are dropped. The rest split into latency tiers (up to 50 ms, over 50 up
            // to 100 ms, over 100 ms), and within each tier they are grouped by equal
            // PerformanceValue in ascending order. For example, 30 ms with value 1, 40 ms with
            // value 1 and 80 ms with value 2 give the buckets [30, 40] and [80]. A tier always
            // precedes a slower tier, whatever the values.
            var results = allResults.Where(it => it != null);
            //Performance 0~50
            var most = results.Where(it => it.TotalMilliseconds <= 50);
            //Performance 50~100
            var mild = results.Where(it => it.TotalMilliseconds > 50 && it.TotalMilliseconds <= 100);
            //Performance >100
            var general = results.Where(it => it.TotalMilliseconds > 100);
            var list = new List<List<SpeedResult>>();
            var sortedMost = SortedResultsByPerformance(most);
            var sortedMould = SortedResultsByPerformance(mild);
            var sortedGeneral = SortedResultsByPerformance(general);
            list.AddRange(sortedMost);
            list.AddRange(sortedMould);
            list.AddRange(sortedGeneral);
            return list;
        }
        private static List<List<SpeedResult>> SortedResultsByPerformance(IEnumerable<SpeedResult> results)
        {
            var groupItems = results.GroupBy(it => it.PerformanceValue)
                .OrderBy(groupItem => groupItem.Key);
            var list = new List<List<SpeedResult>>();
            foreach (var groupItem in groupItems)
            {
                list.Add(groupItem.ToList());
            }
            return list;
        }

        public static List<B2BServerGroupsItem> GetServerGroupBySpeedReults(IEnumerable<B2BServerGroupsItem> servers, ICollection<SpeedResult> results)
        {
            var endPoints = results.Select(it => it.EndPoint);
            // IPEndPoint equality compares both address and port, so an item matches only if its
            // parsed endpoint appears in this bucket.
            return RecursionGetRandomList(servers.Where(it => endPoints.Contains(it.GetEndPoint())).ToList());
        }
            
        /// <summary>
        /// 递归等比例抽取服务器
        /// </summary>
        /// <param name="servers"></param>
        /// <returns></returns>
        private static List<B2BServerGroupsItem> RecursionGetRandomList(List<B2BServerGroupsItem> servers)
        {
            // Builds a weighted random ordering without replacement. When all weights are zero or
            // all are equal, the list is simply shuffled. Otherwise one item is drawn by weight,
            // removed, and the rest are ordered the same way. For example, with weights 70 and 30,
            // the 70 item comes first with probability 0.7, and the single remaining item is
            // returned by the equal-weight branch.
            if (servers == null || servers.Count == 0)
            {
                return servers;
            }
            var totalWeight = servers.Sum(it => it.PercentageValue);

            var firstItem = servers.First();
            var firstProportion = firstItem.PercentageValue;
            //全部比例为0 或 比例都相同
            if (totalWeight == 0 || servers.All(it => it.PercentageValue == firstProportion))
            {
                return servers.OrderBy(_ => Guid.NewGuid()).ToList();
            }

            var result = new List<B2BServerGroupsItem>();
            // Draws from a copy, so removing the chosen item leaves the caller's list unchanged.
            var tempServers = servers.ToList();
            var randomItem = GetRandomItem(servers);
            if (randomItem != null)
            {
                result.Add(randomItem);
                tempServers.Remove(randomItem);
                result.AddRange(RecursionGetRandomList(tempServers));
            }
            return result;
        }
        /// <summary>
        /// 返回随机的一个对象，比例大的概率更高
        /// </summary>
        /// <param name="servers">对象库</param>
        /// <returns></returns>
        private static B2BServerGroupsItem GetRandomItem(List<B2BServerGroupsItem> servers)
        {
            if (servers == null || servers.Count == 0)
            {
                return null;
            }
            var totalWeight = servers.Sum(it => it.PercentageValue);
            //全部比例都为0
            if (totalWeight <= 0)
            {
                return servers.OrderBy(_ => Guid.NewGuid()).First();
            }
            // Picks a number from 1 to totalWeight and subtracts weights in list order until it
            // reaches zero or below. For weights 20, 30 and 50 with a draw of 45: 45 − 20 = 25,
            // then 25 − 30 = −5, so the second item wins. A zero-weight item never ends the loop,
            // so it is not picked while the total is positive.
            var randomIndex = new Random().Next(totalWeight) + 1;
            foreach (var server in servers)
            {
                randomIndex -= server.PercentageValue;
                if (randomIndex <= 0)
                {
                    return server;
                }
            }
            return servers.Last();
        }
    }
}
